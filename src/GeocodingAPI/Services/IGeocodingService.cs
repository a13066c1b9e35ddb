using GeocodingAPI.Models;

namespace GeocodingAPI.Services{
    public interface IGeocodingService
    {
        void AllocateDatabase();
        List<Coordinate> Geocode(Address inputJson);
        List<Address> ReverseGeocode(Coordinate inputJson);
    }
}
