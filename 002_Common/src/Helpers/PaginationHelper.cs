/*
 * Builds the link list for a pager: optional Previous and a "1..." jump, a window of up to six
 * numbered pages, an optional "...last" jump and optional Next. The page count comes from total
 * records and page size; the window starts at the current page and shifts left when it would run
 * past the last page. Each item carries CSS class names, the target page and labels for rendering.
 */
using Common.Models;
using System;
using System.Collections.Generic;

namespace Common.Helpers
{
    public static class PaginationHelper
    {
        public static List<PaginationLinkModel> GetPaginationItems(int totalRecords, int pageSize, int currentPageNumber)
        {
            int noOfPages = 1;

            // Ceiling rounds a partial last page up: 25 records at 10 per page give 3 pages, while
            // 10 or fewer records stay at 1 page.
            if (totalRecords > pageSize)
                noOfPages = Convert.ToInt32(Math.Ceiling(decimal.Divide(totalRecords, pageSize)));

            if (noOfPages <= 0) noOfPages = 1;

            int noOfPageButton = 6;

            int lastPage = 1;

            int fromPageNumber = 1;
            int toPageNumber = 1;

            if (noOfPages > 1)
            {
                lastPage = noOfPages;

                // With more pages than buttons only a six-page window is shown; otherwise every
                // page from 1 to lastPage is listed.
                if (lastPage > noOfPageButton)
                {
                    // Example with 20 pages: current page 18 gives 18 + 5 = 23, which is past 20,
                    // so the window runs from 18 - (23 - 20) = 15 to 20; current page 3 gives 3 to
                    // 8.
                    if ((currentPageNumber + noOfPageButton - 1) > lastPage)
                    {
                        toPageNumber = lastPage;
                        fromPageNumber = (currentPageNumber) - ((currentPageNumber + noOfPageButton - 1) - lastPage);
                    }
                    else
                    {
                        fromPageNumber = currentPageNumber;
                        toPageNumber = (currentPageNumber + noOfPageButton - 1);
                    }
                }
                else
                {
                    fromPageNumber = 1;
                    toPageNumber = lastPage;
                }
            }

            var paginationItems = new List<PaginationLinkModel>();
            // Previous appears only past page 1, and the "1..." jump only when the window does not
            // already start at page 1.
            if (currentPageNumber > 1)
            {
                paginationItems.Add(new PaginationLinkModel()
                {
                    ListClass = "direction prev",
                    PageNumber = currentPageNumber - 1,
                    PageRawLabel = "<span aria-hidden=\"true\"><i class=\"fas fa-caret-left\"></i></span>",
                    PageNumberLabel = "Previous"
                });

                if (fromPageNumber > 1)
                {
                    paginationItems.Add(new PaginationLinkModel()
                    {
                        ListClass = "dotted",
                        PageNumber = 1,
                        PageNumberLabel = "1..."
                    });
                }
            }

            // With a single page the window is just page 1; the page equal to currentPageNumber
            // gets the "active" class.
            for (int i = fromPageNumber; i <= toPageNumber; i++)
            {
                paginationItems.Add(new PaginationLinkModel()
                {
                    ListClass = i == currentPageNumber ? "active" : "",
                    PageNumber = i,
                    PageNumberLabel = $"{i}",
                });
            }

            // The "...last" jump appears only when the window stops before the last page; with six
            // or fewer pages the window already reaches it.
            if (toPageNumber < lastPage && lastPage > noOfPageButton)
            {
                paginationItems.Add(new PaginationLinkModel()
                {
                    ListClass = "dotted",
                    PageNumber = lastPage,
                    PageNumberLabel = $"...{lastPage}",
                });
            }

            // Next appears on every page before the last, pointing to currentPageNumber + 1.
            if (currentPageNumber < noOfPages)
            {
                paginationItems.Add(new PaginationLinkModel()
                {
                    ListClass = "direction next",
                    PageNumber = currentPageNumber + 1,
                    PageRawLabel = "<span aria-hidden=\"true\"><i class=\"fas fa-caret-right\"></i></span>",
                    PageNumberLabel = "Next"
                });
            }

            return paginationItems;
        }
    }
}
