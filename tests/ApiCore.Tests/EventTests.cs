/*
 * Drives the event endpoints over HTTP through the shared factory. It covers create, update, get
 * and delete with owner checks, paged and date-range lists, and registering and unregistering
 * users. Each test logs in as a seeded account and sends JSON bodies built by Event; List and
 * Titles reduce a paged reply to its item titles. The database is shared with the rest of the
 * collection, so each test uses titles and dates no other test creates, which keeps exact list
 * asserts stable.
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
    public class EventTests
    {
        /// <summary>
        /// Injected by xUnit from the "api" collection fixture, so it is the same instance every
        /// other collection class uses.
        /// </summary>
        private readonly ApiFactory _factory;

        public EventTests(ApiFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task Events_CreateUpdateGetDelete()
        {
            var client = await _factory.ClientFor(ApiFactory.AdminEmail);
            // The create reply carries the new event's numeric id, which the later calls put in
            // the query string.
            var id = (await ApiFactory.Json(await client.PostAsJsonAsync("api/Event/CreateNewEvent", Event("Harbour talk", "2030-02-01")))).GetProperty("id").GetInt32();
            // Updates go by POST with the id in the query; the reply is not checked, and the Get
            // below proves the change.
            await client.PostAsJsonAsync($"api/Event/UpdateEvent?id={id}", Event("Harbour talk 2030", "2030-02-01"));
            Assert.Equal("Harbour talk 2030", (await ApiFactory.Json(await client.GetAsync($"api/Event/Get?id={id}"))).GetProperty("title").GetString());

            var bulk = await ApiFactory.Json(await client.PostAsJsonAsync("api/Event/CreateBulkEvent", new[] { Event("Bulk one", "2030-03-01"), Event("Bulk two", "2030-03-02") }));
            // The bulk reply is an array with one entry per submitted event.
            Assert.Equal(2, bulk.GetArrayLength());

            var portal = await _factory.ClientFor(ApiFactory.PortalEmail);
            // The portal account did not create this event; its update reply is ignored, and the
            // title check below shows the update did not apply.
            await portal.PostAsJsonAsync($"api/Event/UpdateEvent?id={id}", Event("Changed by another", "2030-02-01"));
            // A delete by a non-owner replies with a body carrying code 7000 instead of removing
            // the event.
            Assert.Contains("code 7000", await (await portal.DeleteAsync($"api/Event/DeleteEvent?id={id}")).Content.ReadAsStringAsync());
            Assert.Equal("Harbour talk 2030", (await ApiFactory.Json(await client.GetAsync($"api/Event/Get?id={id}"))).GetProperty("title").GetString());

            Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"api/Event/DeleteEvent?id={id}")).StatusCode);
            // After a real delete, Get answers 404, while the repeat delete below answers with
            // code 1010 in its body.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/Event/Get?id={id}")).StatusCode);
            var again = await client.DeleteAsync($"api/Event/DeleteEvent?id={id}");
            Assert.Contains("code 1010", await again.Content.ReadAsStringAsync());
            // An id of 0 is rejected with 400 by both Get and DeleteEvent, before any lookup.
            Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("api/Event/Get?id=0")).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync("api/Event/DeleteEvent?id=0")).StatusCode);

            var anonymous = await _factory.CreateClient().PostAsJsonAsync("api/Event/CreateNewEvent", Event("x", "2030-01-01"));
            // Without a token the reply body is the JSON string "User not found", quotes included;
            // the status is not asserted.
            Assert.Equal("\"User not found\"", await anonymous.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task EventLists_PagedSearchedAndBetweenDates()
        {
            var client = await _factory.ClientFor(ApiFactory.AdminEmail);
            await client.PostAsJsonAsync("api/Event/CreateBulkEvent", new[] { Event("Lagoon fair", "2031-06-01"), Event("Lagoon gala", "2031-08-01"), Event("Delta fair", "2031-07-01") });

            // The search is case-insensitive, since "lagoon" matches "Lagoon". totalRecords counts
            // every match (2), not just the page, and page 2 of size 1 holds the second match,
            // "Lagoon gala".
            var found = await List(client, "GetAllEvents?Page=2&Limit=1&SearchKey=lagoon");
            Assert.Equal(2, found.GetProperty("totalRecords").GetInt32());
            Assert.Equal(new[] { "Lagoon gala" }, Titles(found));

            // The range runs from mid-May to mid-July, which takes in the June fair and the July
            // Delta fair and leaves out the August gala. Assert.Equal on arrays also checks that
            // they come in start-date order.
            var between = await List(client, "GetUpcomingEvents?Page=1&Limit=10&StartDate=2031-05-15&EndDate=2031-07-15");
            Assert.Equal(new[] { "Lagoon fair", "Delta fair" }, Titles(between));
        }

        [Fact]
        public async Task Registration_RegisterListUnregister()
        {
            var admin = await _factory.ClientFor(ApiFactory.AdminEmail);
            var portal = await _factory.ClientFor(ApiFactory.PortalEmail);
            var id = (await ApiFactory.Json(await admin.PostAsJsonAsync("api/Event/CreateNewEvent", Event("Reef meetup", "2032-01-01")))).GetProperty("id").GetInt32();

            // Status 1 marks a successful registration.
            Assert.Equal(1, (await ApiFactory.Json(await portal.PostAsync($"api/Event/RegisterEvent?eventId={id}", null))).GetProperty("status").GetInt32());
            Assert.Contains("Reef meetup", Titles(await List(portal, "GetMyEvents?Page=1&Limit=50")));
            // GetMyEvents lists only the caller's own registrations, so the admin, who has not
            // registered, does not see the event.
            Assert.DoesNotContain("Reef meetup", Titles(await List(admin, "GetMyEvents?Page=1&Limit=50")));

            // Unregistering is a GET; with no userId it acts on the caller.
            Assert.Equal(1, (await ApiFactory.Json(await portal.GetAsync($"api/Event/UnregisterEvent?eventId={id}"))).GetProperty("status").GetInt32());
            Assert.DoesNotContain("Reef meetup", Titles(await List(portal, "GetMyEvents?Page=1&Limit=50")));

            await admin.PostAsync($"api/Event/RegisterEvent?eventId={id}", null);
            // Registration/Get with no id returns the caller's own profile, whose id is the user
            // id the unregister route takes.
            var adminId = (await ApiFactory.Json(await admin.GetAsync("api/Registration/Get"))).GetProperty("id").GetString();
            // The portal account may not unregister someone else: it gets 403, and the admin's
            // registration is still listed afterwards.
            Assert.Equal(HttpStatusCode.Forbidden, (await portal.GetAsync($"api/Event/UnregisterEvent?eventId={id}&userId={adminId}")).StatusCode);
            Assert.Contains("Reef meetup", Titles(await List(admin, "GetMyEvents?Page=1&Limit=50")));

            await portal.PostAsync($"api/Event/RegisterEvent?eventId={id}", null);
            var portalId = (await ApiFactory.Json(await portal.GetAsync("api/Registration/Get"))).GetProperty("id").GetString();
            // The admin may unregister another user by passing their userId, and gets status 1.
            Assert.Equal(1, (await ApiFactory.Json(await admin.GetAsync($"api/Event/UnregisterEvent?eventId={id}&userId={portalId}"))).GetProperty("status").GetInt32());
            Assert.DoesNotContain("Reef meetup", Titles(await List(portal, "GetMyEvents?Page=1&Limit=50")));

            // Registering for an event id no test creates gives a status other than 1, not an HTTP
            // error.
            Assert.NotEqual(1, (await ApiFactory.Json(await portal.PostAsync("api/Event/RegisterEvent?eventId=987654", null))).GetProperty("status").GetInt32());
        }

        private static object Event(string title, string day)
        {
            // Start and end fall on the same day and are sent as local times with no offset.
            return new { title, description = "test", location = "Port", startDate = $"{day}T09:00:00", endDate = $"{day}T17:00:00" };
        }

        private static async Task<JsonElement> List(HttpClient client, string route)
        {
            return await ApiFactory.Json(await client.GetAsync("api/Event/" + route));
        }

        private static string[] Titles(JsonElement page)
        {
            // Expects the paged shape, with items under resultItems, each with a title.
            return page.GetProperty("resultItems").EnumerateArray().Select(e => e.GetProperty("title").GetString()).ToArray();
        }
    }
}
