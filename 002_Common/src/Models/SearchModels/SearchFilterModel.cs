/*
 * A single field name and search term pair, without paging fields.
 */
namespace Common.Models.SearchModels
{
    public class SearchFilterModel
    {
        public string SearchField { get; set; }
        public string SearchTerm { get; set; }
    }
}
