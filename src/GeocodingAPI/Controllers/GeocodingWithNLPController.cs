/*
 * Exposes one GET endpoint that passes free-text input to an injected IGeocodingWithNLPService and
 * returns the matching AlkisData records. An empty list is mapped to 404 and any exception to 400,
 * the same as in the plain geocoding controller.
 */
using GeocodingAPI.Services;
using Microsoft.AspNetCore.Mvc;
using GeocodingAPI.Models;
using Garmevo.Solmevo.Validation;

namespace GeocodingAPI.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class GeocodingWithNLPController : Controller
    {
        private readonly IGeocodingWithNLPService _geocodingWithNLPService;

        public GeocodingWithNLPController(IGeocodingWithNLPService geocodingWithNLPService)
        {
            _geocodingWithNLPService=geocodingWithNLPService;
        }

        /// <summary>
        /// Under [ApiController], the simple string parameter binds from the query, as in
        /// ?input=...; awaiting inside the try lets faults from the asynchronous service reach the
        /// catch.
        /// </summary>
        [HttpGet("GetDataWithNLP")]
        public async Task<ActionResult<List<AlkisData>>> ProcessNaturalLanguage(string input)
        {
            try
            {
                Guard.ArgumentNotEmpty(nameof(input), input);
                List<AlkisData> result = await _geocodingWithNLPService.ProcessNaturalLanguage(input);
                if (result.Count == 0) return this.NotFound("No data were found");
                return result;
            }
            catch (Exception ex)
            {
                return this.BadRequest("An error occurred: " + ex.Message);
            }
        }
    }
}
