/*
 * Maps AlkisData for Entity Framework Core with Id as primary key and separate indexes on
 * Rechtswert and Hochwert, the columns ReverseGeocode filters by range.
 */
using GeocodingAPI.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace GeocodingAPI
{
    public class AlkisDataConfiguration : IEntityTypeConfiguration<AlkisData>
    {
        public void Configure(EntityTypeBuilder<AlkisData> builder)
        {
            builder.HasKey(ad => ad.Id);
            builder.HasIndex(ad => ad.Rechtswert);
            builder.HasIndex(ad => ad.Hochwert);
        }
    }
}
