/*
 * Contract the geocoding controller relies on: a data-loading step plus two lookups that return
 * lists, which the controller reports as not found when empty.
 */
using GeocodingAPI.Models;

namespace GeocodingAPI.Services{
    public interface IGeocodingService
    {
        void AllocateDatabase();
        List<Coordinate> Geocode(Address address);
        List<Address> ReverseGeocode(Coordinate coordinates);
    }
}
