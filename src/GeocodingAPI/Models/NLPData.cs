/*
 * Holds one search request. The chat model fills it from the prompt reply, the local HTTP service
 * returns a rewritten copy, and the service's database queries read that copy. String fields use
 * an empty string and numeric fields use null for values not given, which matches what the prompt
 * asks the model to produce.
 */
using System.Text.Json.Serialization;

namespace GeocodingAPI.Models
{
    //Model that used to save data retreived from prompt
    public class NLPData
    {
        [JsonPropertyName("bundesland")]
        public string Bundesland { get; set; }

        [JsonPropertyName("regierungsbezirk")]
        public string Regierungsbezirk { get; set; }

        [JsonPropertyName("kreis")]
        public string Kreis { get; set; }

        [JsonPropertyName("gemeinde")]
        public string Gemeinde { get; set; }

        [JsonPropertyName("gemarkung")]
        public string Gemarkung { get; set; }

        [JsonPropertyName("strassenname")]
        public string Strassenname { get; set; }

        /// <summary>
        /// Nullable so that a house number the input did not mention is null, and the queries then
        /// skip that filter.
        /// </summary>
        [JsonPropertyName("hausnummer")]
        public double? Hausnummer { get; set; }

        [JsonPropertyName("hausnummer_zusatz")]
        public string Hausnummer_zusatz { get; set; }

        [JsonPropertyName("postleitzahl")]
        public double? Postleitzahl { get; set; }

        [JsonPropertyName("srsName")]
        public string SrsName { get; set; }

        [JsonPropertyName("rechtswert")]
        public double? Rechtswert { get; set; }

        [JsonPropertyName("hochwert")]
        public double? Hochwert { get; set; }

        /// <summary>
        /// Radius and HausnummerRange only decide which query runs; neither counts in the emptiness
        /// check.
        /// </summary>
        [JsonPropertyName("radius")]
        public double? Radius { get; set; }

        /// <summary>
        /// Expected in the form "from-to", such as "10-15", which the range query splits at the
        /// hyphen.
        /// </summary>
        [JsonPropertyName("hausnummerRange")]
        public string HausnummerRange { get; set; }
    }
}
