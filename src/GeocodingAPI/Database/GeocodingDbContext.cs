/*
 * EF Core context exposing the AlkisDatas set, with its entity mapping supplied by
 * AlkisDataConfiguration after the base model setup has run.
 */
using GeocodingAPI.Models;
using Microsoft.EntityFrameworkCore;

namespace GeocodingAPI.Database
{
    public class GeocodingDbContext : DbContext
    {
        public DbSet<AlkisData> AlkisDatas { get; set; }

        public GeocodingDbContext(DbContextOptions options) : base(options)
        {

        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.ApplyConfiguration(new AlkisDataConfiguration());
        }
    }
}
