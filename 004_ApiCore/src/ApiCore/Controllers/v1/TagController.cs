/*
 * Handles creating, updating, reading, listing and deleting tags, and hands each call to
 * ITagService. Write actions look up the signed-in ApplicationUser through UserManager and pass
 * its Id to the service as a Guid. If no user is found, the action returns 400 before the service
 * is called. Reads return 404 when the service returns null. Delete turns the service's
 * LoggingEvents result code into either 200 or a 400 that carries that code. The
 * GenericTokenHelper filter runs before every action.
 */
using Business.Helpers;
using Business.Services.Abstract;
using Business.ViewModels;
using Common;
using Data.Models;
using Data.Models.Entity;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ApiCore.Controllers.v1
{
    [ApiController]
    [ServiceFilter(typeof(GenericTokenHelper))]
    [EnableCors("SiteCors")]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class TagController : ControllerBase
    {
        private readonly ITagService _tagService;
        private readonly UserManager<ApplicationUser> _userManager;

        public TagController(ITagService tagService, UserManager<ApplicationUser> userManager)
        {
            _tagService = tagService;
            _userManager = userManager;
        }

        [HttpPost("CreateNewTag")]
        [ProducesResponseType(typeof(TagViewModel), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> CreateNewTag(TagModel model)
        {
            // GetUserAsync resolves the user from the request's claims principal, so this needs an
            // authenticated request to find anyone.
            var user = await _userManager.GetUserAsync(HttpContext.User);
            if (user == null) return BadRequest("User not found");
            // The TryParse result is ignored: if Id is not a GUID, userId stays Guid.Empty and
            // that value goes to the service.
            Guid.TryParse(user.Id, out Guid userId);
            var result = await _tagService.CreateNewTag(model, userId);
            return Ok(result);
        }

        [HttpPut("UpdateTag")]
        [ProducesResponseType(typeof(TagViewModel), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> UpdateTag(TagModel model)
        {
            var user = await _userManager.GetUserAsync(HttpContext.User);
            if (user == null) return BadRequest("User not found");
            Guid.TryParse(user.Id, out Guid userId);
            // Update follows the same user lookup as create, and the service result is returned
            // without a null check.
            var result = await _tagService.UpdateTag(model, userId);
            return Ok(result);
        }

        [HttpGet("Get")]
        [ProducesResponseType(typeof(TagViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> Get(Guid id)
        {
            // An empty Guid is rejected with 400 before any lookup; a missing id query value also
            // binds to Guid.Empty and ends here.
            if (id == Guid.Empty) return BadRequest();
            var result = await _tagService.GetTag(id);
            if (result == null) return NotFound();
            return Ok(result);
        }

        [HttpGet("GetAllTags")]
        [ProducesResponseType(typeof(IEnumerable<TagViewModel>), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> GetAllTags()
        {
            // Only a null result gives 404; a non-null empty collection is returned as 200.
            var result = await _tagService.GetAllTags();
            if (result == null) return NotFound();
            return Ok(result);
        }

        [HttpDelete("DeleteTag")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> DeleteTag(Guid id)
        {
            if(id == Guid.Empty) return BadRequest("Error deleting tag: Empty id");
            var result = await _tagService.DeleteTag(id);
            // The service reports its outcome as a LoggingEvents code; any value other than
            // GenericOk becomes a 400 whose ModelState error, under the key Error, includes that
            // code as text.
            if (result == LoggingEvents.GenericOk) return Ok();
            ModelState.AddModelError("Error", "Error deleting tag: code " + result.ToString());
            return BadRequest(ModelState);
        }
    }
}
