/*
 * Serves country and global-region lookups as JSON to sites allowed by the SiteCors policy, with
 * no token filter on any action. The two GET actions read through ICountryService and turn each
 * row into an Id/Name pair sorted by name. The POST action queries VALSANOContext directly,
 * joining countries to regions so the list can be filtered by region.
 */
using AutoMapper;
using Data.Models.Domain;
using Microsoft.AspNetCore.Mvc;
using Business.Services.Abstract;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Linq;
using Business.ViewModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Cors;
using Common.Models;

namespace BelmeTix.Controllers.v1
{
	[ApiController]
	[EnableCors("SiteCors")]
	[Produces("application/json")]
	[Route("api/[controller]")]
	public class CountriesController : ControllerBase
	{
		private readonly IMapper _mapper;
		private readonly ICountryService _countryService;
		private readonly VALSANOContext _context;

		public CountriesController(IMapper mapper, ICountryService countryService, VALSANOContext context)
		{
			_mapper = mapper;
			_countryService = countryService;
			_context = context;
		}

		/// <summary>
		/// Gets global regions.
		/// </summary>
		[HttpGet("GetGlobalRegions")]
		[ProducesResponseType(typeof(IEnumerable<GenericDDLViewModel>), 200)]
		[ProducesResponseType(400)]
		public IActionResult GetGlobalRegions()
		{
			// The sort runs after projection, so regions are ordered by display name; the LINQ
			// chain is deferred and runs when Ok's result is serialized.
			var regions = _countryService.GetRegions()
				.Select(r => new GenericDDLViewModel
				{
					Id = r.Id,
					Name = r.Name
				})
				.OrderBy(x => x.Name);

			return Ok(regions);
		}

		/// <summary>
		/// Gets All Countries.
		/// </summary>
		[HttpGet("GetAllCountries")]
		[ProducesResponseType(typeof(IEnumerable<GenericDDLViewModel>), 200)]
		[ProducesResponseType(400)]
		public IActionResult GetCountries()
		{
			var countries = _countryService.GetCountries()
				.Select(c => new GenericDDLViewModel
				{
					Id = c.Id,
					Name = c.Name
				})
				.OrderBy(x => x.Name);
			return Ok(countries);
		}

		/// <summary>
		/// Gets countries with optional region filter
		/// </summary>
		[HttpPost("GetCountries")]
		[ProducesResponseType(typeof(IEnumerable<GenericDDLViewModel>), 200)]
		[ProducesResponseType(400)]
		public IActionResult GetCountries(int[] regionIds)
		{
			// Countries link to regions by external id, but RegionId is filled with the region's
			// own Id, so regionIds must hold region Ids, not external ids. A country with no
			// matching region is dropped by the inner join, an empty regionIds array yields an
			// empty list, and a null or empty name is sent as an empty string.
			var countries = _context.Countries.Join(_context.GlobalRegions, c => c.GlobalRegionExternalId, gr => gr.ExternalId, (c, gr) => new CountryViewModel
			{
				Id = c.Id,
				RegionId = gr.Id,
				Name = (!string.IsNullOrEmpty(c.Name) ? c.Name : "")
			}).Where(x => regionIds.Contains(x.RegionId)).ToList();

			return Ok(countries);
		}
	}
}
