/*
 * Holds EF Core's current model of AlkisData for the Npgsql PostgreSQL provider, which the
 * migrations tooling compares with the live model to work out the next migration. AlkisData maps
 * to the AlkisDatas table with an identity key, and the administrative names are text columns.
 * House number, postal code and both coordinates are double precision columns, with separate
 * indexes on Hochwert and Rechtswert. It has to match the model as it stands after the latest
 * applied migration.
 */
using GeocodingAPI.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace GeocodingAPI.Migrations
{
    [DbContext(typeof(GeocodingDbContext))]
    partial class GeocodingDbContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // 63 is PostgreSQL's identifier length limit, so generated names longer than that are
            // truncated.
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.4")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            modelBuilder.Entity("GeocodingAPI.Models.AlkisData", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                       .HasColumnType("integer");

                    // Identity by default lets the database generate Id on insert while still
                    // accepting an explicitly supplied value.
                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Bundesland")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("Gemarkung")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("Gemeinde")
                        .IsRequired()
                        .HasColumnType("text");

                    // As non-nullable doubles, Hausnummer and Postleitzahl always hold a value,
                    // with 0 as the default when unset.
                    b.Property<double>("Hausnummer")
                        .HasColumnType("double precision");

                    // Hausnummer_zusatz is the only string column without IsRequired, so it alone
                    // may be null.
                    b.Property<string>("Hausnummer_zusatz")
                        .HasColumnType("text");

                    b.Property<double>("Hochwert")
                        .HasColumnType("double precision");

                    b.Property<string>("Kreis")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<double>("Postleitzahl")
                        .HasColumnType("double precision");

                    b.Property<double>("Rechtswert")
                        .HasColumnType("double precision");

                    b.Property<string>("Regierungsbezirk")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("SrsName")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("Strassenname")
                        .IsRequired()
                        .HasColumnType("text");

                    b.HasKey("Id");

                    // The two indexes are separate single-column indexes, not one composite index,
                    // so a query can filter on either coordinate through its own index.
                    b.HasIndex("Hochwert");

                    b.HasIndex("Rechtswert");

                    b.ToTable("AlkisDatas");
                });
#pragma warning restore 612, 618
        }
    }
}
