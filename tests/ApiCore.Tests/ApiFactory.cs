/*
 * Hosts the real program in memory through WebApplicationFactory and points it at a new SQLite
 * file in the temp folder. It also sets both seeded accounts' passwords to SeedPassword, so tests
 * can log in as either one. The helpers log in and attach a bearer token, sign up and activate a
 * user, and read the JSON mail files in the stubs/mailbox folder. They also pull the code out of a
 * mail link and parse any response body as JSON. ApiCollection makes every class marked
 * [Collection("api")] share one factory, and so one database, so no test may assume the tables are
 * empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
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
        /// <summary>
        /// The two accounts the program seeds at start; ConfigureWebHost gives both the same known
        /// password.
        /// </summary>
        public const string AdminEmail = "support@portal.example";
        public const string PortalEmail = "portal.user@portal.example";
        public const string SeedPassword = "Seeded-Test-Pw1";

        /// <summary>
        /// Resolved once, when the type is first used; if no ancestor folder holds ApiCore.slnx,
        /// dir becomes null and the loop throws when it reads FullName.
        /// </summary>
        public static readonly string RepoRoot = FindRoot();
        public static readonly string Mailbox = Path.Combine(RepoRoot, "stubs", "mailbox");
        /// <summary>
        /// The name has a fresh GUID in N format (32 hex digits, no dashes), so every factory
        /// instance gets its own database file, including each RestrictedFactory.
        /// </summary>
        private readonly string _db = Path.Combine(Path.GetTempPath(), $"apicore-test-{Guid.NewGuid():N}.db");

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // These settings override the program's configuration keys before it starts, so the
            // seed step sees the test passwords and the context opens this file.
            builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={_db}");
            builder.UseSetting("DefaultAdminUser:Pword", SeedPassword);
            builder.UseSetting("DefaultPortalUser:Pword", SeedPassword);
        }

        private static string FindRoot()
        {
            // Starts in the test binary's folder and climbs one parent per pass until the solution
            // file appears.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "ApiCore.slnx"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>
        /// A client that sends the bearer token of api/Account/login for this account.
        /// </summary>
        public async Task<HttpClient> ClientFor(string email, string password = SeedPassword)
        {
            var client = CreateClient();
            // If login fails the reply has no token property and GetProperty throws, so a bad
            // password fails the calling test here rather than later.
            var login = await client.PostAsJsonAsync("api/Account/login", new { email, password });
            var token = (await Json(login)).GetProperty("token").GetString();
            // Set as a default header, so every later request made with this client carries the
            // token.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client;
        }

        /// <summary>
        /// Signs up through api/Account/NewAccount and activates the account; returns its id.
        /// </summary>
        public async Task<string> NewConfirmedUser(string userName, string password = "Passw0rd!")
        {
            var client = CreateClient();
            var created = await client.PostAsJsonAsync("api/Account/NewAccount", new { userName, email = $"{userName}@test.example", password });
            var id = (await Json(created)).GetProperty("model").GetProperty("id").GetString();
            // The activation reply is not checked; a caller sees a failure only when it later
            // tries to log in.
            await client.PostAsJsonAsync("api/Account/ActivateAccount", new { userId = id });
            return id;
        }

        /// <summary>
        /// The newest mail the SendGrid stand-in wrote for this recipient, or null.
        /// </summary>
        public static JsonElement? LastMailTo(string email)
        {
            // Files are sorted by name and the last one addressed to the email wins, so "newest"
            // holds only if file names sort in write order. LastOrDefault yields a default
            // JsonElement with ValueKind Undefined when nothing matches; that fails the Object
            // pattern, so null comes back, as it does when the folder is missing.
            return Directory.Exists(Mailbox)
                ? Directory.GetFiles(Mailbox).OrderBy(f => f).Select(f => JsonDocument.Parse(File.ReadAllText(f)).RootElement)
                    .LastOrDefault(m => m.GetProperty("to").GetString() == email) is { ValueKind: JsonValueKind.Object } mail ? mail : null
                : null;
        }

        /// <summary>
        /// The code= value of the link in a mail's body.
        /// </summary>
        public static string CodeIn(JsonElement? mail)
        {
            // mail.Value throws when the mail is null, so a missing mail fails the caller here.
            var body = mail.Value.GetProperty("body").GetString();
            // Adding 5, the length of "code=", moves past the marker; the code runs to the next
            // double quote. For example, ?code=ab%2Bc" yields "ab%2Bc", which unescapes to "ab+c".
            var start = body.IndexOf("code=") + 5;
            return Uri.UnescapeDataString(body.Substring(start, body.IndexOf('"', start) - start));
        }

        public static async Task<JsonElement> Json(HttpResponseMessage response)
        {
            // The whole body is read as a string first, so a body that is not JSON, such as plain
            // text, throws JsonException here.
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }

    /// <summary>
    /// xUnit creates one ApiFactory for the whole "api" collection and runs the collection's test
    /// classes one after another, never in parallel.
    /// </summary>
    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFactory> { }
}
