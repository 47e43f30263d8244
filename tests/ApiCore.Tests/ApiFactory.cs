using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace ApiCore.Tests
{
    /// <summary>
    /// The real program on its own SQLite file; the stand-ins (stubs/start.sh) must be running.
    /// </summary>
    public class ApiFactory : WebApplicationFactory<Program>
    {
        public const string AdminEmail = "support@portal.example";
        public const string PortalEmail = "portal.user@portal.example";
        public const string SeedPassword = "<SEED_PASSWORD>";

        public static readonly string RepoRoot = FindRoot();
        public static readonly string Mailbox = Path.Combine(RepoRoot, "stubs", "mailbox");
        private readonly string _db = Path.Combine(Path.GetTempPath(), $"apicore-test-{Guid.NewGuid():N}.db");

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={_db}");
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "ApiCore.slnx"))) dir = dir.Parent;
            return dir.FullName;
        }

        public static async Task<JsonElement> Json(HttpResponseMessage response)
        {
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFactory> { }
}
