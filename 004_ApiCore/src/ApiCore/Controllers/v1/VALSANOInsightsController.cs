/*
 * Exposes insight records over HTTP and passes every request to IOCOInsightsService. Create and
 * update actions read the form body, look up the signed-in ApplicationUser through UserManager and
 * pass its Id to the service as a Guid. If no user is found, the action returns 400 before the
 * service runs. The two create actions make the same service call and differ only in the
 * VALSANOInsightTypes value they pass. Lookups and searches check their key first and return 400
 * for an empty id or empty text. They return 404 when the service returns null.
 */
using Business.Helpers;
using Business.Services.Abstract;
using Business.ViewModels;
using Common;
using Common.Models;
using Common.Services.Abstract;
using Data.Models;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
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
    public class VALSANOInsightsController : ControllerBase
    {
        private readonly IOCOInsightsService _valsanoInsightService;
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly IBlobStoreService _azureStorage;
        private readonly IHostEnvironment _server;

        public VALSANOInsightsController(IOCOInsightsService valsanoInsightService, UserManager<ApplicationUser> userManager, IBlobStoreService azureStorage, IHostEnvironment server)
        {
            _valsanoInsightService = valsanoInsightService;
            _userManager = userManager;
            _azureStorage = azureStorage;
            _server = server;
        }
        /// <summary>
        /// FromForm binds from form fields, so clients must post form data here rather than a JSON
        /// body.
        /// </summary>
        [HttpPost("CreateNewInsight")]
        [ProducesResponseType(typeof(GenericErrorHandlerModel<VALSANOInsightViewModel>), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> CreateNewInsight([FromForm] VALSANOInsightCreateViewModel model)
        {
            var user = await _userManager.GetUserAsync(HttpContext.User);
            if (user == null) return BadRequest("User not found");
            // The TryParse result is ignored; an Id that is not a GUID leaves userId as
            // Guid.Empty, which is still passed on.
            Guid.TryParse(user.Id, out Guid userId);
            // Passes VALSANOInsight as the type; CreateNewInsightFileUpload makes the identical
            // call with FileUpload, so any difference in handling lies in the service.
            var result = await _valsanoInsightService.CreateNewInsight(model, userId, Common.Enums.VALSANOInsightTypes.VALSANOInsight);
            return Ok(result);
        }

        [HttpPost("CreateNewInsightFileUpload")]
        [ProducesResponseType(typeof(GenericErrorHandlerModel<VALSANOInsightViewModel>), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> CreateNewInsightFileUpload([FromForm] VALSANOInsightCreateViewModel model)
        {
            var user = await _userManager.GetUserAsync(HttpContext.User);
            if (user == null) return BadRequest("User not found");
            Guid.TryParse(user.Id, out Guid userId);
            // Same flow as CreateNewInsight; only the type argument differs.
            var result = await _valsanoInsightService.CreateNewInsight(model, userId, Common.Enums.VALSANOInsightTypes.FileUpload);
            return Ok(result);
        }

        /// <summary>
        /// Bound to POST rather than DELETE; id is a simple type, so it still comes from the query
        /// string.
        /// </summary>
        [HttpPost("DeleteInsight")]
        [ProducesResponseType(typeof(VALSANOInsightViewModel), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> DeleteInsight(Guid id)
        {
            if (id == Guid.Empty) return BadRequest("Empty Field");
            var result = await _valsanoInsightService.DeleteInsight(id);
            // On success the GenericOk code itself is the 200 body; otherwise the code becomes a
            // ModelState key with an empty message, so a client reads the failure from that key in
            // the 400 body.
            if (result == LoggingEvents.GenericOk) return Ok(result);
            ModelState.AddModelError(result.ToString(), "");
            return BadRequest(ModelState);
        }

        [HttpPut("UpdateInsight")]
        [ProducesResponseType(typeof(VALSANOInsightViewModel), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> UpdateInsight([FromForm] VALSANOInsightUpdateViewModel model)
        {
            var user = await _userManager.GetUserAsync(HttpContext.User);
            if (user == null) return BadRequest("User not found");
            Guid.TryParse(user.Id, out Guid userId);
            // The service result is returned with no null check, unlike the read actions below.
            var result = await _valsanoInsightService.UpdateInsight(model, userId);
            return Ok(result);
        }

        [HttpGet("GetInsight")]
        [ProducesResponseType(typeof(VALSANOInsightViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> GetInsight(Guid id)
        {

            // An empty Guid, which is also what a missing id binds to, is rejected before the
            // service call.
            if (id == Guid.Empty) return BadRequest();
            var result = await _valsanoInsightService.GetInsight(id);
            if (result == null) return NotFound();
            return Ok(result);
        }

        [HttpGet("GetAllInsights")]
        [ProducesResponseType(typeof(IEnumerable<VALSANOInsightViewModel>), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> GetAllInsights()
        {
            // Only null maps to 404; a non-null empty collection is returned as 200.
            var result = await _valsanoInsightService.GetAllInsights();
            if (result == null) return NotFound();
            return Ok(result);
        }

        [HttpGet("SearchVALSANOInsightsByTags")]
        [ProducesResponseType(typeof(VALSANOInsightViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> SearchVALSANOInsightsByTags(Guid tagId)
        {
            // The tag is matched by its Guid; SearchVALSANOInsightsByTagDesc does the same search
            // by tag description text.
            if (tagId == Guid.Empty) return BadRequest();
            var result = await _valsanoInsightService.SearchVALSANOInsightsByTags(tagId);
            if (result == null) return NotFound();
            return Ok(result);
        }

        [HttpGet("SearchVALSANOInsightsByTagDesc")]
        [ProducesResponseType(typeof(VALSANOInsightViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> SearchVALSANOInsightsByTagDesc(string tagDesc)
        {
            // IsNullOrEmpty lets whitespace-only text through to the service.
            if (string.IsNullOrEmpty(tagDesc)) return BadRequest();
            var result = await _valsanoInsightService.SearchVALSANOInsightsByTagDesc(tagDesc);
            if (result == null) return NotFound();
            return Ok(result);
        }

        [HttpGet("GetInsightsByUser")]
        [ProducesResponseType(typeof(VALSANOInsightViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> GetInsightsByUser()
        {
            // Lists only the caller's insights; there is no 404 mapping, so whatever the service
            // returns is sent as is.
            var user = await _userManager.GetUserAsync(HttpContext.User);
            if (user == null) return BadRequest("User not found");
            Guid.TryParse(user.Id, out Guid userId);
            var result = await _valsanoInsightService.GetInsightsByUser(userId);
            return Ok(result);
        }

        [HttpGet("GetFeaturedInsights")]
        [ProducesResponseType(typeof(VALSANOInsightViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> GetFeaturedInsights()
        {
            // Takes no input and depends entirely on the service for which insights count as
            // featured.
            var result = await _valsanoInsightService.GetFeaturedInsights();
            if (result == null) return NotFound();
            return Ok(result);
        }

        /// <summary>
        /// Uses POST so the filter model comes from the request body; no field checks happen here,
        /// so validation is left to model binding and the service.
        /// </summary>
        [HttpPost("SearchVALSANOInsightsByTitleContent")]
        [ProducesResponseType(typeof(VALSANOInsightFilterViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> SearchVALSANOInsightsByTitleContent(VALSANOInsightFilterViewModel model)
        {

            var result = await _valsanoInsightService.SearchVALSANOInsightsByTitleContent(model);
            if (result == null) return NotFound();
            return Ok(result);
        }

        [HttpGet("SearchVALSANOInsightsByTitle")]
        [ProducesResponseType(typeof(VALSANOInsightViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> SearchVALSANOInsightsByTitle(string wordSearch)
        {

            // Rejects empty search text before the service is called.
            if (string.IsNullOrEmpty(wordSearch)) return BadRequest();
            var result = await _valsanoInsightService.SearchVALSANOInsightsByTitle(wordSearch);
            if (result == null) return NotFound();
            return Ok(result);
        }

        [HttpGet("SearchVALSANOInsightsByContent")]
        [ProducesResponseType(typeof(VALSANOInsightViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> SearchVALSANOInsightsByContent(string wordSearch)
        {
            // Same guard as the title search; only the service method differs.
            if (string.IsNullOrEmpty(wordSearch)) return BadRequest();
            var result = await _valsanoInsightService.SearchVALSANOInsightsByContent(wordSearch);
            if (result == null) return NotFound();
            return Ok(result);
        }
    }
}
