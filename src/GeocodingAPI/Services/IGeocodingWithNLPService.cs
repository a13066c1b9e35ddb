/*
 * Asynchronous contract that turns free-text input into matching AlkisData records.
 */
using GeocodingAPI.Models;

namespace GeocodingAPI.Services
{
    public interface IGeocodingWithNLPService
    {
        Task<List<AlkisData>> ProcessNaturalLanguage(string input);
    }
}
