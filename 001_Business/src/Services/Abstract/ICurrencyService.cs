using Business.ViewModels;
using Data.Models.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business.Services.Abstract
{
    public interface ICurrencyService
    {
        IEnumerable<Currency> GetCurrency();

        /// <summary>
        /// Creates a currency when id is 0, else updates the one with this id (null when there is
        /// none).
        /// </summary>
        Task<CurrencyViewModel> CreateOrUpdateCurrency(CurrencyCreateViewModel model, int id, Guid userId);
    }
}
