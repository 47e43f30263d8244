/*
 * Registers the business layer's service interfaces with the dependency injection container, each
 * mapped to one concrete class. BindServices must run on the app's IServiceCollection before the
 * provider is built, or injecting these interfaces fails.
 */
using Business.Services.Abstract;
using Business.Services.Concrete;
using Microsoft.Extensions.DependencyInjection;

namespace Business
{
    /// <summary>
    /// This class is used to bind all the services in this project together.
    /// </summary>
    public class BusinessServiceBinding
    {
        public static void BindServices(IServiceCollection services)
        {
            // AddScoped gives one instance per scope, which in ASP.NET Core is per request, shared
            // by everything resolved in that scope.
            services.AddScoped<ITokenService, TokenService>();
            services.AddScoped<IEmailService, EmailService>();
            services.AddScoped<IAccountService, AccountService>();
            services.AddScoped<ITagService, TagService>();
            services.AddScoped<IOCOInsightsService, OCOInsightsService>();
            services.AddScoped<ICountryService, CountryService>();
            services.AddScoped<ICurrencyService, CurrencyService>();
            services.AddScoped<IEventService, EventService>();
        }
    }
}
