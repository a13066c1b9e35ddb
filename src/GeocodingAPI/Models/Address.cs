/*
 * Holds a street address for JSON exchange: Gemeinde, Strassenname and a house number that may be
 * null.
 */
using System.Text.Json.Serialization;

namespace GeocodingAPI.Models
{
    public class Address
    {
        [JsonPropertyName("gemeinde")]
        public string Gemeinde { get; set; }

        [JsonPropertyName("strassenname")]
        public string Strassenname { get; set; }

        [JsonPropertyName("hausnummer")]
        public double? Hausnummer { get; set; }
    }
}
