/*
 * Handles event creation, update, registration, listing and deletion for requests that first pass
 * the GenericTokenHelper service filter. Every write resolves the ApplicationUser from the
 * request's claims, answers 400 when none is found, and hands IEventService the user's id as a
 * Guid so the service can tie the change to that user. Read actions pass paging and search values
 * straight through and turn a null service result into 404. The controller keeps no state beyond
 * the injected service and user manager.
 */
using Business.Helpers;
using Business.Services.Abstract;
using Business.ViewModels.EventViewModels;
using Common;
using Common.Models;
using Common.SecurityItems;
using Data.Models;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelmeTix.Controllers.v1
{
	[ApiController]
	[ServiceFilter(typeof(GenericTokenHelper))]
	[EnableCors("SiteCors")]
	[Produces("application/json")]
	[Route("api/[controller]")]
	public class EventController : ControllerBase
	{
		private readonly IEventService _eventService;
		private readonly UserManager<ApplicationUser> _userManager;

		public EventController(IEventService eventService, UserManager<ApplicationUser> userManager)
		{
			_eventService = eventService;
			_userManager = userManager;
		}

		/// <summary>
		/// Events
		/// </summary>
		[HttpPost("CreateNewEvent")]
		[ProducesResponseType(typeof(EventCreateViewModel), 200)]
		[ProducesResponseType(400)]
		public async Task<IActionResult> CreateNewEvent(EventCreateViewModel model)
		{
			var user = await _userManager.GetUserAsync(User);
			if (user == null) return BadRequest("User not found");

			Guid.TryParse(user.Id, out Guid userId);

			var result = await _eventService.CreateNewEvent(model, userId);
			return Ok(result);
		}

		/// <summary>
		/// Events
		/// </summary>
		[HttpPost("UpdateEvent")]
		[ProducesResponseType(typeof(EventUpdateViewModel), 200)]
		[ProducesResponseType(400)]
		public async Task<IActionResult> UpdateEvent(EventUpdateViewModel model, int id)
		{
			var user = await _userManager.GetUserAsync(User);
			if (user == null) return BadRequest("User not found");

			Guid.TryParse(user.Id, out Guid userId);

			var result = await _eventService.UpdateEvent(model, userId, id);
			return Ok(result);
		}

		/// <summary>
		/// Events
		/// </summary>
		[HttpPost("CreateBulkEvent")]
		[ProducesResponseType(typeof(EventCreateViewModel), 200)]
		[ProducesResponseType(400)]
		public async Task<IActionResult> CreateBulkEvent(List<EventCreateViewModel> model)
		{
			// The whole list goes to the service in one call with a single user id for every
			// entry; an empty list is still forwarded.
			var user = await _userManager.GetUserAsync(User);
			if (user == null) return BadRequest("User not found");

			Guid.TryParse(user.Id, out Guid userId);

			var result = await _eventService.CreateBulkEvent(model, userId);
			return Ok(result);
		}

		/// <summary>
		/// Events
		/// </summary>
		[HttpGet("UnregisterEvent")]
		[ProducesResponseType(typeof(EventCreateViewModel), 200)]
		[ProducesResponseType(400)]
		public async Task<IActionResult> UnregisterEvent(string userId, int eventId)
		{
			// An empty or missing userId means the callers unregister themselves; the Guid round
			// trip sends the id in its lowercase hyphenated text form.
			if (userId == "" || userId == null)
			{
				var user = await _userManager.GetUserAsync(User);
				if (user == null) return BadRequest("User not found");

				Guid.TryParse(user.Id, out Guid currentUserId);
				userId = currentUserId.ToString();
			}
			else if (userId != _userManager.GetUserId(User) && !User.IsInRole(RoleNames.Admin)) return Forbid();

			var result = await _eventService.UnregisterEvent(userId, eventId);
			return Ok(result);
		}

		/// <summary>
		/// Events
		/// </summary>
		[HttpPost("RegisterEvent")]
		[ProducesResponseType(typeof(EventCreateViewModel), 200)]
		[ProducesResponseType(400)]
		public async Task<IActionResult> RegisterEvent(int eventId)
		{
			// Registration always applies to the signed-in user; the request supplies only the
			// event id.
			var user = await _userManager.GetUserAsync(User);

			if (user == null) return BadRequest("User not found");

			Guid.TryParse(user.Id, out Guid userId);

			var result = await _eventService.RegisterEvent(userId, eventId);

			return Ok(result);
		}

		/// <summary>
		/// event
		/// </summary>
		[HttpGet("Get")]
		[ProducesResponseType(typeof(EventViewModel), 200)]
		[ProducesResponseType(400)]
		[ProducesResponseType(404)]
		public async Task<IActionResult> Get(int id)
		{
			// An id of 0 is rejected without calling the service, which also covers a request with
			// no id, since a missing int query value binds to 0.
			if (id == 0) return BadRequest();

			var result = await _eventService.GetEvent(id);
			if (result == null) return NotFound();

			return Ok(result);
		}

		/// <summary>
		/// event
		/// </summary>
		[HttpGet("GetAllEvents")]
		[ProducesResponseType(typeof(IEnumerable<EventViewModel>), 200)]
		[ProducesResponseType(400)]
		[ProducesResponseType(404)]
		public async Task<IActionResult> GetAllEvents(int Page, int Limit, string SearchKey)
		{
			// No range check is made here, so a 0 or negative Page or Limit reaches the service
			// unchanged.
			var result = await _eventService.GetAllEvents(Page, Limit, SearchKey);
			if (result == null) return NotFound();

			return Ok(result);
		}

		/// <summary>
		/// event
		/// </summary>
		[HttpGet("GetUpcomingEvents")]
		[ProducesResponseType(typeof(IEnumerable<EventViewModel>), 200)]
		[ProducesResponseType(400)]
		[ProducesResponseType(404)]
		public async Task<IActionResult> GetUpcomingEvents(int Page, int Limit, DateTime StartDate, DateTime EndDate, string Searchkey)
		{
			// Dates bind from the query; when absent they keep DateTime's default value and are
			// forwarded as is.
			var result = await _eventService.GetUpcomingEvents(Page, Limit, StartDate, EndDate, Searchkey);
			if (result == null) return NotFound();

			return Ok(result);
		}

		/// <summary>
		/// event
		/// </summary>
		[HttpGet("GetMyEvents")]
		[ProducesResponseType(typeof(IEnumerable<EventViewModel>), 200)]
		[ProducesResponseType(400)]
		[ProducesResponseType(404)]
		public async Task<IActionResult> GetMyEvents(int Page, int Limit)
		{
			var user = await _userManager.GetUserAsync(User);
			if (user == null) return BadRequest("User not found");

			Guid.TryParse(user.Id, out Guid userId);

			// Only the caller's own events are requested, because the user id comes from the
			// claims and never from the client.
			var result = await _eventService.GetMyEvents(Page, Limit, userId);
			if (result == null) return NotFound();

			return Ok(result);
		}

		/// <summary>
		/// Events
		/// </summary>
		[HttpDelete("DeleteEvent")]
		[ProducesResponseType(200)]
		[ProducesResponseType(400)]
		public async Task<IActionResult> DeleteEvent(int id)
		{
			if (id == 0) return BadRequest("Error deleting event: Empty id");

			var user = await _userManager.GetUserAsync(User);
			if (user == null) return BadRequest("User not found");

			Guid.TryParse(user.Id, out Guid userId);

			var result = await _eventService.DeleteEvent(id, userId);
			// The service answers with a code; anything other than LoggingEvents.GenericOk is
			// stored in ModelState under the key Error, so the 400 body carries it, e.g. code 5
			// gives the message "Error deleting event: code 5".
			if (result == LoggingEvents.GenericOk) return Ok();

			ModelState.AddModelError("Error", "Error deleting event: code " + result);
			return BadRequest(ModelState);
		}
	}
}
