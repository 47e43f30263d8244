/*
 * Defines an event row and its registration rows, linked one-to-many through EventUser.EventId and
 * the EventUsers collection.
 */
using Data.Models.Domain;
using System;
using System.Collections.Generic;

namespace Data.Models.Entity
{
    /// <summary>
    /// An event users can register for.
    /// </summary>
    public class Event : Base
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Starts as an empty list, so EventUsers is not null on a newly built event.
        /// </summary>
        public virtual ICollection<EventUser> EventUsers { get; set; } = new List<EventUser>();
    }

    /// <summary>
    /// A user's registration for an event.
    /// </summary>
    public class EventUser
    {
        public int Id { get; set; }
        public int EventId { get; set; }
        public virtual Event Event { get; set; }
        public Guid UserId { get; set; }
        public DateTime RegisteredOn { get; set; }
    }
}
