/*
 * Lookup row describing an action by type and group, with short and long text, an optional
 * duration, and a validity window from ActionFromDate to an optional ActionToDate.
 */
using Common.Enums;
using System;

namespace Data.Models.Domain
{
    public class ActionLookup
    {
        public int Id { get; set; }

        public ActionTypes ActionType { get; set; }

        public ActionGroups ActionGroup { get; set; }

        public string DescShort { get; set; }
        public string DescLong { get; set; }

        public int? ActionDuration { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime ActionFromDate { get; set; }

        public DateTime? ActionToDate { get; set; }
    }
}
