/*
 * Turns a free-text request into a list of AlkisData rows. ProcessNaturalLanguage asks a chat
 * model, through a Semantic Kernel, to fill an NLPData object as JSON. It posts that object to a
 * local HTTP service, whose reply replaces it, and DetermineInputFormat then picks one of three
 * database queries: a house-number range, a square around an anchor record, or a plain field
 * match. In every query an empty string or a null number means the field was not given and its
 * filter is skipped, which is why the prompt asks the model for exactly those values. All queries
 * run on the injected GeocodingDbContext, and each returns new AlkisData copies of the rows it
 * finds.
 */
using GeocodingAPI.Database;
using GeocodingAPI.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.SemanticKernel;
using Garmevo.Solmevo.Validation;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

#pragma warning disable SKEXP0010

namespace GeocodingAPI.Services
{
    public class GeocodingWithNLPService : IGeocodingWithNLPService
    {
        /// <summary>
        /// Built once per service instance by the static CreateKernel when the field initializers
        /// run, before the constructor body; every prompt this instance sends goes through this
        /// kernel.
        /// </summary>
        Kernel kernel = CreateKernel();
        /// <summary>
        /// Both constants are handed to the chat connector in CreateKernel; being const, they can
        /// be read from that static method.
        /// </summary>
        private const string apiKey = "YOUR_OPENAI_API_KEY";
        private const string completionModel = "gpt-4-turbo";
        private GeocodingDbContext _geocodingDbContext;
        /// <summary>
        /// Tolerance added on each side of a requested Rechtswert or Hochwert in the default, range
        /// and anchor queries. For example, a requested Rechtswert of 465508.623 matches stored
        /// values from 465507.623 to 465509.623, in the same units as the stored coordinates.
        /// </summary>
        private double utmCoordinateDeviation = 1.0;
        
        /// <summary>
        /// The context is kept for this instance's lifetime and shared by all three query methods.
        /// </summary>
        public GeocodingWithNLPService(GeocodingDbContext geocodingDbContext)
        {
            _geocodingDbContext = geocodingDbContext;
        }
       
