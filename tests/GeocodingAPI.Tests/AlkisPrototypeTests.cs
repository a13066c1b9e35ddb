/*
 * Starts the built prototype as a separate dotnet process on a three-row ALKIS CSV written to a
 * fresh temporary folder, types one query on its standard input and compares what it printed. Each
 * case expects "Musterstadt Beispielstraße 3" first and then the answer to the typed query,
 * ignoring lines that begin with "---". Two numbers separated by a semicolon are answered with an
 * address, and a town, street and number are answered with coordinates.
 */
using System.Diagnostics;

namespace GeocodingAPI.Tests
{
    public class AlkisPrototypeTests
    {
        /// <summary>
        /// Fields are split by semicolons and the coordinates use a comma as decimal separator. In
        /// the third row Ortsteil is Allmendfeld and Gemeinde is Gernsheim, and the expected answer
        /// for its coordinates names Gernsheim.
        /// </summary>
        private const string Csv =
            "Land;Regierungsbezirk;Kreis;Gemeindeschluessel;Gemarkungsnummer;Gemarkung;Flur;Flurstueck;Lagebezeichnung;Postleitzahl;Gemeinde;Ortsteil;Strasse;Hausnummer;Hausnummernzusatz;Gebaeudefunktion;Objektart;Datum;SrsName;Rechtswert;Hochwert\n" +
            "Hessen;Darmstadt;Groß-Gerau;06433012;4711;Musterstadt;3;120;Beispielstraße 3;64579;Musterstadt;;Beispielstraße;3;;Wohnhaus;AX_Gebaeude;2024-01-15;ETRS89_UTM32;465508,623;5514086,394\n" +
            "Hessen;Darmstadt;Groß-Gerau;06433012;4711;Musterstadt;3;122;Beispielstraße 7;64579;Musterstadt;;Beispielstraße;7;;Wohnhaus;AX_Gebaeude;2024-01-15;ETRS89_UTM32;465545,204;5514098,730\n" +
            "Hessen;Darmstadt;Groß-Gerau;06433006;4702;Allmendfeld;1;45;Hahner Straße 26;64579;Gernsheim;Allmendfeld;Hahner Straße;26;;Wohnhaus;AX_Gebaeude;2024-01-15;ETRS89_UTM32;463921,480;5511432,905\n";

        /// <summary>
        /// Runs the built prototype four folders below the test's own ALKIS/ALKIS.csv and types one
        /// query. Its closing ReadKey throws on redirected input, so only the printed lines count.
        /// </summary>
        private static string[] Run(string query)
        {
            var root = Directory.CreateTempSubdirectory("alkis-prototype").FullName;
            Directory.CreateDirectory(Path.Combine(root, "ALKIS"));
            File.WriteAllText(Path.Combine(root, "ALKIS", "ALKIS.csv"), Csv);
            // The prototype's build folder is found by swapping tests/GeocodingAPI.Tests for
            // src/AlkisPrototype in the test's own output path, so both projects must build into
            // matching bin/configuration/framework folders.
            var program = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "GeocodingAPI.Tests"), Path.Combine("src", "AlkisPrototype")), "AlkisPrototype.dll");
            var start = new ProcessStartInfo("dotnet", new[] { program })
            {
                // CreateDirectory makes all four levels in one call and returns the deepest one.
                WorkingDirectory = Directory.CreateDirectory(Path.Combine(root, "a", "b", "c", "d")).FullName,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using var process = Process.Start(start);
            process.StandardInput.WriteLine(query);
            // Closing standard input ends the input after the single query line.
            process.StandardInput.Close();
            // Output is read to the end before WaitForExit, so the child cannot stall on a full
            // output pipe while the test waits for it to exit.
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            // TrimEntries strips the '\r' of Windows line ends and RemoveEmptyEntries drops blank
            // lines, so only printed text is compared.
            return output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        [Theory]
        [InlineData("463921,480;5511432,905", "Gernsheim Hahner Straße 26")]
        [InlineData("Musterstadt;Beispielstraße;7", "465545,204 5514098,730")]
        public void Prototype_PrintsTheCheckThenTheTypedQuery(string query, string expected)
        {
            var lines = Run(query);

            // Coordinates are expected as printed, with comma decimals and a space between them,
            // for example "465545,204 5514098,730".
            Assert.Equal(new[] { "Musterstadt Beispielstraße 3", expected }, lines.Where(l => !l.StartsWith("---")));
        }
    }
}
