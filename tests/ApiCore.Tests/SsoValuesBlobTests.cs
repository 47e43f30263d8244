/*
 * Covers the values endpoint, the SSO login, token check and logout cycle, and the blob endpoints.
 * SsoLogin logs in the seeded admin, asserts 200 and returns the token from data; Check posts a
 * token to CheckToken. All calls go through the anonymous _client unless a test asks for a
 * signed-in one.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace ApiCore.Tests
{
    [Collection("api")]
    public class SsoValuesBlobTests
    {
        private readonly ApiFactory _factory;
        private readonly HttpClient _client;

        public SsoValuesBlobTests(ApiFactory factory)
        {
            _factory = factory;
            _client = factory.CreateClient();
        }

        [Fact]
        public async Task Values_GivesBothValues()
        {
            var values = await _client.GetFromJsonAsync<string[]>("api/values");
            // The endpoint always returns these two fixed strings, in this order.
            Assert.Equal(new[] { "value1", "value2" }, values);
        }

        [Fact]
        public async Task SsoLogin_StoresToken_LogoutEndsIt_NewLoginIsActive()
        {
            var token = await SsoLogin();
            Assert.Equal(HttpStatusCode.OK, (await Check(token)).StatusCode);

            var logout = await _client.PostAsJsonAsync("api/SSOAuth/logout", new { token });
            Assert.Equal(HttpStatusCode.OK, logout.StatusCode);
            // Once logged out, the token fails CheckToken with 400, and a second logout with it is
            // also 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await Check(token)).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsJsonAsync("api/SSOAuth/logout", new { token })).StatusCode);

            // A fresh login after the logout gives a token that checks out, so logout ends only
            // the token it was given.
            Assert.Equal(HttpStatusCode.OK, (await Check(await SsoLogin())).StatusCode);
        }

        [Fact]
        public async Task SsoLogin_WrongOrEmptyPassword_Is400()
        {
            var wrong = await _client.PostAsJsonAsync("api/SSOAuth/login", new { email = ApiFactory.AdminEmail, password = "wrong" });
            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            // A wrong password gives 400 with data set to JSON null.
            Assert.Equal(System.Text.Json.JsonValueKind.Null, (await ApiFactory.Json(wrong)).GetProperty("data").ValueKind);

            var empty = await _client.PostAsJsonAsync("api/SSOAuth/login", new { email = ApiFactory.AdminEmail, password = "" });
            Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
            // An empty password takes a different path: the whole body is the JSON string "Error".
            Assert.Equal("\"Error\"", await empty.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Blob_UriTestAndUpload()
        {
            // uploadType 20 maps to the insight-images container, and the URI points at the
            // default account of the local storage emulator.
            var uri = await _client.GetFromJsonAsync<string>("api/Blob/GetBlobUriFromFilename?fileName=a.png&uploadType=20");
            Assert.Equal("http://127.0.0.1:10000/devstoreaccount1/insight-images/a.png", uri);
            // Blob/Test needs a bearer token: it gives 401 without one and 200 with the portal
            // account's.
            Assert.Equal(HttpStatusCode.Unauthorized, (await _client.GetAsync("api/Blob/Test")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await (await _factory.ClientFor(ApiFactory.PortalEmail)).GetAsync("api/Blob/Test")).StatusCode);
            var upload = await _client.PostAsync("api/Blob/UploadBlobFile", null);
            // With no body and no token, the upload reply is still the JSON string "success".
            Assert.Equal("\"success\"", await upload.Content.ReadAsStringAsync());
        }

        private async Task<string> SsoLogin()
        {
            var response = await _client.PostAsJsonAsync("api/SSOAuth/login", new { email = ApiFactory.AdminEmail, password = ApiFactory.SeedPassword });
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return (await ApiFactory.Json(response)).GetProperty("data").GetString();
        }

        private Task<HttpResponseMessage> Check(string token)
        {
            return _client.PostAsJsonAsync("api/SSOAuth/CheckToken", new { token });
        }
    }
}
