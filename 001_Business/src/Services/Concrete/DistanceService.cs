/*
 * Reads zip records from a MongoDB collection and answers two queries over them. CalculateDistance
 * scans the records to pick source and destination coordinates, passes them to Distance, and wraps
 * the result with both city names. GetPostalCode scans the same records for zip codes beginning
 * with a prefix. Each call loads the whole collection, and Data is filled only on the success
 * path.
 */
using Business.Services.Abstract;
using Business.ViewModels;
using Common.Configuration;
using Common.Models;
using Common.Utility;
using Microsoft.Extensions.Options;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Services.Concrete
{
    public class DistanceService : IDistanceService
    {
        private readonly IMongoCollection<DistanceResult> _distance;
        private readonly DatabaseConfiguration _settings;
        /// <summary>
        /// The connection string and database name come from injected configuration, and the
        /// collection handle is built once here.
        /// </summary>
        public DistanceService(IOptions<DatabaseConfiguration> settings)
        {
            _settings = settings.Value;
            var client = new MongoClient(_settings.ConnectionString);
            var database = client.GetDatabase(_settings.DatabaseName);
            _distance = database.GetCollection<DistanceResult>("PocZip");
        }

        public async Task<ErrorModel<DistanceModel>> CalculateDistance(string source, string destination)
        {
            ErrorModel<DistanceModel> vResult = new ErrorModel<DistanceModel>();

            Distance distance = new Distance();
            double calculatedDistance = 0;
            DistanceResult sourceRecord = new DistanceResult();
            DistanceResult destinationRecord = new DistanceResult();
            try
            {
                // The always-true filter fetches every document, and matching is done in memory
                // below.
                var items = await _distance.Find(c => true).ToListAsync();

                items.ToList().ForEach(item =>
                {
                    // Records without a city are ignored. If several records share the zip, the
                    // last one in the list wins. If none matches, sourceRecord keeps its freshly
                    // constructed values.
                    if (source == item.ZipCode && !string.IsNullOrEmpty(item.City))
                    {
                        sourceRecord.Latitude = item.Latitude;
                        sourceRecord.Longitude = item.Longitude;
                        sourceRecord.ZipCode = item.ZipCode;
                        sourceRecord.City = item.City;
                    }

                    if (destination == item.ZipCode && !string.IsNullOrEmpty(item.City))
                    {
                        destinationRecord.Latitude = item.Latitude;
                        destinationRecord.Longitude = item.Longitude;
                        destinationRecord.ZipCode = item.ZipCode;
                        destinationRecord.City = item.City;
                    }
                    
                });
               // The arguments are passed as both latitudes, then both longitudes, not as a source
               // pair followed by a destination pair.
               calculatedDistance = distance.CalculateDistance(sourceRecord.Latitude, destinationRecord.Latitude, sourceRecord.Longitude, destinationRecord.Longitude);

                DistanceModel model = new DistanceModel();
                model.Distance = calculatedDistance;
                // The unit is fixed here.
                model.Unit = "km";
                model.SourceAssociateCity = sourceRecord.City;
                model.DestinationAssociateCity = destinationRecord.City;
                vResult.Data = model;
            }
            catch (Exception ex)
            {
                // The exception is discarded, so vResult is returned without Data being assigned
                // by this call.
                ex.Message.ToString();
            }
            return vResult;
        }

        public async Task<ErrorModel<List<ZipModel>>> GetPostalCode(string zipCode)
        {
            ErrorModel<List<ZipModel>> vResult = new ErrorModel<List<ZipModel>>();
            List<ZipModel> models = new List<ZipModel>();

            try
            {
                var items = await _distance.Find(c => true).ToListAsync();

                items.ToList().ForEach(item =>
                {
                    ZipModel zm = new ZipModel();
                    // This is a prefix match: "12" matches "12345" and "1200", and an empty prefix
                    // matches every record that has a city.
                    if (item.ZipCode.ToString().StartsWith(zipCode.ToString()) && !string.IsNullOrEmpty(item.City))
                    {
                        zm.ZipCode = item.ZipCode;
                        models.Add(zm);
                    }
                    // Data is reassigned on each iteration to the same list, so with no documents
                    // it is never assigned.
                    vResult.Data = models;
                });

            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
            return vResult;

        }
    }
}
