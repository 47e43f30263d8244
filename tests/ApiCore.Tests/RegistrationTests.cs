/*
 * Exercises the lookup lists, currencies, sign-up with email confirmation, and user management
 * over HTTP. Anonymous calls use _client and signed-in calls use ClientFor. The sign-up test reads
 * the mail the program wrote to the mailbox folder, takes the code from its link, and confirms the
 * account before logging in. Lists of ids go in as JSON arrays or as a comma-separated string and
 * are checked as the compact JSON arrays the program returns.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace ApiCore.Tests
{
    [Collection("api")]
    public class RegistrationTests
    {
        private readonly ApiFactory _factory;
        /// <summary>
        /// Has no Authorization header; xUnit builds a new class instance for each test, so each
        /// test gets its own anonymous client on the shared factory.
        /// </summary>
        private readonly HttpClient _client;

        public RegistrationTests(ApiFactory factory)
        {
            _factory = factory;
            _client = factory.CreateClient();
        }

        [Fact]
        public async Task Lookups_RegionsCountriesAndSignUpLists()
        {
            var regions = await Names("api/Countries/GetGlobalRegions");
            Assert.Contains("Europe", regions);
            var countries = await Names("api/Countries/GetAllCountries");
            // Comparing with a sorted copy element by element requires the endpoint to return
            // countries already in name order.
            Assert.Equal(countries.OrderBy(c => c), countries);

            // Region ids come back as JSON strings, so the id is parsed to the int that
            // GetCountries takes in its body.
            var europeId = int.Parse((await ApiFactory.Json(await _client.GetAsync("api/Countries/GetGlobalRegions"))).EnumerateArray()
                .First(r => r.GetProperty("name").GetString() == "Europe").GetProperty("id").GetString());
            var inEurope = await ApiFactory.Json(await _client.PostAsJsonAsync("api/Countries/GetCountries", new[] { europeId }));
            // The seed data places exactly France and Germany in Europe; the names are sorted
            // first because the reply order is not part of the check.
            Assert.Equal(new[] { "France", "Germany" }, inEurope.EnumerateArray().Select(c => c.GetProperty("name").GetString()).OrderBy(n => n));
            Assert.All(inEurope.EnumerateArray(), c => Assert.Equal(europeId, c.GetProperty("regionId").GetInt32()));
            // A region id that matches nothing yields an empty array rather than an error.
            Assert.Empty((await ApiFactory.Json(await _client.PostAsJsonAsync("api/Countries/GetCountries", new[] { 999 }))).EnumerateArray());

            Assert.Contains("Corporation", await Names("api/Registration/GetCompanyTypes"));
            Assert.Contains("Importer", await Names("api/Registration/GetActivities"));
            // Sectors and reasons are checked as raw text only, so their JSON shape is not
            // asserted.
            Assert.Contains("Energy", await _client.GetStringAsync("api/Registration/GetSectors"));
            Assert.Contains("Find partners", await _client.GetStringAsync("api/Registration/GetReasons"));
        }

        [Fact]
        public async Task Currency_CreateThenUpdate()
        {
            var client = await _factory.ClientFor(ApiFactory.PortalEmail);
            // Id=0 in the query creates a currency; a nonzero Id updates that row, as the next
            // call does.
            var created = await ApiFactory.Json(await client.PostAsJsonAsync("api/Currency/CreateOrUpdateCurrency?Id=0", new { code = "KES", name = "Shilling" }));
            var id = created.GetProperty("id").GetInt32();
            await client.PostAsJsonAsync($"api/Currency/CreateOrUpdateCurrency?Id={id}", new { code = "KES", name = "Kenyan shilling" });
            var all = await client.GetStringAsync("api/Currency/GetCurrency");
            Assert.Contains("Kenyan shilling", all);
            // The quotes make this match only a whole JSON string equal to the old name, which is
            // gone after the update.
            Assert.DoesNotContain("\"Shilling\"", all);

            var anonymous = await _client.PostAsJsonAsync("api/Currency/CreateOrUpdateCurrency?Id=0", new { code = "X" });
            // Currency writes need a signed-in user; the anonymous reply is the JSON string "User
            // not found".
            Assert.Equal("\"User not found\"", await anonymous.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task RegisterUser_CreatesAUserThatLogsInAfterConfirming_ListsReadBack()
        {
            var email = "register@test.example";
            // Status 1 marks success, and message holds the new user's id, which the confirm link
            // needs.
            var registered = await Register(new { email, password = "Passw0rd!", fullName = "Reg", businessRegions = new[] { 1, 3 }, reasonsToJoin = new[] { 4 } });
            Assert.Equal(1, registered.GetProperty("status").GetInt32());
            var id = registered.GetProperty("message").GetString();

            // CodeIn returns the unescaped code, so it is escaped again to keep characters such as
            // + and / intact in the query string. If no mail arrived, LastMailTo gives null and
            // CodeIn throws.
            var code = System.Uri.EscapeDataString(ApiFactory.CodeIn(ApiFactory.LastMailTo(email)));
            // The confirm reply is not checked; the successful login on the next line shows the
            // account was confirmed.
            await _client.GetAsync($"api/Account/ConfirmEmail-Username?userId={id}&code={code}");
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/login", new { email, password = "Passw0rd!" })).StatusCode);

            var user = await ApiFactory.Json(await (await _factory.ClientFor(email, "Passw0rd!")).GetAsync("api/Registration/Get"));
            // GetRawText compares the compact JSON exactly, so both the values and their order
            // must match [1,3].
            Assert.Equal("[1,3]", user.GetProperty("businessRegions").GetRawText());
            Assert.Equal("[4]", user.GetProperty("reasonsToJoin").GetRawText());

            // The second sign-up reuses the email, so its error text names DuplicateEmail; a
            // three-character password fails with PasswordTooShort.
            Assert.Contains("DuplicateEmail", (await Register(new { email, password = "Passw0rd!", userName = "other" })).GetRawText());
            Assert.Contains("PasswordTooShort", (await Register(new { email = "weak@test.example", password = "abc" })).GetRawText());

            var portal = await _factory.ClientFor(ApiFactory.PortalEmail);
            // Here businessRegions is sent as the string "2,4", yet it is read back below as the
            // array [2,4]; message again holds the new id.
            var submitted = await ApiFactory.Json(await portal.PostAsJsonAsync("api/Registration/SubmitRegistration", new { email = "submit@test.example", password = "Passw0rd!", businessRegions = "2,4" }));
            var submittedUser = await ApiFactory.Json(await portal.GetAsync($"api/Registration/Get?id={submitted.GetProperty("message").GetString()}"));
            Assert.Equal("[2,4]", submittedUser.GetProperty("businessRegions").GetRawText());
        }

        [Fact]
        public async Task Users_CreateUpdateListGetDelete()
        {
            var admin = await _factory.ClientFor(ApiFactory.AdminEmail);
            var created = await ApiFactory.Json(await admin.PostAsJsonAsync("api/Registration/CreateOrUpdateUser", new { email = "managed@test.example", password = "Passw0rd!", fullName = "Managed One" }));
            var id = created.GetProperty("message").GetString();
            // The update sends only fullName and sectors; the email check below shows that fields
            // left out of the body keep their stored values.
            await admin.PostAsJsonAsync($"api/Registration/CreateOrUpdateUser?Id={id}", new { fullName = "Managed Two", interestSectors = new[] { 2 } });
            var user = await ApiFactory.Json(await admin.GetAsync($"api/Registration/Get?id={id}"));
            Assert.Equal("Managed Two", user.GetProperty("fullName").GetString());
            Assert.Equal("managed@test.example", user.GetProperty("email").GetString());

            await _factory.NewConfirmedUser("profile");
            var self = await _factory.ClientFor("profile@test.example", "Passw0rd!");
            // The user changes their own name and email; their user name stays the same, so login
            // by user name still works below.
            await self.PutAsJsonAsync("api/Registration/UpdateUserProfile", new { fullName = "Own Name", email = "moved@test.example" });
            var own = await ApiFactory.Json(await self.GetAsync("api/Registration/Get"));
            Assert.Equal("Own Name", own.GetProperty("fullName").GetString());
            Assert.Equal("moved@test.example", own.GetProperty("email").GetString());
            Assert.Equal("profile", own.GetProperty("userName").GetString());
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/login-username", new { username = "profile", password = "Passw0rd!" })).StatusCode);

            // Only the user created above matches "Managed", so totalRecords is 1 and the single
            // item is that user.
            var page = await ApiFactory.Json(await admin.GetAsync("api/Registration/GetUserList?Page=1&Limit=1&SearchKey=Managed"));
            Assert.Equal(1, page.GetProperty("totalRecords").GetInt32());
            Assert.Equal(id, page.GetProperty("resultItems")[0].GetProperty("id").GetString());
            var second = await ApiFactory.Json(await admin.GetAsync("api/Registration/GetUserList?Page=2&Limit=1"));
            // recordsLower is the 1-based position of the first record on the page: (2 - 1) * 1 +
            // 1 = 2. A second page exists because the seeded accounts and earlier users are
            // present.
            Assert.Equal(2, second.GetProperty("recordsLower").GetInt32());
            Assert.Single(second.GetProperty("resultItems").EnumerateArray());

            Assert.Equal(1, (await ApiFactory.Json(await admin.DeleteAsync($"api/Registration/DeleteUser?id={id}"))).GetProperty("status").GetInt32());
            // After the delete, Get for that id answers 404.
            Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"api/Registration/Get?id={id}")).StatusCode);
            // An empty id is rejected with 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await admin.DeleteAsync("api/Registration/DeleteUser?id=")).StatusCode);
        }

        private async Task<JsonElement> Register(object user)
        {
            // Sends the body anonymously and returns the parsed reply, whether it reports success
            // or an error.
            return await ApiFactory.Json(await _client.PostAsJsonAsync("api/Registration/RegisterUser", user));
        }

        private async Task<string[]> Names(string route)
        {
            var list = await ApiFactory.Json(await _client.GetAsync(route));
            // Expects a JSON array of objects, each with a name property.
            return list.EnumerateArray().Select(i => i.GetProperty("name").GetString()).ToArray();
        }
    }
}
