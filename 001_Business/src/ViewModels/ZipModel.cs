/*
 * Holds one zip code returned by a prefix search.
 */
namespace Business.ViewModels
{
    public class ZipModel
    {
        public string ZipCode { get; set; }
    }
}
