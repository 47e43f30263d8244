/*
 * Returns regions and countries as id and name pairs for dropdown lists, with the ids converted to
 * strings. No ordering is applied, so the rows come back in whatever order the database returns
 * them.
 */
using Business.Services.Abstract;
using Common.Models;
using Data.Models.Domain;
using System.Collections.Generic;
using System.Linq;

namespace Business.Services.Concrete
{
    /// <inheritdoc/>
    public class CountryService : ICountryService
    {
        private readonly VALSANOContext _context;

        public CountryService(VALSANOContext context)
        {
            _context = context;
        }

        /// <inheritdoc/>
        public IEnumerable<GenericDDLViewModel> GetRegions()
        {
            return _context.GlobalRegions.Select(r => new GenericDDLViewModel { Id = r.Id.ToString(), Name = r.Name }).ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<GenericDDLViewModel> GetCountries()
        {
            return _context.Countries.Select(c => new GenericDDLViewModel { Id = c.Id.ToString(), Name = c.Name }).ToList();
        }
    }
}
