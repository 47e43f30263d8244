/*
 * End-to-end tests that call the account API over HTTP against the app hosted by ApiFactory. They
 * cover the login forms and their refusals, sign-up with mailed confirmation, password reset,
 * disabling and enabling, account details, roles and claims, and per-user tags. Test classes in
 * the "api" collection share one injected factory and so one database, so each test creates users
 * under its own name and reads mails and codes through the factory's helpers. _client is
 * anonymous, and ClientFor returns a client acting as a given seeded user.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading.Tasks;
using Data.Models;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;

namespace ApiCore.Tests
{
    [Collection("api")]
    public class AccountTests
    {
        private readonly ApiFactory _factory;
        private readonly HttpClient _client;

        public AccountTests(ApiFactory factory)
        {
            _factory = factory;
            _client = factory.CreateClient();
        }

        [Fact]
        public async Task Login_EachForm_GivesATokenTheRoutesAccept()
        {
            // Any non-empty client id works in the route; the empty GUID is refused below.
            var client = "3fa85f64-5717-4562-b3fc-2c963f66afa6";
            var byEmail = new { email = ApiFactory.PortalEmail, password = ApiFactory.SeedPassword };
            // The username form is given the portal user's email as its username value.
            var byName = new { username = ApiFactory.PortalEmail, password = ApiFactory.SeedPassword };
            foreach (var (route, body) in new (string, object)[] { ("login", byEmail), ("login-username", byName), ($"{client}/login", byEmail), ($"{client}/login-username", byName) })
            {
                var login = await _client.PostAsJsonAsync("api/Account/" + route, body);
                var request = new HttpRequestMessage(HttpMethod.Get, "api/Account/GetTags");
                // Each login's token must be accepted by an authorized route, so every login form
                // issues a usable bearer token.
                request.Headers.Authorization = new("Bearer", (await ApiFactory.Json(login)).GetProperty("token").GetString());
                Assert.Equal(HttpStatusCode.OK, (await _client.SendAsync(request)).StatusCode);
            }

            var emptyClient = await _client.PostAsJsonAsync($"api/Account/{System.Guid.Empty}/login", byEmail);
            Assert.Equal(HttpStatusCode.BadRequest, emptyClient.StatusCode);
        }

        [Fact]
        public async Task Login_WrongPasswordUnknownUnconfirmedOrDisabled_Is400WithItsMessage()
        {
            // Sets up the refusal cases: a confirmed user that is then disabled, and an account
            // that is created but never confirmed.
            var id = await _factory.NewConfirmedUser("loginfail");
            await _client.PostAsJsonAsync("api/Account/NewAccount", new { userName = "unconfirmed", email = "unconfirmed@test.example", password = "Passw0rd!" });
            await _client.PostAsJsonAsync("api/Account/DisableAccount", new { userId = id });

            // The wrong-password case runs against the already disabled account and still gets the
            // credentials message, so the password is checked before the active flag. The
            // unknown-email message differs by one word from the wrong-password one, and only a
            // substring is compared.
            await AssertLoginRefused("loginfail@test.example", "Wrong0rd!", "Incorrect credentials entered.");
            await AssertLoginRefused("nobody@test.example", "Passw0rd!", "Incorrect credentials provided.");
            await AssertLoginRefused("unconfirmed@test.example", "Passw0rd!", "only permitted for a confirmed account");
            await AssertLoginRefused("loginfail@test.example", "Passw0rd!", "Account is inactive.");
        }

        [Fact]
        public async Task SignUp_MailedLinkConfirms_ThenLogin()
        {
            var email = "signup@test.example";
            var created = await _client.PostAsJsonAsync("api/Account/NewAccount", new { userName = "signup", email, password = "Passw0rd!" });
            // The new user's id is read from model.id in the response.
            var id = (await ApiFactory.Json(created)).GetProperty("model").GetProperty("id").GetString();
            // A second sign-up with the same user name and a different email must be refused.
            var taken = await _client.PostAsJsonAsync("api/Account/NewAccount", new { userName = "signup", email = "other@test.example", password = "Passw0rd!" });
            Assert.Equal(HttpStatusCode.BadRequest, taken.StatusCode);

            var firstMail = ApiFactory.LastMailTo(email);
            Assert.Contains($"ConfirmEmail-Username?userId={id}", firstMail.Value.GetProperty("body").GetString());
            // A bad code does not confirm the account; the page says a new code was sent, and the
            // latest mail to that address must differ from the first.
            Assert.Contains("new one has been sent", await _client.GetStringAsync($"api/Account/ConfirmEmail-Username?userId={id}&code=bad"));
            Assert.NotEqual(firstMail.ToString(), ApiFactory.LastMailTo(email).ToString());

            Assert.True(await _client.GetFromJsonAsync<bool>($"api/Account/Exists?email={email}"));
            Assert.False(await _client.GetFromJsonAsync<bool>("api/Account/Exists?email=nobody@test.example"));
            // Resending the confirmation mail must succeed; the code used next comes from the
            // newest mail.
            Assert.Equal(HttpStatusCode.OK, (await _client.PutAsync($"api/Account/ResendEmailUserAccount?id={id}", null)).StatusCode);

            // The code is escaped because it goes into a query string.
            var code = System.Uri.EscapeDataString(ApiFactory.CodeIn(ApiFactory.LastMailTo(email)));
            Assert.Contains("Account confirmed", await _client.GetStringAsync($"api/Account/ConfirmEmail-Username?userId={id}&code={code}"));
            // Login succeeds only after confirmation, as the unconfirmed case in the login-refusal
            // test shows.
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/login", new { email, password = "Passw0rd!" })).StatusCode);
        }

        [Fact]
        public async Task ForgotPassword_MailedCodeResetsPassword()
        {
            await _factory.NewConfirmedUser("forgot");
            var email = "forgot@test.example";
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/ForgotPassword", new { email })).StatusCode);
            var code = ApiFactory.CodeIn(ApiFactory.LastMailTo(email));

            // A wrong code gives 400; the mailed code then sets the new password, which login
            // accepts.
            var wrong = await _client.PostAsJsonAsync("api/Account/ResetPassword", new { email, password = "N3wPass!x", code = "wrong" });
            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/ResetPassword", new { email, password = "N3wPass!x", code })).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/login", new { email, password = "N3wPass!x" })).StatusCode);

            // The username variant posts the user name in the email field and still mails the code
            // to the account's email address.
            await _client.PostAsJsonAsync("api/Account/ForgotPassword-Username", new { email = "forgot" });
            code = ApiFactory.CodeIn(ApiFactory.LastMailTo(email));
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/ResetPassword-Username", new { username = "forgot", password = "An0ther!x", code })).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/login-username", new { username = "forgot", password = "An0ther!x" })).StatusCode);

            // An unknown email still gets 200 but no mail is sent, so the response is the same
            // whether or not the account exists.
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/ForgotPassword", new { email = "ghost@test.example" })).StatusCode);
            Assert.Null(ApiFactory.LastMailTo("ghost@test.example"));
        }

        [Fact]
        public async Task AccountState_DisableEnableActivate()
        {
            var id = await _factory.NewConfirmedUser("state");
            var login = new { email = "state@test.example", password = "Passw0rd!" };

            // Disabling blocks login with 400, enabling restores it, and an unknown user id is
            // refused.
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/DisableAccount", new { userId = id })).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsJsonAsync("api/Account/login", login)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/EnableAccount", new { userId = id })).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync("api/Account/login", login)).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsJsonAsync("api/Account/EnableAccount", new { userId = "unknown" })).StatusCode);
        }

        [Fact]
        public async Task Accounts_GetUpdateDelete()
        {
            var id = await _factory.NewConfirmedUser("details");
            // Reads the account back by id and checks the email it was created with.
            Assert.Equal("details@test.example", (await ApiFactory.Json(await _client.GetAsync($"api/Account/GetAccount?id={id}"))).GetProperty("email").GetString());

            // The update response returns the account with its new values; an unknown id gives
            // 400.
            var updated = await _client.PutAsJsonAsync("api/Account/UpdateUserAccount", new { id, fullName = "Ann Lee", companyName = "Acme" });
            Assert.Equal("Ann Lee", (await ApiFactory.Json(updated)).GetProperty("fullName").GetString());
            Assert.Equal(HttpStatusCode.BadRequest, (await _client.PutAsJsonAsync("api/Account/UpdateUserAccount", new { id = "unknown" })).StatusCode);

            // Signs in through the SSO route while the account still exists.
            var sso = await _client.PostAsJsonAsync("api/SSOAuth/login", new { email = "details@test.example", password = "Passw0rd!" });
            Assert.Equal(HttpStatusCode.OK, sso.StatusCode);
            // Delete returns the JSON string "Deleted User"; afterwards the account cannot be
            // read, and a second delete gives 400.
            Assert.Equal("\"Deleted User\"", await (await _client.PostAsync($"api/Account/DeleteAccount?id={id}", null)).Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.BadRequest, (await _client.GetAsync($"api/Account/GetAccount?id={id}")).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsync($"api/Account/DeleteAccount?id={id}", null)).StatusCode);
        }

        [Fact]
        public async Task RolesAndClaims_AdminOnlyWhereThePolicySays()
        {
            var admin = await _factory.ClientFor(ApiFactory.AdminEmail);
            var portal = await _factory.ClientFor(ApiFactory.PortalEmail);
            var names = await _client.GetFromJsonAsync<Common.Models.StubViewModel[]>("api/Account/GetStubsRoles");
            // The role list is open to anonymous callers and holds the three seeded roles in this
            // order.
            Assert.Equal(new[] { "Admin", "LiveHost", "PortalUser" }, names.Select(r => r.Desc));
            // The roles offered for assignment include Admin for the admin but not for the portal
            // user.
            Assert.Contains("Admin", (await admin.GetFromJsonAsync<Common.Models.StubViewModel[]>("api/Account/GetAvailableStubsRoles")).Select(r => r.Desc));
            Assert.DoesNotContain("Admin", (await portal.GetFromJsonAsync<Common.Models.StubViewModel[]>("api/Account/GetAvailableStubsRoles")).Select(r => r.Desc));

            // Adds a claim to LiveHost and a custom role directly through RoleManager, in a scope
            // of its own because RoleManager is a scoped service.
            using (var scope = _factory.Services.CreateScope())
            {
                var roles = scope.ServiceProvider.GetRequiredService<RoleManager<ApplicationRole>>();
                await roles.AddClaimAsync(await roles.FindByNameAsync("LiveHost"), new Claim("Action:CanHost", "allow"));
                await roles.CreateAsync(new ApplicationRole("Reviewer") { IsCustomRole = true });
            }
            // GetRoleClaims needs a signed-in admin: an anonymous call gives 401, the portal user
            // gets 403, and the admin gets the claim values.
            Assert.Equal(HttpStatusCode.Unauthorized, (await _client.GetAsync("api/Account/GetRoleClaims?role=LiveHost")).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await portal.GetAsync("api/Account/GetRoleClaims?role=LiveHost")).StatusCode);
            Assert.Equal(new[] { "allow" }, await admin.GetFromJsonAsync<string[]>("api/Account/GetRoleClaims?role=LiveHost"));
            var claims = await ApiFactory.Json(await _client.GetAsync("api/Account/GetAllClaims"));
            // GetAllClaims is called anonymously here and must list exactly the one claim type
            // added above.
            Assert.Equal(new[] { "Action:CanHost" }, claims.EnumerateArray().Select(c => c.GetProperty("key").GetString()));

            var all = await _client.GetFromJsonAsync<Common.Models.StubViewModel[]>("api/Account/GetStubsRoles");
            var seeded = await ApiFactory.Json(await admin.PostAsync($"api/Account/DeleteCustomRole?id={all.First(r => r.Desc == "LiveHost").Id}", null));
            // Status 1 marks a deleted role: the seeded LiveHost must not be deleted, while the
            // custom Reviewer must be.
            Assert.NotEqual(1, seeded.GetProperty("status").GetInt32());
            var custom = await ApiFactory.Json(await admin.PostAsync($"api/Account/DeleteCustomRole?id={all.First(r => r.Desc == "Reviewer").Id}", null));
            Assert.Equal(1, custom.GetProperty("status").GetInt32());
            // After the delete the list must again equal the three seeded roles.
            Assert.Equal(names.Select(r => r.Desc), (await _client.GetFromJsonAsync<Common.Models.StubViewModel[]>("api/Account/GetStubsRoles")).Select(r => r.Desc));
            Assert.Equal(HttpStatusCode.OK, (await admin.PostAsync("api/Account/Logout", null)).StatusCode);
        }

        [Fact]
        public async Task UserTags_CreateListUpdate_NeedAUser()
        {
            var portal = await _factory.ClientFor(ApiFactory.PortalEmail);
            // Tags are created by the signed-in portal user, with the short description in the
            // query string and the type in the body.
            var first = await ApiFactory.Json(await portal.PostAsJsonAsync("api/Account/CreateNewTag?tagShortDesc=Energy", new { tagType = 2 }));
            var second = await ApiFactory.Json(await portal.PostAsJsonAsync("api/Account/CreateNewTag?tagShortDesc=Mining", new { tagType = 5 }));
            Assert.Equal("Energy", first.GetProperty("tagShortDesc").GetString());

            var mine = await portal.GetStringAsync("api/Account/GetTags");
            Assert.Contains("Mining", mine);
            // GetTags lists only the caller's own tags, so the admin does not see Mining, while
            // GetAllTags lists every user's tags without sign-in.
            Assert.DoesNotContain("Mining", await (await _factory.ClientFor(ApiFactory.AdminEmail)).GetStringAsync("api/Account/GetTags"));
            Assert.Contains("Energy", await _client.GetStringAsync("api/Account/GetAllTags"));

            // Updating the second tag with the first tag's tagId makes it report the first tag's
            // short description.
            var updated = await portal.PostAsJsonAsync($"api/Account/UpdateTag?id={second.GetProperty("id")}", new { tagId = first.GetProperty("tagId").GetString() });
            Assert.Equal("Energy", (await ApiFactory.Json(updated)).GetProperty("tagShortDesc").GetString());

            var anonymous = await _client.PostAsJsonAsync("api/Account/CreateNewTag?tagShortDesc=Energy", new { tagType = 2 });
            // Without a user, create returns the JSON string "User not found".
            Assert.Equal("\"User not found\"", await anonymous.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Posts an email login and expects 400 with a body containing the given text.
        /// </summary>
        private async Task AssertLoginRefused(string email, string password, string message)
        {
            var login = await _client.PostAsJsonAsync("api/Account/login", new { email, password });
            Assert.Equal(HttpStatusCode.BadRequest, login.StatusCode);
            Assert.Contains(message, await login.Content.ReadAsStringAsync());
        }
    }
}
