/*
 * Tests tags and VALSANOInsights, sending insights as multipart forms built by Form. Uploaded
 * files go to blob storage in the local storage emulator, and a plain HttpClient fetches the
 * returned URIs to see whether the blobs exist. One test uses a scope from the factory's services
 * to repoint an insight's FileUri in the database, which shows that delete removes the blob the
 * row points at. The search test covers each search route and its rejection of empty input.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Data.Models.Domain;
using Microsoft.Extensions.DependencyInjection;

namespace ApiCore.Tests
{
    [Collection("api")]
    public class TagInsightTests
    {
        private readonly ApiFactory _factory;

        public TagInsightTests(ApiFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task Tags_CreateUpdateGetDelete()
        {
            var client = await _factory.ClientFor(ApiFactory.PortalEmail);
            var created = await ApiFactory.Json(await client.PostAsJsonAsync("api/Tag/CreateNewTag", new { tagType = 2, tagShortDesc = "Shipping" }));
            // Tag ids are GUID strings, unlike the numeric event ids.
            var id = created.GetProperty("id").GetString();
            // An update goes by PUT with the id in the body, not the query.
            await client.PutAsJsonAsync("api/Tag/UpdateTag", new { id, tagType = 2, tagShortDesc = "Freight" });
            Assert.Equal("Freight", (await ApiFactory.Json(await client.GetAsync($"api/Tag/Get?id={id}"))).GetProperty("tagShortDesc").GetString());
            Assert.Contains("Freight", await client.GetStringAsync("api/Tag/GetAllTags"));

            Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"api/Tag/DeleteTag?id={id}")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/Tag/Get?id={id}")).StatusCode);
            var again = await client.DeleteAsync($"api/Tag/DeleteTag?id={id}");
            // A repeat delete is 400 with code 1010; the empty GUID is rejected by both Get and
            // DeleteTag.
            Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
            Assert.Contains("code 1010", await again.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"api/Tag/Get?id={Guid.Empty}")).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync($"api/Tag/DeleteTag?id={Guid.Empty}")).StatusCode);

            var anonymous = await _factory.CreateClient().PostAsJsonAsync("api/Tag/CreateNewTag", new { tagType = 2, tagShortDesc = "x" });
            Assert.Equal("\"User not found\"", await anonymous.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task FileInsight_KeepsItsFileInTheStore_ReplacedOnUpdate_RemovedOnDelete()
        {
            var client = await _factory.ClientFor(ApiFactory.PortalEmail);
            // Has no token and reads straight from storage, so these checks rely on blobs being
            // readable without credentials.
            var store = new HttpClient();
            // Sixteen random bytes, new each run, so a match on read-back proves this upload's
            // content.
            var bytes = Guid.NewGuid().ToByteArray();
            // A PDF upload lands in the insight-files container.
            var created = await Post(client, "CreateNewInsightFileUpload", "Annual file", "see file", file: ("report.pdf", "application/pdf", bytes));
            var data = created.GetProperty("data");
            var id = data.GetProperty("id").GetString();
            var uri = data.GetProperty("fileUri").GetString();
            Assert.Contains("/insight-files/", uri);
            Assert.Equal(bytes, await store.GetByteArrayAsync(uri));

            var noFile = await Post(client, "CreateNewInsightFileUpload", "No file", "none");
            // Creating an upload insight with no File part reports a status other than 1.
            Assert.NotEqual(1, noFile.GetProperty("status").GetInt32());

            var form = Form("Annual image", "updated", file: ("chart.png", "image/png", new byte[] { 1, 2, 3 }));
            // Update is a multipart PUT that names the insight through an Id form field.
            form.Add(new StringContent(id), "Id");
            var updated = await ApiFactory.Json(await client.PutAsync("api/VALSANOInsights/UpdateInsight", form));
            var newUri = updated.GetProperty("fileUri").GetString();
            // The new PNG goes to insight-images, and the old PDF blob is deleted, as the 404
            // below shows.
            Assert.Contains("/insight-images/", newUri);
            Assert.Equal("Annual image", (await ApiFactory.Json(await client.GetAsync($"api/VALSANOInsights/GetInsight?id={id}"))).GetProperty("title").GetString());
            Assert.Equal(HttpStatusCode.NotFound, (await store.GetAsync(uri)).StatusCode);

            // The same file name in an earlier day's folder is the one the insight points at.
            var earlier = newUri.Replace(new Uri(newUri).Segments[^2], "2020-01-01/");
            var name = new Uri(newUri).Segments.Last();
            // Writes a blob with the same name into the earlier folder directly through the Azure
            // SDK, using the emulator's development connection string.
            await new BlobContainerClient("UseDevelopmentStorage=true", "insight-images").UploadBlobAsync("2020-01-01/" + name, new BinaryData(bytes));
            // The context is resolved inside a scope, and this row change makes the program's
            // record point at the earlier blob instead of the one the update made.
            using (var scope = _factory.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<VALSANOContext>();
                (await context.VALSANOInsight.FindAsync(Guid.Parse(id))).FileUri = earlier;
                await context.SaveChangesAsync();
            }
            Assert.Equal(HttpStatusCode.OK, (await client.PostAsync($"api/VALSANOInsights/DeleteInsight?id={id}", null)).StatusCode);
            // The delete removed the blob named by the stored FileUri and left newUri in place, so
            // it goes by the saved URI rather than rebuilding a name.
            Assert.Equal(HttpStatusCode.NotFound, (await store.GetAsync(earlier)).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await store.GetAsync(newUri)).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/VALSANOInsights/GetInsight?id={id}")).StatusCode);
            // Once the insight is gone, a repeat delete is 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync($"api/VALSANOInsights/DeleteInsight?id={id}", null)).StatusCode);
        }

        [Fact]
        public async Task Insights_ListedByUserAndFeatured()
        {
            var portal = await _factory.ClientFor(ApiFactory.PortalEmail);
            var admin = await _factory.ClientFor(ApiFactory.AdminEmail);
            await Post(portal, "CreateNewInsight", "Portal featured", "x", featured: true);
            // Each account creates one insight, and only the portal account's is featured.
            await Post(admin, "CreateNewInsight", "Admin plain", "x");

            // GetInsightsByUser returns only the caller's insights, and GetFeaturedInsights only
            // featured ones, while GetAllInsights includes both.
            var mine = await Titles(portal, "GetInsightsByUser");
            Assert.Contains("Portal featured", mine);
            Assert.DoesNotContain("Admin plain", mine);
            var featured = await Titles(portal, "GetFeaturedInsights");
            Assert.Contains("Portal featured", featured);
            Assert.DoesNotContain("Admin plain", featured);
            Assert.Contains("Admin plain", await Titles(portal, "GetAllInsights"));
        }

        [Fact]
        public async Task InsightSearch_ReturnsOnlyMatches()
        {
            var client = await _factory.ClientFor(ApiFactory.PortalEmail);
            var tag = await ApiFactory.Json(await client.PostAsJsonAsync("api/Tag/CreateNewTag", new { tagType = 1, tagShortDesc = "Zinc" }));
            var tagId = tag.GetProperty("id").GetString();
            // The Tags form field links this insight to the Zinc tag; the Basalt insight has no
            // tag.
            await Post(client, "CreateNewInsight", "Quartz prices", "Quartz falls in spring", tagId: tagId);
            await Post(client, "CreateNewInsight", "Basalt prices", "Basalt rises in spring");

            // Exact array matches require that no other test's insight contains these words.
            // Matching is case-insensitive, and "quartz falls" must appear as a phrase in the
            // content.
            Assert.Equal(new[] { "Quartz prices" }, await Titles(client, $"SearchVALSANOInsightsByTags?tagId={tagId}"));
            Assert.Equal(new[] { "Quartz prices" }, await Titles(client, "SearchVALSANOInsightsByTagDesc?tagDesc=zinc"));
            Assert.Equal(new[] { "Basalt prices" }, await Titles(client, "SearchVALSANOInsightsByTitle?wordSearch=basalt"));
            Assert.Equal(new[] { "Quartz prices" }, await Titles(client, "SearchVALSANOInsightsByContent?wordSearch=quartz falls"));
            // Both the title and the content must match: "prices" fits both insights, but "basalt"
            // fits only one.
            var both = await client.PostAsJsonAsync("api/VALSANOInsights/SearchVALSANOInsightsByTitleContent", new { title = "prices", content = "basalt" });
            Assert.Equal(new[] { "Basalt prices" }, (await ApiFactory.Json(both)).EnumerateArray().Select(i => i.GetProperty("title").GetString()));

            // An empty GUID, an empty search word or a missing wordSearch parameter each make the
            // search route answer 400.
            foreach (var empty in new[] { $"SearchVALSANOInsightsByTags?tagId={Guid.Empty}", "SearchVALSANOInsightsByTagDesc?tagDesc=", "SearchVALSANOInsightsByTitle?wordSearch=", "SearchVALSANOInsightsByContent" })
            {
                Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("api/VALSANOInsights/" + empty)).StatusCode);
            }
        }

        private static MultipartFormDataContent Form(string title, string content, bool featured = false, string tagId = null, (string, string, byte[])? file = null)
        {
            // bool.ToString gives "True" or "False", which is what is sent for IsFeatured.
            var form = new MultipartFormDataContent { { new StringContent(title), "Title" }, { new StringContent(content), "Content" }, { new StringContent(featured.ToString()), "IsFeatured" } };
            if (tagId != null) form.Add(new StringContent(tagId), "Tags");
            // The positional pattern matches only when the nullable tuple has a value, and unpacks
            // it in the same step.
            if (file is var (name, type, bytes))
            {
                var part = new ByteArrayContent(bytes);
                part.Headers.ContentType = new(type);
                // The third argument sets the file name in Content-Disposition, the name the
                // program receives for the upload.
                form.Add(part, "File", name);
            }
            return form;
        }

        private static async Task<JsonElement> Post(HttpClient client, string route, string title, string content, bool featured = false, string tagId = null, (string, string, byte[])? file = null)
        {
            // Every insight create goes out as multipart form data, never JSON.
            return await ApiFactory.Json(await client.PostAsync("api/VALSANOInsights/" + route, Form(title, content, featured, tagId, file)));
        }

        private static async Task<string[]> Titles(HttpClient client, string route)
        {
            var list = await ApiFactory.Json(await client.GetAsync("api/VALSANOInsights/" + route));
            // Expects a plain JSON array of insights, not the paged shape the event lists use.
            return list.EnumerateArray().Select(i => i.GetProperty("title").GetString()).ToArray();
        }
    }
}
