/*
 * One page of search results: the filter used, the result items, the total count, the range of
 * records shown and the pager links.
 */
using System.Collections.Generic;

namespace Common.Models.SearchModels
{
    public class GenericCollectionResultModel<TFil, TRes>
    {
        public int TotalRecords { get; set; }
        public int RecordsLower { get; set; }
        public int RecordsUpper { get; set; }

        public List<PaginationLinkModel> PaginationItems { get; set; }

        public TFil Filter { get; set; }

        public List<TRes> ResultItems { get; set; }
    }
}
