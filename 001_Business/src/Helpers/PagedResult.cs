/*
 * Counts every row of a query and then fetches one page of it, wrapping that page with its record
 * range, its pagination items and the filter that was used. The caller must order the query
 * beforehand; otherwise Skip and Take give no stable page.
 */
using Common.Helpers;
using Common.Models.SearchModels;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Helpers
{
    /// <summary>
    /// One page of a query as a GenericCollectionResultModel. Page is one-based; a page below 1
    /// reads as 1 and a limit below 1 as 10.
    /// </summary>
    public static class PagedResult
    {
        public static async Task<GenericCollectionResultModel<SearchBaseModel, TRes>> Create<TEntity, TRes>(
            IQueryable<TEntity> query, int page, int limit, string searchKey, Func<List<TEntity>, List<TRes>> map)
        {
            page = Math.Max(page, 1);
            limit = limit < 1 ? 10 : limit;
            var total = await query.CountAsync();
            // The count runs before the page is read. For example, with page 3 and limit 10, the
            // query skips 20 rows and takes 10. With a total of 25, RecordsLower is 21 and
            // RecordsUpper is Math.Min(30, 25) = 25.
            var items = await query.Skip((page - 1) * limit).Take(limit).ToListAsync();

            return new GenericCollectionResultModel<SearchBaseModel, TRes>
            {
                TotalRecords = total,
                RecordsLower = total == 0 ? 0 : (page - 1) * limit + 1,
                RecordsUpper = Math.Min(page * limit, total),
                PaginationItems = PaginationHelper.GetPaginationItems(total, limit, page),
                Filter = new SearchBaseModel { PageNo = page, PageSize = limit, SearchTerm = searchKey },
                ResultItems = map(items)
            };
        }
    }
}