        /// <summary>
        /// Runs the whole pipeline for one request: model extraction, rewrite by the HTTP service,
        /// then one database query. An empty list comes back when nothing usable is extracted or no
        /// row matches.
        /// </summary>
        public async Task<List<AlkisData>> ProcessNaturalLanguage(string input)
        {
            Guard.ArgumentNotEmpty(nameof(input), input);

            // The system message fixes the JSON keys to the names in NLPData's JsonPropertyName
            // attributes, so the reply deserializes directly. The {{$input}} placeholder is filled
            // from the KernelArguments entry named input when the template is rendered.
            var prompt = @"
                <message role=""system"">Extract data from an input into a following format. 
                    If you won't be able to find any object, insert empty string for string or null for number. 
                    Don't make any assumptions, use only input informations.
            
                    FORMAT EXAMPLE:
                    {
                        ""bundesland"": ""Hessen"" or """",
                        ""regierungsbezirk"": ""Darmstadt"" or """",
                        ""kreis"": ""Groß-Gerau"" or """",
                        ""gemeinde"": ""Gernsheim"" or """",
                        ""gemarkung"": ""Allmendfeld"" or """",
                        ""strassenname"": ""Hahner Straße"" or """",
                        ""hausnummer"": 26 or null,
                        ""hausnummer_zusatz"": ""A"" or """",
                        ""postleitzahl"": 64579 or null,
                        ""srsName"": ""ETRS89_UTM32"" or """",
                        ""rechtswert"": 465508.623 or null,
                        ""hochwert"": 5514086.394 or null,
                        ""radius"": 100 or null,
                        ""hausnummerRange"": ""10-15"" or """"
                    }

                    Property ""radius"" is used if user wants to get locations or addresses from a specified radius, 
                    for example ""give me all houses in a radius 100m from coordinates 465508,623; 5514086,394"".

                    Property ""hausnummerRange""  is used when user wants to get more locations than just one, 
                    for example ""All houses with number 10-15 in town Berlin"".
                </message>
                <message role=""user"">{{$input}}</message>";

            // Renders the template into system and user chat messages and awaits the model's
            // completion.
            var promptResult = await kernel.InvokePromptAsync(prompt, new KernelArguments { ["input"] = input });

            // The reply text must be bare JSON in the requested shape; text that is not valid JSON
            // makes Deserialize throw a JsonException, and the request fails before any lookup.
            var nlpDataFromPrompt = JsonSerializer.Deserialize<NLPData>(promptResult.GetValue<string>());

            // From here on, only the HTTP service's answer drives the query; the model's own
            // values are not used again.
            var nlpDataFromVectorDb = await GetDataFromVectorDatabase(nlpDataFromPrompt);

            var alkisDatas = await DetermineInputFormat(nlpDataFromVectorDb);

            return alkisDatas;
        }

        /// <summary>
        /// The endpoint comes from the OPENAI_ENDPOINT environment variable when it is set, and
        /// otherwise falls back to the public OpenAI API address. The variable is read each time a
        /// kernel is built.
        /// </summary>
        private static Kernel CreateKernel()
        {
            var builder = Kernel.CreateBuilder()
              .AddOpenAIChatCompletion(
                  completionModel,
                  new Uri(Environment.GetEnvironmentVariable("OPENAI_ENDPOINT") ?? "https://api.openai.com/v1"),
                  apiKey);

            return builder.Build();
        }

        /// <summary>
        /// Posts the extracted fields as JSON, under the same keys the model produced, and returns
        /// the reply parsed as a new NLPData object.
        /// </summary>
        private async Task<NLPData> GetDataFromVectorDatabase(NLPData nlpData)
        {
            Guard.ArgumentNotNull(nameof(nlpData), nlpData);
            
            string url = "http://localhost:9000/getDataFromChromaDB";

            // A new HttpClient is created for each call and disposed when the block ends.
            using (var client = new HttpClient())
            {
                string json = JsonSerializer.Serialize(nlpData);

                var data = new StringContent(json, Encoding.UTF8, "application/json");

                var response = await client.PostAsync(url, data);
                // A non-success status throws HttpRequestException here, so no database query runs
                // for that request.
                response.EnsureSuccessStatusCode();

                string responseBody = await response.Content.ReadAsStringAsync();

                //Response will be the same object as it was just entered in path parameter, but metioned
                //params will be replaced with the specific parameters to be used in the search method
                var nlpDataFromDb = JsonSerializer.Deserialize<NLPData>(responseBody);

                return nlpDataFromDb;
            }
        }

        /// <summary>
        /// Chooses the query from Radius and HausnummerRange. A non-empty range without a radius
        /// uses the range query, and a radius with an empty range uses the square query. Every
        /// other mix, with both given or neither given, falls back to the plain field match, which
        /// ignores both values.
        /// </summary>
        private async Task<List<AlkisData>> DetermineInputFormat(NLPData nlpData)
        {
            Guard.ArgumentNotNull(nameof(nlpData), nlpData);

            var alkisDatas = new List<AlkisData>(); 
            // Example: range "10-15" with a null radius takes this branch; range "" with radius
            // 100 takes the next one; range "10-15" with radius 100 lands in the else branch.
            if (nlpData.HausnummerRange != "" && !nlpData.Radius.HasValue)
            {
                alkisDatas = GetObjectsFromDatabaseWithHouseRange(nlpData);
            }
            else if (nlpData.Radius.HasValue && nlpData.HausnummerRange == "")
            {
                alkisDatas = await GetObjectsFromDatabaseWithRadius(nlpData);
            }
            else
            {
                alkisDatas = GetObjectsFromDatabaseDefault(nlpData);
            }

            return alkisDatas;
        }

        //Version of getting data from db when user provided from one to all parameters requested, except range or radius 
        private List<AlkisData> GetObjectsFromDatabaseDefault(NLPData nlpData)
        {
            Guard.ArgumentNotNull(nameof(nlpData), nlpData);

            // If every search field were empty, all filters below would pass and the whole table
            // would be returned, so an all-empty request returns an empty list instead.
            if (CheckNlpDataEmptiness(nlpData)) return new List<AlkisData>();

            var alkisDatas = new List<AlkisData>(); //Will store retrieved objects from db to return
          
            // Each clause passes when its field was not given (an empty string or null) and
            // otherwise requires equality, except Rechtswert and Hochwert, which match within plus
            // or minus utmCoordinateDeviation. ToList runs the query at once.
            var datas = _geocodingDbContext.AlkisDatas.Where(d =>
                        (nlpData.Bundesland.Equals("") || nlpData.Bundesland.Equals(d.Bundesland)) &&
                        (nlpData.Regierungsbezirk.Equals("") || nlpData.Regierungsbezirk.Equals(d.Regierungsbezirk)) &&
                        (nlpData.Kreis.Equals("") || nlpData.Kreis.Equals(d.Kreis)) &&
                        (nlpData.Gemeinde.Equals("") || nlpData.Gemeinde.Equals(d.Gemeinde)) &&
                        (nlpData.Gemarkung.Equals("") || nlpData.Gemarkung.Equals(d.Gemarkung)) &&
                        (nlpData.Strassenname.Equals("") || nlpData.Strassenname.Equals(d.Strassenname)) &&
                        (nlpData.Hausnummer == null || nlpData.Hausnummer == d.Hausnummer) &&
                        (nlpData.Hausnummer_zusatz.Equals("") || nlpData.Hausnummer_zusatz.Equals(d.Hausnummer_zusatz)) &&
                        (nlpData.Postleitzahl == null || nlpData.Postleitzahl == d.Postleitzahl) &&
                        (nlpData.SrsName.Equals("") || nlpData.SrsName.Equals(d.SrsName)) &&
                        (nlpData.Rechtswert == null || (d.Rechtswert >= (nlpData.Rechtswert - utmCoordinateDeviation) && d.Rechtswert <= (nlpData.Rechtswert + utmCoordinateDeviation))) &&
                        (nlpData.Hochwert == null || (d.Hochwert >= (nlpData.Hochwert - utmCoordinateDeviation) && d.Hochwert <= (nlpData.Hochwert + utmCoordinateDeviation)))).ToList();

            // Copies each row into a new AlkisData with the same thirteen values, so callers get
            // objects distinct from the ones the context loaded.
            foreach (var d in datas)
            {
                alkisDatas.Add(new AlkisData
                {
                    Id = d.Id,
                    Bundesland = d.Bundesland,
                    Regierungsbezirk = d.Regierungsbezirk,
                    Kreis = d.Kreis,
                    Gemeinde = d.Gemeinde,
                    Gemarkung = d.Gemarkung,
                    Strassenname = d.Strassenname,
                    Hausnummer = d.Hausnummer,
                    Hausnummer_zusatz = d.Hausnummer_zusatz,
                    Postleitzahl = d.Postleitzahl,
                    SrsName = d.SrsName,
                    Rechtswert = d.Rechtswert,
                    Hochwert = d.Hochwert
                });
            }

            return alkisDatas;
        }

        //Version of getting data from db when user provided one serie of houses he is looking for
        private List<AlkisData> GetObjectsFromDatabaseWithHouseRange(NLPData nlpData)
        {
            Guard.ArgumentNotNull(nameof(nlpData), nlpData);

            // The emptiness check ignores HausnummerRange, so a range with no other field given
            // returns an empty list.
            if (CheckNlpDataEmptiness(nlpData)) return new List<AlkisData>();

            var alkisDatas = new List<AlkisData>(); //Will store retrieved objects from db to return
           
            // "10-15" splits into "10" and "15", which are parsed to 10 and 15. Text without a
            // hyphen leaves only one part, and then reading index 1 throws; a part that is not a
            // number makes double.Parse throw.
            var houseNumbers = nlpData.HausnummerRange.Split("-");
            double hausnummerFrom = double.Parse(houseNumbers[0]);
            double hausnummerTo = double.Parse(houseNumbers[1]);

            // Uses the same filters as the default query, except that the single house number is
            // replaced by the inclusive range. With 10 and 15, house numbers 10 through 15 match,
            // nlpData.Hausnummer is ignored, and a "from" value above the "to" value matches
            // nothing.
            var datas = _geocodingDbContext.AlkisDatas.Where(d =>
                        (nlpData.Bundesland.Equals("") || nlpData.Bundesland.Equals(d.Bundesland)) &&
                        (nlpData.Regierungsbezirk.Equals("") || nlpData.Regierungsbezirk.Equals(d.Regierungsbezirk)) &&
                        (nlpData.Kreis.Equals("") || nlpData.Kreis.Equals(d.Kreis)) &&
                        (nlpData.Gemeinde.Equals("") || nlpData.Gemeinde.Equals(d.Gemeinde)) &&
                        (nlpData.Gemarkung.Equals("") || nlpData.Gemarkung.Equals(d.Gemarkung)) &&
                        (nlpData.Strassenname.Equals("") || nlpData.Strassenname.Equals(d.Strassenname)) &&
                        (d.Hausnummer >= hausnummerFrom && d.Hausnummer <= hausnummerTo) &&
                        (nlpData.Hausnummer_zusatz.Equals("") || nlpData.Hausnummer_zusatz.Equals(d.Hausnummer_zusatz)) &&
                        (nlpData.Postleitzahl == null || nlpData.Postleitzahl == d.Postleitzahl) &&
                        (nlpData.SrsName.Equals("") || nlpData.SrsName.Equals(d.SrsName)) &&
                        (nlpData.Rechtswert == null || (d.Rechtswert >= (nlpData.Rechtswert - utmCoordinateDeviation) && d.Rechtswert <= (nlpData.Rechtswert + utmCoordinateDeviation))) &&
                        (nlpData.Hochwert == null || (d.Hochwert >= (nlpData.Hochwert - utmCoordinateDeviation) && d.Hochwert <= (nlpData.Hochwert + utmCoordinateDeviation)))).ToList();

            // Copies each row into a new object, as the default query does.
            foreach (var d in datas)
            {
                alkisDatas.Add(new AlkisData
                {
                    Id = d.Id,
                    Bundesland = d.Bundesland,
                    Regierungsbezirk = d.Regierungsbezirk,
                    Kreis = d.Kreis,
                    Gemeinde = d.Gemeinde,
                    Gemarkung = d.Gemarkung,
                    Strassenname = d.Strassenname,
                    Hausnummer = d.Hausnummer,
                    Hausnummer_zusatz = d.Hausnummer_zusatz,
                    Postleitzahl = d.Postleitzahl,
                    SrsName = d.SrsName,
                    Rechtswert = d.Rechtswert,
                    Hochwert = d.Hochwert
                });
            }

            return alkisDatas;
        }

        //Version of getting data from db when user wants the area within the given radius
        private async Task<List<AlkisData>> GetObjectsFromDatabaseWithRadius(NLPData nlpData)
        {
            Guard.ArgumentNotNull(nameof(nlpData), nlpData);

            // The emptiness check ignores Radius, so at least one address or coordinate field is
            // needed to find the anchor record.
            if (CheckNlpDataEmptiness(nlpData)) return new List<AlkisData>();

            var alkisDatas = new List<AlkisData>();

            //Get the object for which the address was entered
            var alkisData = _geocodingDbContext.AlkisDatas.Where(d =>
                        (nlpData.Bundesland.Equals("") || nlpData.Bundesland.Equals(d.Bundesland)) &&
                        (nlpData.Regierungsbezirk.Equals("") || nlpData.Regierungsbezirk.Equals(d.Regierungsbezirk)) &&
                        (nlpData.Kreis.Equals("") || nlpData.Kreis.Equals(d.Kreis)) &&
                        (nlpData.Gemeinde.Equals("") || nlpData.Gemeinde.Equals(d.Gemeinde)) &&
                        (nlpData.Gemarkung.Equals("") || nlpData.Gemarkung.Equals(d.Gemarkung)) &&
                        (nlpData.Strassenname.Equals("") || nlpData.Strassenname.Equals(d.Strassenname)) &&
                        (nlpData.Hausnummer == null || nlpData.Hausnummer == d.Hausnummer) &&
                        (nlpData.Hausnummer_zusatz.Equals("") || nlpData.Hausnummer_zusatz.Equals(d.Hausnummer_zusatz)) &&
                        (nlpData.Postleitzahl == null || nlpData.Postleitzahl == d.Postleitzahl) &&
                        (nlpData.SrsName.Equals("") || nlpData.SrsName.Equals(d.SrsName)) &&
                        (nlpData.Rechtswert == null || (d.Rechtswert >= (nlpData.Rechtswert - utmCoordinateDeviation) && d.Rechtswert <= (nlpData.Rechtswert + utmCoordinateDeviation))) &&
                        (nlpData.Hochwert == null || (d.Hochwert >= (nlpData.Hochwert - utmCoordinateDeviation) && d.Hochwert <= (nlpData.Hochwert + utmCoordinateDeviation))))
                                                                    .FirstOrDefault();
            // Without an anchor there is no centre for the search, so an empty list is returned.
            if (alkisData == null) return alkisDatas;

            // Selects every row whose Rechtswert and Hochwert both lie within Radius of the
            // anchor, which is a square of side two times Radius rather than a circle. With an
            // anchor at 465508.623/5514086.394 and a radius of 100, it covers Rechtswert
            // 465408.623 to 465608.623 and Hochwert 5513986.394 to 5514186.394. The anchor itself
            // is included, and no other field is filtered.
            var datas = await _geocodingDbContext.AlkisDatas.Where(d => 
                                                                    d.Rechtswert >= (alkisData.Rechtswert - nlpData.Radius) &&
                                                                    d.Rechtswert <= (alkisData.Rechtswert + nlpData.Radius) &&
                                                                    (d.Hochwert >= (alkisData.Hochwert - nlpData.Radius) && d.Hochwert <= (alkisData.Hochwert + nlpData.Radius)))
                                                                    .ToListAsync();

            // Copies each row into a new object, as the other queries do.
            foreach (var data in datas)
            {
                alkisDatas.Add(new AlkisData
                {
                    Id = data.Id,
                    Bundesland = data.Bundesland,
                    Regierungsbezirk = data.Regierungsbezirk,
                    Kreis = data.Kreis,
                    Gemeinde = data.Gemeinde,
                    Gemarkung = data.Gemarkung,
                    Strassenname = data.Strassenname,
                    Hausnummer = data.Hausnummer,
                    Hausnummer_zusatz = data.Hausnummer_zusatz,
                    Postleitzahl = data.Postleitzahl,
                    SrsName = data.SrsName,
                    Rechtswert = data.Rechtswert,
                    Hochwert = data.Hochwert
                });
            }

            return alkisDatas;
        }

        /// <summary>
        /// Returns true only when all twelve search fields are empty strings or null; Radius and
        /// HausnummerRange are not checked. Every query method calls this first, so a request that
        /// names only a radius or a range yields an empty list.
        /// </summary>
        private bool CheckNlpDataEmptiness(NLPData nlpData)
        {
            Guard.ArgumentNotNull(nameof(nlpData), nlpData);
            if ((nlpData.Bundesland.Equals("") && nlpData.Regierungsbezirk.Equals("") && 
               nlpData.Kreis.Equals("") && nlpData.Gemeinde.Equals("") && nlpData.Gemarkung.Equals("") && 
               nlpData.Strassenname.Equals("") && !nlpData.Hausnummer.HasValue && nlpData.Hausnummer_zusatz.Equals("") &&
               !nlpData.Postleitzahl.HasValue && nlpData.SrsName.Equals("") && !nlpData.Rechtswert.HasValue && !nlpData.Hochwert.HasValue))
            {
                return true;
            }

            return false;
        }
    }
}
