/*
 * Contract for looking up the distance between two zip codes and for finding zip codes that start
 * with a prefix.
 */
using Business.ViewModels;
using Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business.Services.Abstract
{
    public interface IDistanceService
    {
        Task<ErrorModel<DistanceModel>> CalculateDistance(string Source, string destination);
        Task<ErrorModel<List<ZipModel>>> GetPostalCode(string zipCode);
    }
}
