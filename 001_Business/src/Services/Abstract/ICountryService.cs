using Common.Models;
using System.Collections.Generic;

namespace Business.Services.Abstract
{
    /// <summary>
    /// World regions and countries, as items for a drop-down list.
    /// </summary>
    public interface ICountryService
    {
        IEnumerable<GenericDDLViewModel> GetRegions();
        IEnumerable<GenericDDLViewModel> GetCountries();
    }
}
