using GeocodingAPI.Database;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace GeocodingAPI.Tests
{
    /// <summary>
    /// Starts the program in Development on a database of its own, recreated with the program's
    /// migrations, and works in a folder two levels below the tests' own ALKIS/ALKIS.csv, where the
    /// importer looks for it. The language search goes to the stand-ins that start-services.sh starts.
    /// </summary>
    public class ApiFixture : IDisposable
    {
        private const string Csv =
            "Bundesland;Regierungsbezirk;Kreis;Gemeinde;Gemarkung;Strassenname;Hausnummer;Hausnummer_zusatz;Postleitzahl;SrsName;Rechtswert;Hochwert\n" +
            "Hessen;Darmstadt;Groß-Gerau;Musterstadt;Musterstadt;Beispielstraße;1;;64579;ETRS89_UTM32;465490.112;5514080.251\n" +
            "Hessen;Darmstadt;Groß-Gerau;Musterstadt;Musterstadt;Beispielstraße;3;;64579;ETRS89_UTM32;465508.623;5514086.394\n" +
            "Hessen;Darmstadt;Groß-Gerau;Musterstadt;Musterstadt;Beispielstraße;5;A;64579;ETRS89_UTM32;465526.870;5514092.518\n" +
            "Hessen;Darmstadt;Groß-Gerau;Musterstadt;Musterstadt;Beispielstraße;7;;64579;ETRS89_UTM32;465545.204;5514098.730\n" +
            "Hessen;Darmstadt;Groß-Gerau;Musterstadt;Musterstadt;Hauptstraße;12;;64579;ETRS89_UTM32;465702.950;5514290.160\n" +
            "Hessen;Darmstadt;Groß-Gerau;;Musterstadt;Beispielstraße;9;;64579;ETRS89_UTM32;465563.480;5514104.950\n" +
            "Hessen;Darmstadt;Groß-Gerau;Musterstadt\n";

        private readonly WebApplicationFactory<Program> _factory;

        public ApiFixture()
        {
            var root = Directory.CreateTempSubdirectory("geocoding-tests").FullName;
            Directory.CreateDirectory(Path.Combine(root, "ALKIS"));
            File.WriteAllText(Path.Combine(root, "ALKIS", "ALKIS.csv"), Csv);

            Environment.SetEnvironmentVariable("ConnectionStrings__GeocodingDb",
                "Host=127.0.0.1;Port=5432;Database=geocoding_tests;Username=postgres;Password=postgres");
            Environment.SetEnvironmentVariable("OPENAI_ENDPOINT", "http://127.0.0.1:9100/v1");
            _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseEnvironment("Development"));
            Client = _factory.CreateClient();
            // Only after the start, as the factory finds the program's content root from the working folder.
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(root, "src", "GeocodingAPI")).FullName);

            using var scope = _factory.Services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<GeocodingDbContext>();
            db.Database.EnsureDeleted();
            db.Database.Migrate();
        }

        public HttpClient Client { get; }

        public T Query<T>(Func<GeocodingDbContext, T> query)
        {
            using var scope = _factory.Services.CreateScope();
            return query(scope.ServiceProvider.GetRequiredService<GeocodingDbContext>());
        }

        public void Dispose() => _factory.Dispose();
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture> { }
}
