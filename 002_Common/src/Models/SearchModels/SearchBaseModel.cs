/*
 * Shared search and paging inputs with defaults of page 1, ten per page and order 1; NoPagination
 * is false unless set.
 */
namespace Common.Models.SearchModels
{
    public class SearchBaseModel
    {
        public int PageNo { get; set; } = 1;

        public int PageSize { get; set; } = 10;

        public int OrderID { get; set; } = 1;

        public string SearchField { get; set; }

        public string SearchTerm { get; set; }

        public bool NoPagination { get; set; }
    }
}
