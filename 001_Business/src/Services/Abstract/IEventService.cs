using Business.ViewModels.EventViewModels;
using Common.Models;
using Common.Models.SearchModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business.Services.Abstract
{
    /// <summary>
    /// Events, paged lists of them, and users' registrations.
    /// </summary>
    public interface IEventService
    {
        Task<EventViewModel> CreateNewEvent(EventCreateViewModel model, Guid userId);

        /// <summary>
        /// Updates the event with this id; null when there is none or the user did not create it.
        /// </summary>
        Task<EventViewModel> UpdateEvent(EventUpdateViewModel model, Guid userId, int id);

        Task<List<EventViewModel>> CreateBulkEvent(List<EventCreateViewModel> model, Guid userId);

        /// <summary>
        /// Status 1 on success; another status, with its message, for an unknown event or a
        /// registration that exists already (register) or does not exist (unregister).
        /// </summary>
        Task<GenericErrorHandlerModel<EventViewModel>> RegisterEvent(Guid userId, int eventId);
        Task<GenericErrorHandlerModel<EventViewModel>> UnregisterEvent(string userId, int eventId);

        Task<EventViewModel> GetEvent(int id);

        /// <summary>
        /// One page of events whose title, description or location holds the search key.
        /// </summary>
        Task<GenericCollectionResultModel<SearchBaseModel, EventViewModel>> GetAllEvents(int page, int limit, string searchKey);

        /// <summary>
        /// One page of events starting between startDate (now when not given) and endDate (no end
        /// when not given).
        /// </summary>
        Task<GenericCollectionResultModel<SearchBaseModel, EventViewModel>> GetUpcomingEvents(int page, int limit, DateTime startDate, DateTime endDate, string searchKey);

        /// <summary>
        /// One page of the events the user registered for.
        /// </summary>
        Task<GenericCollectionResultModel<SearchBaseModel, EventViewModel>> GetMyEvents(int page, int limit, Guid userId);

        /// <summary>
        /// Returns 1 when the event is deleted, NotAllowed when the user did not create it, another
        /// code otherwise.
        /// </summary>
        Task<int> DeleteEvent(int id, Guid userId);
    }
}
