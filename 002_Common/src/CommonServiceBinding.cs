/*
 * Registers the shared services of this library when a caller passes its IServiceCollection to
 * BindServices.
 */
using Common.Services.Abstract;
using Common.Services.Concrete;
using Microsoft.Extensions.DependencyInjection;

namespace Common
{
    public class CommonServiceBinding
    {
        public static void BindServices(IServiceCollection services)
        {
            // Scoped lifetime gives one BlobStoreService per scope, shared by everything resolved
            // in that scope.
            services.AddScoped<IBlobStoreService, BlobStoreService>();
        }
    }
}
