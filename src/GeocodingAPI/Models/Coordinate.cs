/*
 * Holds one point as a spatial reference name plus nullable Rechtswert and Hochwert values, under
 * the same JSON keys as the other models.
 */
using System.Text.Json.Serialization;

namespace GeocodingAPI.Models
{
    public class Coordinate
    {
        [JsonPropertyName("srsName")]
        public string SrsName { get; set; }

        [JsonPropertyName("rechtswert")]
        public double? Rechtswert { get; set; }

        [JsonPropertyName("hochwert")]
        public double? Hochwert { get; set; }
    }
}
