/*
 * Calls the language-based search route over HTTP. Each search runs the import first, then sends
 * its free text escaped into the query string and reads back whole AlkisData rows. The inputs are
 * "key=value" lists, and the expected rows follow from the fixture's CSV.
 */
using System.Net;
using System.Net.Http.Json;
using GeocodingAPI.Models;

namespace GeocodingAPI.Tests
{
    [Collection("api")]
    public class GeocodingWithNLPControllerTests
    {
        private readonly ApiFixture _api;

        public GeocodingWithNLPControllerTests(ApiFixture api)
        {
            _api = api;
        }

        private async Task<HttpResponseMessage> SearchAsync(string input)
        {
            (await _api.Client.GetAsync("/Geocoding/LoadDataToDatabase")).EnsureSuccessStatusCode();
            // EscapeDataString encodes the spaces, commas, '=' and 'ß', so the whole text arrives
            // as the single input parameter.
            return await _api.Client.GetAsync("/GeocodingWithNLP/GetDataWithNLP?input=" + Uri.EscapeDataString(input));
        }

        private async Task<double[]> HouseNumbersAsync(string input)
        {
            var response = await SearchAsync(input);
            response.EnsureSuccessStatusCode();
            var result = await response.Content.ReadFromJsonAsync<List<AlkisData>>();
            // The house numbers are sorted because the response order is not part of the check.
            return result.Select(d => d.Hausnummer).Order().ToArray();
        }

        [Fact]
        public async Task GetDataWithNLP_FindsTheAddress()
        {
            var response = await SearchAsync("gemeinde=Musterstadt, strassenname=Beispielstraße, hausnummer=3");

            var data = Assert.Single(await response.Content.ReadFromJsonAsync<List<AlkisData>>());
            Assert.Equal(("Beispielstraße", 3.0, 465508.623, 5514086.394), (data.Strassenname, data.Hausnummer, data.Rechtswert, data.Hochwert));
        }

        [Fact]
        public async Task GetDataWithNLP_RangeAndRadiusSelectTheirQueries()
        {
            // Range 1-5 gives 1, 3 and 5 because no 2 or 4 exists. Houses 1 and 5 lie about 18.5
            // east and 6.1 north of house 3, inside radius 20, while house 7 lies 36.6 east of it
            // and falls outside.
            Assert.Equal(new[] { 1.0, 3, 5 }, await HouseNumbersAsync("gemeinde=Musterstadt, strassenname=Beispielstraße, hausnummerRange=1-5"));
            Assert.Equal(new[] { 1.0, 3, 5 }, await HouseNumbersAsync("gemeinde=Musterstadt, strassenname=Beispielstraße, hausnummer=3, radius=20"));
        }

        [Fact]
        public async Task GetDataWithNLP_AnswersBadRequestOrNotFound()
        {
            // Empty input gives 400 without any import, while the unknown house 4 gives 404.
            var empty = await _api.Client.GetAsync("/GeocodingWithNLP/GetDataWithNLP?input=");
            var unknown = await SearchAsync("gemeinde=Musterstadt, strassenname=Beispielstraße, hausnummer=4");

            Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
        }
    }
}
