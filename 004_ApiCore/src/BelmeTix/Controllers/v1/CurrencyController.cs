/*
 * Exposes currency reads and writes, and every action first passes through the GenericTokenHelper
 * service filter. Reads map the service's currency entities to CurrencyViewModel with AutoMapper.
 * Writes look up the ApplicationUser behind the request so the service receives the caller's id as
 * a Guid.
 */
using AutoMapper;
using Business.Helpers;
using Business.Services.Abstract;
using Business.ViewModels;
using Common.Models;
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
	public class CurrencyController : ControllerBase
	{
		private readonly ICurrencyService _currencyService;
		private readonly UserManager<ApplicationUser> _userManager;
		private readonly IMapper _mapper;
		public CurrencyController(ICurrencyService currencyService, UserManager<ApplicationUser> userManager, IMapper mapper)
		{
			_currencyService = currencyService;
			_userManager = userManager;
			_mapper = mapper;
		}

		[HttpGet("GetCurrency")]
		[ProducesResponseType(typeof(IEnumerable<CurrencyViewModel>), 200)]
		[ProducesResponseType(400)]
		[ProducesResponseType(404)]
		public IActionResult GetCurrency()
		{
			var currencyModel = _mapper.Map<IEnumerable<CurrencyViewModel>>(_currencyService.GetCurrency());
			return Ok(currencyModel);
		}

		/// <summary>
		/// Currency
		/// </summary>
		[HttpPost("CreateOrUpdateCurrency")]
		[ProducesResponseType(typeof(CurrencyCreateViewModel), 200)]
		[ProducesResponseType(400)]
		public async Task<IActionResult> CreateOrUpdateCurrency(CurrencyCreateViewModel model, int Id)
		{
			// The user is resolved from the request's claims, and a missing account ends the call
			// with 400 before anything is written.
			var user = await _userManager.GetUserAsync(User);
			if (user == null) return BadRequest("User not found");

			Guid.TryParse(user.Id, out Guid userId);

			// Under ApiController binding the complex model comes from the body and the simple Id
			// from the query string, and both reach the service as given.
			var result = await _currencyService.CreateOrUpdateCurrency(model, Id, userId);
			return Ok(result);
		}
	}
}
