/*
 * Central list of database view names held as static strings, grouped by comment into core, event
 * and performance views, so code that reads a view refers to one field instead of repeating the
 * name. The fields are static readonly rather than const, so callers read the value at run time
 * instead of having it copied into their own compiled code. Several field names differ from the
 * view names they hold; the string value is what reaches the database.
 */
using Data.Models.Views;

namespace Data.Models.Views
{
    public static class ViewNames
    {
        //Core
        public static readonly string ViewEventsAll = "View_EventsAll";
        public static readonly string ViewEventDealerships = "View_EventDealerships";
        /// <summary>
        /// The field name is longer than the view name; the view itself is
        /// View_VehiclesForBookingsCurrent.
        /// </summary>
        public static readonly string ViewVehiclesForBookingsCurrentEventDealerships = "View_VehiclesForBookingsCurrent";

        //Event
        public static readonly string ViewEventEntryDealerships = "View_EventEntryDealerships";
        public static readonly string ViewEventBookingsAll = "View_EventBookingsAll";

        public static readonly string ViewTimeSlotBookingsBase = "View_TimeSlotBookingsBase";
        public static readonly string ViewUnassignedEventUsers = "View_UnassignedEventUsers";
        /// <summary>
        /// Points at the view whose name ends in 3, not a view named View_EventsReport.
        /// </summary>
        public static readonly string ViewEventsReport = "View_EventsReport3";

        public static readonly string ViewEventsDealershipReport = "View_EventsDealershipReport";
        public static readonly string ViewEventBookingsAllForUser = "View_EventBookingsAllForUser";
        /// <summary>
        /// The field ends in View, but the view name does not.
        /// </summary>
        public static readonly string ViewDiaryAllocationUserView = "View_DiaryAllocationUser";
        public static readonly string ViewBookingAllocationUser = "View_BookingAllocationUser";

        /// <summary>
        /// The field name speaks of marketing stats, while the view it names is
        /// View_RptBatchCommStats2.
        /// </summary>
        public static readonly string ViewReportMarketingStats = "View_RptBatchCommStats2";
        public static readonly string ViewEventSummaryStats = "View_EventSummaryStats";
        /// <summary>
        /// Points at the _V2 view, not a view named without a suffix.
        /// </summary>
        public static readonly string ViewUsersSummaryAll = "View_UsersSummaryAll_V2";
        public static readonly string ViewEventMoiSummary = "View_EventMoiSummary";

        //Performance
        public static readonly string ViewEventPerformanceStats = "View_EventPerformanceStats";
        public static readonly string ViewEventPerformanceStatsAll = "View_EventPerformanceStatsAll";
        public static readonly string ViewEventPerformanceSourceStats = "View_EventPerformanceSourceStats";
        public static readonly string ViewEventEmailStats = "View_EventEmailStats";
        public static readonly string ViewEventPerformanceSourceStatsAttendedAll = "View_EventPerformanceSourceStatsAttendedAll";
        public static readonly string ViewEventPerformanceSourceStatsBookedAll = "View_EventPerformanceSourceStatsBookedAll";
        public static readonly string ViewEventPerformanceMoiSummaryAll = "View_EventPerformanceMoiSummaryAll";
        public static readonly string ViewEdmPerformanceAll = "View_EdmPerformanceAll";
        public static readonly string ViewEventSummaryByDay = "View_EventSummaryByDay";
        public static readonly string ViewRecruitmentSourceAll = "View_RecruitmentSourceAll";
        public static readonly string ViewWebsiteVisitsReportAllView = "View_WebsiteVisitsReportAll";

        /// <summary>
        /// Points at the view whose name ends in 2.
        /// </summary>
        public static readonly string ViewEventNonBookings = "View_EventNonBookings2";

        public static readonly string ViewDiaryAllocationAsset = "View_DiaryAllocationAsset";
        public static readonly string ViewBookingAllocationAsset = "View_BookingAllocationAsset";
    }
}
