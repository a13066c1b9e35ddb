/*
 * Loads address records from a semicolon-separated ALKIS file into the database and answers
 * lookups in both directions against that table. AllocateDatabase seeds the table once by reading
 * the file, filtering rows through CheckRowCorrectness and bulk-inserting the parsed records.
 * Geocode matches municipality, street and house number exactly and returns the stored
 * coordinates, while ReverseGeocode returns addresses lying within a fixed tolerance of a point in
 * the same reference system.
 */
using System.Globalization;
using System.Linq.Expressions;
using GeocodingAPI.Database;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using System.Text.Json;
using Microsoft.SemanticKernel;
using Microsoft.SemanticKernel.Connectors.OpenAI;
using EFCore.BulkExtensions;
using GeocodingAPI.Models;
using Garmevo.Solmevo.Validation;
using Npgsql;

namespace GeocodingAPI.Services
{
    public class GeocodingService : IGeocodingService
    {
        private GeocodingDbContext _geocodingDbContext;

        public GeocodingService(GeocodingDbContext geocodingDbContext)
        {
            _geocodingDbContext = geocodingDbContext;
        }

        /// <summary>
        /// Allocating database with ALKIS data
        /// </summary>
        public void AllocateDatabase()
        {
            // Seeding happens only when the table has no rows at all, so repeated calls after an
            // import do nothing, and a table that already holds some rows is never completed from
            // the file.
            if(!_geocodingDbContext.AlkisDatas.Any())
            {
                var alkisDatas = GetAlkisDatasFromFile();
                _geocodingDbContext.BulkInsert(alkisDatas);
                _geocodingDbContext.BulkSaveChanges();
            }
        }

        /// <summary>
        /// Gets all ALKIS datas from .csv file
        /// </summary>
        /// <returns> List of AlkisData </returns>
        private List<AlkisData> GetAlkisDatasFromFile()
        {
            var filePath = GetAlkisFilePath();
            var alkisDatas = new List<AlkisData>();

            // Skip(1) drops the header line; ToList reads every remaining line into memory before
            // parsing starts.
            var fileLines = File.ReadLines(filePath).Skip(1).ToList();
            int id = 1;
            foreach (var line in fileLines)
            {
                // Splitting is on every ';' without quote handling, so a field containing a
                // semicolon shifts the later columns.
                var rowParts = line.Split(';');

                if (!CheckRowCorrectness(rowParts))
                    continue;

                // Double.Parse uses the current culture. A value such as "12a" throws and aborts
                // the entire import, and so does a coordinate written with the other decimal
                // separator, as group separators are not accepted.
                var alkisData = new AlkisData
                {
                    Id = id++,
                    Bundesland = rowParts[0],
                    Regierungsbezirk = rowParts[1],
                    Kreis = rowParts[2],
                    Gemeinde = rowParts[3],
                    Gemarkung = rowParts[4],
                    Strassenname = rowParts[5],
                    Hausnummer = Double.Parse(rowParts[6]),
                    Hausnummer_zusatz = rowParts[7],
                    Postleitzahl = Double.Parse(rowParts[8]),
                    SrsName = rowParts[9],
                    Rechtswert = Double.Parse(rowParts[10], NumberStyles.Float),
                    Hochwert = Double.Parse(rowParts[11], NumberStyles.Float)
                };

                alkisDatas.Add(alkisData);
            }

            return alkisDatas;
        }

        /// <summary>
        /// Checks if row is correct
        /// </summary>
        /// <returns> Boolean </returns>
        private bool CheckRowCorrectness(string[] rowParts)
        {
            // Fewer than 12 fields is rejected; any fields beyond the twelfth are accepted and
            // ignored.
            if (rowParts.Length < 12)
                return false;

            //Assuming that Hausnummer_zusatz is not needed
            if (rowParts[0].Equals("") || rowParts[1].Equals("") || rowParts[2].Equals("") || rowParts[3].Equals("") || rowParts[4].Equals("") || rowParts[5].Equals("") || rowParts[6].Equals("") || rowParts[8].Equals("") || rowParts[9].Equals("") || rowParts[10].Equals("") || rowParts[11].Equals(""))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets ALKIS .csv file path
        /// </summary>
        /// <returns> File path </returns>
        private string GetAlkisFilePath() => "../../ALKIS/ALKIS.csv";
        
        public List<Coordinate> Geocode(Address address)
        {
            Guard.ArgumentNotNull("address", address);
            Guard.ArgumentNotEmpty("Gemeinde", address.Gemeinde);
            Guard.ArgumentNotEmpty("Strassenname", address.Strassenname);
            Guard.ArgumentNotNull("Hausnummer", address.Hausnummer);

            var coordList = new List<Coordinate>();
            // All three conditions must match exactly; the house number suffix is not compared, so
            // every stored suffix of that number is returned, and no match gives an empty list.
            foreach (var data in _geocodingDbContext.AlkisDatas.Where(d => d.Gemeinde.Equals(address.Gemeinde) && d.Strassenname.Equals(address.Strassenname) && d.Hausnummer == address.Hausnummer))
            {
                coordList.Add(new Coordinate
                {
                    SrsName = data.SrsName,
                    Rechtswert = data.Rechtswert,
                    Hochwert = data.Hochwert
                });
            }

            return coordList;
        }
        
        /// <summary>
        /// Half-width of the search square in stored coordinate units: a point with Rechtswert
        /// 500000.5 matches stored values from 499999.5 to 500001.5 inclusive, and likewise for
        /// Hochwert.
        /// </summary>
        private double utmCoordinateDeviation = 1;
        public List<Address> ReverseGeocode(Coordinate coordinates)
        {
            Guard.ArgumentNotNull("coordinates", coordinates);
            Guard.ArgumentNotEmpty("SrsName", coordinates.SrsName);
            Guard.ArgumentNotNull("Hochwert", coordinates.Hochwert);
            Guard.ArgumentNotNull("Rechtswert", coordinates.Rechtswert);

            var addressList = new List<Address> ();
            // Both axes and the exact reference system name must match; records with another
            // SrsName are never returned even when their numbers lie in range.
            foreach (var data in _geocodingDbContext.AlkisDatas.Where(d =>  d.Rechtswert >= coordinates.Rechtswert - utmCoordinateDeviation &&
                                                                            d.Rechtswert <= coordinates.Rechtswert + utmCoordinateDeviation &&
                                                                            d.Hochwert >= coordinates.Hochwert - utmCoordinateDeviation &&
                                                                            d.Hochwert <= coordinates.Hochwert + utmCoordinateDeviation &&
                                                                            d.SrsName.Equals(coordinates.SrsName)))
            {
                // Results carry only municipality, street and house number, without the suffix, so
                // records such as 12a and 12b produce identical entries.
                addressList.Add(new Address
                {
                    Gemeinde = data.Gemeinde,
                    Strassenname = data.Strassenname,
                    Hausnummer = data.Hausnummer
                });
            }

            return addressList;
        }
    }
}
