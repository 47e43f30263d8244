/*
 * One pager entry as built by PaginationHelper: CSS classes, target page, text label and optional
 * raw HTML label.
 */
namespace Common.Models
{
    public class PaginationLinkModel
    {
        public string ListClass { get; set; }

        public string LinkClass { get; set; }

        public int PageNumber { get; set; }

        public string PageNumberLabel { get; set; }

        public string PageRawLabel { get; set; }
    }
}
