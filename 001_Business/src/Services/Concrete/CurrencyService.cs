/*
 * Lists currencies in code order and creates or updates one currency from a view model. It stamps
 * who created or changed the record and returns the mapped view.
 */
using AutoMapper;
using Business.Services.Abstract;
using Business.ViewModels;
using Data.Models.Domain;
using Data.Models.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Services.Concrete
{
    /// <inheritdoc/>
    public class CurrencyService : ICurrencyService
    {
        private readonly VALSANOContext _context;
        private readonly IMapper _mapper;

        public CurrencyService(VALSANOContext context, IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
        }

        /// <inheritdoc/>
        public IEnumerable<Currency> GetCurrency()
        {
            return _context.Currency.OrderBy(c => c.Code).ToList();
        }

        /// <inheritdoc/>
        public async Task<CurrencyViewModel> CreateOrUpdateCurrency(CurrencyCreateViewModel model, int id, Guid userId)
        {
            // An id of 0 means create. Any other id must exist, or null is returned and nothing is
            // saved.
            var currency = id == 0 ? new Currency { CreatedBy = userId, CreatedOn = DateTime.UtcNow } : await _context.Currency.FindAsync(id);
            if (currency == null) return null;

            // Mapping happens before Add, so the new entity is tracked with its final values.
            // Existing entities get the modified stamps instead of the created ones.
            _mapper.Map(model, currency);
            if (id == 0)
            {
                _context.Currency.Add(currency);
            }
            else
            {
                currency.ModifiedBy = userId;
                currency.ModifiedOn = DateTime.UtcNow;
            }
            await _context.SaveChangesAsync();
            return _mapper.Map<CurrencyViewModel>(currency);
        }
    }
}
