/*
 * Exposes HTTP GET endpoints that hand requests to an injected IGeocodingService: one triggers
 * data loading, one turns an address into coordinates, and one turns coordinates into addresses.
 * Both lookup actions bind their model from the query string, run Guard checks, and then call the
 * service. An empty result list becomes 404, and any exception, including one raised by a Guard
 * check, becomes 400 carrying the exception message.
 */
using GeocodingAPI.Services;
using GeocodingAPI.Models;
using Microsoft.AspNetCore.Mvc;
using Garmevo.Solmevo.Validation;

namespace GeocodingAPI.Controllers
{
    /// <summary>
    /// "[controller]" resolves to "Geocoding", so the actions sit at paths such as
    /// /Geocoding/GetCoordinates.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class GeocodingController : ControllerBase
    {
        private readonly IGeocodingService _geocodingService;

        public GeocodingController(IGeocodingService geocodingService)
        {
            _geocodingService = geocodingService;
        }

        [HttpGet("LoadDataToDatabase")]
        public IActionResult AllocateDatabase()
        {
            // No try/catch here, so a failure in the service call is not turned into a 400 the way
            // the lookup actions do it.
            _geocodingService.AllocateDatabase();
            return Ok("Data successfully loaded into the database");
        }

        [HttpGet("GetCoordinates")]
        public ActionResult<List<Coordinate>> Geocode([FromQuery] Address address)
        {
            try
            {
                // If any check throws, the catch below reports it as 400, so a missing street or
                // municipality never reaches the service.
                Guard.ArgumentNotNull(nameof(address), address);
                Guard.ArgumentNotEmpty(nameof(address.Gemeinde), address.Gemeinde);
                Guard.ArgumentNotEmpty(nameof(address.Strassenname), address.Strassenname);
                Guard.ArgumentNotNull(nameof(address.Hausnummer), address.Hausnummer);
                List<Coordinate> result = _geocodingService.Geocode(address);
                // The caller can tell an empty match from a bad request: an empty match gives 404,
                // while a bad request gives 400 from the catch.
                if (result.Count == 0) return NotFound("No coordinates were found");
                return result;
            }
            catch (Exception ex)
            {
                return BadRequest("An error occurred: " + ex.Message);
            }
        }

        [HttpGet("GetAddress")]
        public ActionResult<List<Address>> ReverseGeocode([FromQuery] Coordinate coordinates)
        {
            try
            {
                Guard.ArgumentNotNull(nameof(coordinates), coordinates);
                Guard.ArgumentNotEmpty(nameof(coordinates.SrsName), coordinates.SrsName);
                // The two coordinate parts are only checked for null, and SrsName must be
                // non-empty.
                Guard.ArgumentNotNull(nameof(coordinates.Rechtswert), coordinates.Rechtswert);
                Guard.ArgumentNotNull(nameof(coordinates.Hochwert), coordinates.Hochwert);
                List<Address> result = _geocodingService.ReverseGeocode(coordinates);
                if (result.Count == 0) return NotFound("No address was found");
                return result;
            }
            catch (Exception ex)
            {
                return BadRequest("An error occurred: " + ex.Message);
            }
        }
    }
}
