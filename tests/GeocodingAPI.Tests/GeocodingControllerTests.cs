/*
 * Calls the GeocodingController routes over HTTP through the shared ApiFixture and checks the
 * results against the fixture's CSV and database. All tests share one database and one CSV file,
 * so each test that reads data runs the import first through LoadAsync. Because a second import
 * adds nothing, the table stays at the five complete rows however often the tests load. The one
 * test that rewrites the file restores it and empties the table in a finally block.
 */
using System.Net;
using System.Net.Http.Json;
using GeocodingAPI.Models;
using Microsoft.EntityFrameworkCore;

namespace GeocodingAPI.Tests
{
    /// <summary>
    /// Tests in the "api" collection share the single ApiFixture instance, and xUnit runs them one
    /// after another.
    /// </summary>
    [Collection("api")]
    public class GeocodingControllerTests
    {
        private readonly ApiFixture _api;

        public GeocodingControllerTests(ApiFixture api)
        {
            _api = api;
        }

        private async Task LoadAsync()
        {
            var response = await _api.Client.GetAsync("/Geocoding/LoadDataToDatabase");
            response.EnsureSuccessStatusCode();
        }

        [Fact]
        public void Migrations_CreateTheTableAndItsCoordinateIndexes()
        {
            // Expects exactly these two migrations in this order, so adding a migration means
            // adding it here.
            Assert.Equal(new[] { "20240411174356_initDb", "20240426102828_addedCoordinatesIndexing" },
                _api.Query(db => db.Database.GetAppliedMigrations().ToArray()));
        }

        [Fact]
        public async Task LoadDataToDatabase_ImportsTheCompleteRows()
        {
            var response = await _api.Client.GetStringAsync("/Geocoding/LoadDataToDatabase");

            Assert.Equal("Data successfully loaded into the database", response);
            // The fixture's CSV has seven data rows. The row with an empty Gemeinde (house 9) and
            // the cut-off last row are not stored, which leaves 1, 3, 5, 7 and 12 in Id order; 5
            // has the suffix A but Hausnummer holds only the number.
            Assert.Equal(new[] { 1.0, 3, 5, 7, 12 },
                _api.Query(db => db.AlkisDatas.OrderBy(d => d.Id).Select(d => d.Hausnummer).ToArray()));
        }

        [Fact]
        public async Task LoadDataToDatabase_SecondLoadAddsNothing()
        {
            await LoadAsync();
            await LoadAsync();

            Assert.Equal(5, _api.Query(db => db.AlkisDatas.Count()));
        }

        [Fact]
        public async Task LoadDataToDatabase_StoresNoCoordinatesWithTheOtherDecimalSeparator()
        {
            // The path is relative to the working folder root/src/GeocodingAPI that the fixture
            // sets, and it reaches the CSV the importer reads.
            var file = "../../ALKIS/ALKIS.csv";
            var csv = File.ReadAllText(file);
            // Emptying the table first means the count afterwards shows only what the failing load
            // stored.
            _api.Query(db => db.AlkisDatas.ExecuteDelete());
            // Replacing every '.' turns 465508.623 into 465508,623. The load must then fail and
            // store no row at all.
            File.WriteAllText(file, csv.Replace('.', ','));
            try
            {
                var response = await _api.Client.GetAsync("/Geocoding/LoadDataToDatabase");

                Assert.False(response.IsSuccessStatusCode);
                Assert.Equal(0, _api.Query(db => db.AlkisDatas.Count()));
            }
            finally
            {
                // The finally block restores the file and empties the table even when an assertion
                // fails, so later tests load the original rows again.
                File.WriteAllText(file, csv);
                _api.Query(db => db.AlkisDatas.ExecuteDelete());
            }
        }

        [Fact]
        public async Task GetCoordinates_ReturnsTheHouse()
        {
            await LoadAsync();

            var result = await _api.Client.GetFromJsonAsync<List<Coordinate>>(
                "/Geocoding/GetCoordinates?Gemeinde=Musterstadt&Strassenname=Beispielstraße&Hausnummer=3");

            var coordinate = Assert.Single(result);
            Assert.Equal(("ETRS89_UTM32", 465508.623, 5514086.394), (coordinate.SrsName, coordinate.Rechtswert, coordinate.Hochwert));
        }

        [Fact]
        public async Task GetCoordinates_AnswersBadRequestOrNotFound()
        {
            await LoadAsync();

            var empty = await _api.Client.GetAsync("/Geocoding/GetCoordinates?Gemeinde=&Strassenname=Beispielstraße&Hausnummer=3");
            var unknown = await _api.Client.GetAsync("/Geocoding/GetCoordinates?Gemeinde=Musterstadt&Strassenname=Beispielstraße&Hausnummer=4");

            // An empty Gemeinde gives 400, while house 4, which is not in the data, gives 404.
            Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
        }

        [Fact]
        public async Task GetAddress_ReturnsTheHouseWithinOneUnit()
        {
            await LoadAsync();

            // The point is 0.877 east and 0.894 south of house 3 (465508.623, 5514086.394), so it
            // lies within one unit on each axis.
            var result = await _api.Client.GetFromJsonAsync<List<Address>>(
                "/Geocoding/GetAddress?SrsName=ETRS89_UTM32&Rechtswert=465509.5&Hochwert=5514085.5");

            var address = Assert.Single(result);
            Assert.Equal(("Musterstadt", "Beispielstraße", 3.0), (address.Gemeinde, address.Strassenname, address.Hausnummer));
        }

        [Fact]
        public async Task GetAddress_OutsideTheWindowIsNotFound()
        {
            await LoadAsync();

            // Rechtswert is 1.077 from house 3 while Hochwert matches it exactly, so one axis
            // beyond one unit is enough for 404.
            var response = await _api.Client.GetAsync("/Geocoding/GetAddress?SrsName=ETRS89_UTM32&Rechtswert=465509.7&Hochwert=5514086.394");

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }

        [Fact]
        public async Task Swagger_ListsTheRoutesInDevelopment()
        {
            var json = await _api.Client.GetStringAsync("/swagger/v1/swagger.json");

            // The quotes make each route match only as a whole JSON string.
            foreach (var route in new[] { "/Geocoding/LoadDataToDatabase", "/Geocoding/GetCoordinates", "/Geocoding/GetAddress", "/GeocodingWithNLP/GetDataWithNLP" })
                Assert.Contains($"\"{route}\"", json);
        }
    }
}
