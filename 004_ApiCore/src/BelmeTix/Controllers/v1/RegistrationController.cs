/*
 * Serves the lookup lists a registration form needs and the user-account operations behind it, all
 * backed by IAccountService. The lookup actions and RegisterUser carry no token filter, while
 * SubmitRegistration and the user management actions run the GenericTokenHelper service filter
 * first. Where the caller's own account is meant, the ApplicationUser is resolved from the
 * request's claims and its id is passed to the service as text. Lookup entities become view models
 * through hand-written projections or AutoMapper maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Business.Helpers;
using Business.Services.Abstract;
using Business.ViewModels;
using Business.ViewModels.RegistrationViewModels;
using Common.Models;
using Data.Models;
using Data.Models.Domain;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;

namespace BelmeTix.Controllers.v1
{
	[ApiController]
	[EnableCors("SiteCors")]
	[Produces("application/json")]
	[Route("api/[controller]")]
	public class RegistrationController : ControllerBase
	{
		private readonly IMapper _mapper;
		private readonly IAccountService _accountService;
		private readonly UserManager<ApplicationUser> _userManager;

		public RegistrationController(IMapper mapper, ICountryService countryService, IAccountService accountService, UserManager<ApplicationUser> userManager)
		{
			_mapper = mapper;
			_accountService = accountService;
			_userManager = userManager;
		}

		/// <summary>
		/// Gets Company Types.
		/// </summary>
		[HttpGet("GetCompanyTypes")]
        [ProducesResponseType(typeof(IEnumerable<GenericDDLViewModel>), 200)]
        [ProducesResponseType(400)]
        public IActionResult GetCompanyTypes()
		{
			// Each company type's Description becomes Name, and the list is sorted by it.
			var companytype = _accountService.GetRegCompanyTypes()
			.Select(x => new GenericDDLViewModel { Id = x.Id, Name = x.Description })
			.OrderBy(x => x.Name);

			return Ok(companytype);
		}

		/// <summary>
		/// Gets Registration User Sectors.
		/// </summary>
		[HttpGet("GetSectors")]
        [ProducesResponseType(typeof(IEnumerable<SectorModel>), 200)]
        [ProducesResponseType(400)]
        public IActionResult GetSectors()
		{
			var sectors = _accountService.GetSectors();
			var sectorModel = _mapper.Map<IEnumerable<SectorModel>>(sectors);
			return Ok(sectorModel);
		}

		/// <summary>
		/// Gets Registration User Reasons.
		/// </summary>
		[HttpGet("GetReasons")]
        [ProducesResponseType(typeof(IEnumerable<SectorViewModel>), 200)]
        [ProducesResponseType(400)]
        public IActionResult GetReasons()
		{
			var reasons = _accountService.GetReasons();
			var reasonModel = _mapper.Map<IEnumerable<ReasonModel>>(reasons);
			return Ok(reasonModel);
		}

		/// <summary>
		/// Gets Registration User Activities.
		/// </summary>
		[HttpGet("GetActivities")]
        [ProducesResponseType(typeof(IEnumerable<GenericDDLViewModel>), 200)]
        [ProducesResponseType(400)]
        public IActionResult GetActivities()
		{
			// Unlike the other lists, Id holds the activity's ExternalId as text and no sort is
			// applied, so items keep the order the service returns.
			var regActivities = _accountService.GetRegActivities()
				.Select(x => new GenericDDLViewModel { Id = x.ExternalId.ToString(), Name = x.Description });

			return Ok(regActivities);
		}

		/// <summary>
		/// Registration
		/// </summary>
		[ServiceFilter(typeof(GenericTokenHelper))]
		[HttpPost("SubmitRegistration")]
        [ProducesResponseType(typeof(GenericErrorHandlerModel<IdentityResult>), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> SubmitRegistration(RegistrationCreateViewModel model)
		{
			// Whatever the service returns is sent with status 200; this action never turns the
			// outcome into a 400.
			var identityResult = await _accountService.RegisterUser(model);

			return Ok(identityResult);
		}

		/// <summary>
		/// Registration
		/// </summary>
		[HttpPost("RegisterUser")]
        [ProducesResponseType(typeof(GenericErrorHandlerModel<IdentityResult>), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> RegisterUser(UserCreateViewModel model)
		{
			// Runs without the token filter, and the service outcome is always returned with
			// status 200.
			var identityResult = await _accountService.RegisteredUser(model);

			return Ok(identityResult);
		}

		/// <summary>
		/// user
		/// </summary>
		[ServiceFilter(typeof(GenericTokenHelper))]
		[HttpPost("CreateOrUpdateUser")]
        [ProducesResponseType(typeof(UserCreateViewModel), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> CreateOrUpdateUser(UserCreateViewModel model, string Id)
		{
			// Id comes from the query and is passed to the service as given, so the client chooses
			// the target account; it is not matched against the signed-in user here.
			var result = await _accountService.CreateOrUpdateUser(model, Id);
			return Ok(result);
		}

		/// <summary>
		/// Update Logged in user
		/// </summary>
		[ServiceFilter(typeof(GenericTokenHelper))]
		[HttpPut("UpdateUserProfile")]
        [ProducesResponseType(typeof(UserCreateViewModel), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> UpdateUserProfile(UserCreateViewModel model)
		{
			// Unlike CreateOrUpdateUser, the account id is taken from the signed-in user rather
			// than from the request.
			var user = await _userManager.GetUserAsync(User);
			if (user == null) return BadRequest("User not found");

			Guid.TryParse(user.Id, out Guid Id);
			var result = await _accountService.UpdateUser(model, Id.ToString());
			return Ok(result);
		}

		/// <summary>
		/// User
		/// </summary>
		[ServiceFilter(typeof(GenericTokenHelper))]
		[HttpGet("GetUserList")]
        [ProducesResponseType(typeof(IEnumerable<UserViewModel>), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> GetUserList(int Page, int Limit, string SearchKey)
		{
			// Paging and search values go through unchanged, and a null result becomes 404.
			var result = await _accountService.GetUserList(Page, Limit, SearchKey);
			if (result == null) return NotFound();

			return Ok(result);
		}

		/// <summary>
		/// user
		/// </summary>
		[ServiceFilter(typeof(GenericTokenHelper))]
		[HttpGet("Get")]
        [ProducesResponseType(typeof(UserModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> Get(string id)
		{
			// With no id the caller's own profile is fetched; any other id is passed to the
			// service as given.
			if (id == "" || id == null)
			{
				var user = await _userManager.GetUserAsync(User);
				if (user == null) return BadRequest("User not found");

				Guid.TryParse(user.Id, out Guid userId);
				id = userId.ToString();
			}

			var result = await _accountService.GetUser(id);
			if (result == null) return NotFound();

			return Ok(result);
		}

		/// <summary>
		/// user
		/// </summary>
		[ServiceFilter(typeof(GenericTokenHelper))]
		[HttpDelete("DeleteUser")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> DeleteUser(string id)
		{
			// A null or empty id stops here with 400; otherwise the service result is returned
			// with status 200 whatever it reports.
			if (string.IsNullOrEmpty(id)) return BadRequest("Error deleting User: Empty id");

			var result = await _accountService.DeleteUser(id);

			return Ok(result);
		}
	}
}
