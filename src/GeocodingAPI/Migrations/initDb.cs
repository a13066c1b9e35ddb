/*
 * Entity Framework Core migration that, when applied, creates the PostgreSQL table AlkisDatas and,
 * when rolled back, removes it again. Up and Down are exact inverses: Up builds the table with its
 * columns and primary key, and Down drops that same table.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GeocodingAPI.Migrations
{
    /// <inheritdoc />
    public partial class initDb : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is an identity column "by default", so PostgreSQL generates it when an insert
            // omits it but still accepts explicit values. Hausnummer_zusatz is the only nullable
            // column, and every numeric column uses double precision.
            migrationBuilder.CreateTable(
                name: "AlkisDatas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Bundesland = table.Column<string>(type: "text", nullable: false),
                    Regierungsbezirk = table.Column<string>(type: "text", nullable: false),
                    Kreis = table.Column<string>(type: "text", nullable: false),
                    Gemeinde = table.Column<string>(type: "text", nullable: false),
                    Gemarkung = table.Column<string>(type: "text", nullable: false),
                    Strassenname = table.Column<string>(type: "text", nullable: false),
                    Hausnummer = table.Column<double>(type: "double precision", nullable: false),
                    Hausnummer_zusatz = table.Column<string>(type: "text", nullable: true),
                    Postleitzahl = table.Column<double>(type: "double precision", nullable: false),
                    SrsName = table.Column<string>(type: "text", nullable: false),
                    Rechtswert = table.Column<double>(type: "double precision", nullable: false),
                    Hochwert = table.Column<double>(type: "double precision", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key constraint is named PK_AlkisDatas and covers only the
                    // generated Id.
                    table.PrimaryKey("PK_AlkisDatas", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table deletes all of its rows along with the schema, so a rollback
            // loses any stored data.
            migrationBuilder.DropTable(
                name: "AlkisDatas");
        }
    }
}
