/*
 * Search parameters with the inherited paging fields, plus a required event type number and an
 * optional event id held as a string.
 */
using System.ComponentModel.DataAnnotations;

namespace Common.Models.SearchModels
{
    public class DownloadRawDataSearchModel : SearchBaseModel
    {
        [Required]
        public int eventType { get; set; }

        public string eventId { get; set; }
    }
}
