/*
 * Request and response shapes for events: an update takes the same fields as a create, and the
 * view model adds the integer Id.
 */
using System;

namespace Business.ViewModels.EventViewModels
{
    public class EventCreateViewModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class EventUpdateViewModel : EventCreateViewModel
    {
    }

    public class EventViewModel : EventCreateViewModel
    {
        public int Id { get; set; }
    }
}
