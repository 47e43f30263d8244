/*
 * Manages events and user registrations for them through VALSANOContext and AutoMapper. Only an
 * event's creator, recorded in CreatedBy, can update or delete it. Listings go through a shared
 * Search and Page pipeline that orders by StartDate and pages through PagedResult. Registration
 * results come back through Outcome, which sets success from the status code.
 */
using AutoMapper;
using Business.Helpers;
using Business.Services.Abstract;
using Business.ViewModels.EventViewModels;
using Common;
using Common.Models;
using Common.Models.SearchModels;
using Data.Models.Domain;
using Data.Models.Entity;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Services.Concrete
{
    /// <inheritdoc/>
    public class EventService : IEventService
    {
        private readonly VALSANOContext _context;
        private readonly IMapper _mapper;

        public EventService(VALSANOContext context, IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
        }

        /// <inheritdoc/>
        public async Task<EventViewModel> CreateNewEvent(EventCreateViewModel model, Guid userId)
        {
            // A single create reuses the bulk path with a one-item list, and Single takes its only
            // result.
            return (await CreateBulkEvent(new List<EventCreateViewModel> { model }, userId)).Single();
        }

        /// <inheritdoc/>
        public async Task<EventViewModel> UpdateEvent(EventUpdateViewModel model, Guid userId, int id)
        {
            var entity = await _context.Events.FindAsync(id);
            // A missing event and an event created by another user both give null, so callers
            // cannot tell the two apart.
            if (entity == null || entity.CreatedBy != userId) return null;

            _mapper.Map(model, entity);
            entity.ModifiedBy = userId;
            entity.ModifiedOn = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            return _mapper.Map<EventViewModel>(entity);
        }

        /// <inheritdoc/>
        public async Task<List<EventViewModel>> CreateBulkEvent(List<EventCreateViewModel> model, Guid userId)
        {
            // Every event gets the same CreatedBy, and all of them are saved in one
            // SaveChangesAsync, which lets EF fill in their ids before mapping.
            var events = model.Select(e => _mapper.Map<Event>(e)).ToList();
            foreach (var entity in events)
            {
                entity.CreatedBy = userId;
                entity.CreatedOn = DateTime.UtcNow;
            }
            _context.Events.AddRange(events);
            await _context.SaveChangesAsync();
            return _mapper.Map<List<EventViewModel>>(events);
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<EventViewModel>> RegisterEvent(Guid userId, int eventId)
        {
            var entity = await _context.Events.FindAsync(eventId);
            if (entity == null) return Outcome(null, LoggingEvents.GetItemErrorNotExists, "Event not found.");
            // A user can hold only one registration per event, and a repeat gives
            // AddItemErrorDuplicateExists without saving.
            if (await _context.EventUsers.AnyAsync(r => r.EventId == eventId && r.UserId == userId))
            {
                return Outcome(entity, LoggingEvents.AddItemErrorDuplicateExists, "Already registered for this event.");
            }

            _context.EventUsers.Add(new EventUser { EventId = eventId, UserId = userId, RegisteredOn = DateTime.UtcNow });
            await _context.SaveChangesAsync();
            return Outcome(entity, 1, "Ok");
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<EventViewModel>> UnregisterEvent(string userId, int eventId)
        {
            // A userId that does not parse becomes Guid.Empty, which matches no registration and
            // so reports not found.
            Guid.TryParse(userId, out var user);
            var entity = await _context.Events.FindAsync(eventId);
            var registration = await _context.EventUsers.FirstOrDefaultAsync(r => r.EventId == eventId && r.UserId == user);
            // When the event exists but the registration does not, the event is still mapped into
            // the result alongside the not-found status.
            if (entity == null || registration == null) return Outcome(entity, LoggingEvents.GetItemErrorNotExists, "Registration not found.");

            _context.EventUsers.Remove(registration);
            await _context.SaveChangesAsync();
            return Outcome(entity, 1, "Ok");
        }

        /// <inheritdoc/>
        public async Task<EventViewModel> GetEvent(int id)
        {
            var entity = await _context.Events.FindAsync(id);
            return entity == null ? null : _mapper.Map<EventViewModel>(entity);
        }

        /// <inheritdoc/>
        public async Task<GenericCollectionResultModel<SearchBaseModel, EventViewModel>> GetAllEvents(int page, int limit, string searchKey)
        {
            return await Page(Search(_context.Events, searchKey), page, limit, searchKey);
        }

        /// <inheritdoc/>
        public async Task<GenericCollectionResultModel<SearchBaseModel, EventViewModel>> GetUpcomingEvents(int page, int limit, DateTime startDate, DateTime endDate, string searchKey)
        {
            // A default startDate means now, and a default endDate means no upper bound. For
            // example, passing neither lists every event starting from this moment on.
            var from = startDate == default ? DateTime.UtcNow : startDate;
            var to = endDate == default ? DateTime.MaxValue : endDate;
            return await Page(Search(_context.Events.Where(e => e.StartDate >= from && e.StartDate <= to), searchKey), page, limit, searchKey);
        }

        /// <inheritdoc/>
        public async Task<GenericCollectionResultModel<SearchBaseModel, EventViewModel>> GetMyEvents(int page, int limit, Guid userId)
        {
            // Lists the events the user is registered for, with no search key.
            return await Page(_context.Events.Where(e => e.EventUsers.Any(r => r.UserId == userId)), page, limit, null);
        }

        /// <inheritdoc/>
        public async Task<int> DeleteEvent(int id, Guid userId)
        {
            var entity = await _context.Events.FindAsync(id);
            // Existence is checked before ownership, so an unknown id gives GetItemErrorNotExists
            // even for a user who does not own the event.
            if (entity == null) return LoggingEvents.GetItemErrorNotExists;
            if (entity.CreatedBy != userId) return LoggingEvents.NotAllowed;

            _context.Events.Remove(entity);
            await _context.SaveChangesAsync();
            return LoggingEvents.GenericOk;
        }

        private static IQueryable<Event> Search(IQueryable<Event> events, string searchKey)
        {
            // An empty key returns the query unchanged. Otherwise Title, Description and Location
            // are matched by substring with LIKE.
            if (string.IsNullOrEmpty(searchKey)) return events;
            var pattern = $"%{searchKey}%";
            return events.Where(e => EF.Functions.Like(e.Title, pattern) || EF.Functions.Like(e.Description, pattern) || EF.Functions.Like(e.Location, pattern));
        }

        private async Task<GenericCollectionResultModel<SearchBaseModel, EventViewModel>> Page(IQueryable<Event> events, int page, int limit, string searchKey)
        {
            // Ordering by StartDate is what keeps the pages from PagedResult stable.
            return await PagedResult.Create(events.OrderBy(e => e.StartDate), page, limit, searchKey, _mapper.Map<List<EventViewModel>>);
        }

        private GenericErrorHandlerModel<EventViewModel> Outcome(Event entity, int status, string message)
        {
            // A null entity gives a null model. success and error come only from comparing the
            // status with LoggingEvents.GenericOk.
            return new GenericErrorHandlerModel<EventViewModel>(entity == null ? null : _mapper.Map<EventViewModel>(entity))
            {
                Status = status,
                Message = message,
                success = status == LoggingEvents.GenericOk,
                error = status != LoggingEvents.GenericOk
            };
        }
    }
}
