/*
 * Maps one row of the AlkisData set that the geocoding service queries and returns. Its JSON keys
 * match NLPData's, so both serialize alike, and Id is the primary key through the Key attribute.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace GeocodingAPI.Models
{
    public class AlkisData
    {
        [Key]
        public int Id { get; set; }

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
        /// Hausnummer and Postleitzahl are non-nullable doubles here, unlike NLPData's, so every
        /// record carries a value that the queries compare against NLPData's nullable ones.
        /// </summary>
        [JsonPropertyName("hausnummer")]
        public double Hausnummer { get; set; }

        [JsonPropertyName("hausnummer_zusatz")]
        public string Hausnummer_zusatz { get; set; }

        [JsonPropertyName("postleitzahl")]
        public double Postleitzahl { get; set; }

        [JsonPropertyName("srsName")]
        public string SrsName { get; set; }
        
        /// <summary>
        /// Rechtswert and Hochwert are the point's coordinates in the system named by SrsName; the
        /// tolerance and radius filters compare them as plain numbers.
        /// </summary>
        [JsonPropertyName("rechtswert")]
        public double Rechtswert { get; set; }
        
        [JsonPropertyName("hochwert")]
        public double Hochwert { get; set; }
    }
}
