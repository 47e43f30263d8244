/*
 * Row for a website visits report: one booking with its date and step, plus event, dealer, batch
 * and source identifiers and names.
 */
using System;

namespace Data.Models.Views
{
    public class WebsiteVisitsReportAllView
    {
        public Guid BookingId { get; set; }

        public DateTime BookingDate { get; set; }

        public Guid? EventId { get; set; }

        public string EventName { get; set; }

        public int? EventTypeId { get; set; }

        public Guid? DealerId { get; set; }

        public string DealerName { get; set; }

        /// <summary>
        /// BookingStep is always present, whereas the event, dealer, batch and source ids are
        /// nullable, so a row may lack any of them.
        /// </summary>
        public int BookingStep { get; set; }

        // Source and Batch Data
        public Guid? BatchId { get; set; }

        public string BatchName { get; set; }

        public Guid? SourceId { get; set; }
        public string SourceName { get; set; }

    }
}
