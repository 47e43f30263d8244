/*
 * Checks the IP restriction setting: with it on, admin login is refused unless the caller's
 * address is in the list, while the portal account logs in from anywhere. RestrictedFactory layers
 * the two settings over the base configuration. Each instance hosts its own program with its own
 * database file and is disposed by its using block. The class is not in the "api" collection, so
 * it does not touch the shared factory.
 */
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;

namespace ApiCore.Tests
{
    public class RestrictedIpTests
    {
        private class RestrictedFactory : ApiFactory
        {
            /// <summary>
            /// The address list passed to the program as-is, with entries separated by semicolons.
            /// </summary>
            private readonly string _addresses;

            public RestrictedFactory(string addresses)
            {
                _addresses = addresses;
                UseKestrel(0);
            }

            protected override void ConfigureWebHost(IWebHostBuilder builder)
            {
                // The base settings come first, so this host still gets its own database and the
                // known seed password.
                base.ConfigureWebHost(builder);
                builder.UseSetting("AppSettings:RestrictIpAddressFeature", "true");
                builder.UseSetting("AppSettings:RestrictedIpAddresses", _addresses);
            }
        }

        [Fact]
        public async Task AdminLogsInOnlyFromAListedAddress()
        {
            using (var elsewhere = new RestrictedFactory("10.1.1.1"))
            {
                var client = elsewhere.CreateClient();
                var admin = await client.PostAsJsonAsync("api/Account/login", new { email = ApiFactory.AdminEmail, password = ApiFactory.SeedPassword });
                // Only loopback is in use and it is not listed, so the admin login is refused with
                // 400 and a message about the IP.
                Assert.Equal(HttpStatusCode.BadRequest, admin.StatusCode);
                Assert.Contains("not permitted for your IP", await admin.Content.ReadAsStringAsync());
                var portal = await client.PostAsJsonAsync("api/Account/login", new { email = ApiFactory.PortalEmail, password = ApiFactory.SeedPassword });
                Assert.Equal(HttpStatusCode.OK, portal.StatusCode);
            }
            using (var listed = new RestrictedFactory("10.1.1.1;127.0.0.1"))
            {
                var admin = await listed.CreateClient().PostAsJsonAsync("api/Account/login", new { email = ApiFactory.AdminEmail, password = ApiFactory.SeedPassword });
                Assert.Equal(HttpStatusCode.OK, admin.StatusCode);
            }
        }
    }
}
