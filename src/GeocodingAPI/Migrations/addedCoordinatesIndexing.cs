/*
 * Adds single-column indexes on the Hochwert and Rechtswert columns of AlkisDatas in Up and drops
 * them again in Down, leaving the table rows untouched either way.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace GeocodingAPI.Migrations
{
    /// <inheritdoc />
    public partial class addedCoordinatesIndexing : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateIndex(
                name: "IX_AlkisDatas_Hochwert",
                table: "AlkisDatas",
                column: "Hochwert");

            migrationBuilder.CreateIndex(
                name: "IX_AlkisDatas_Rechtswert",
                table: "AlkisDatas",
                column: "Rechtswert");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down must use the exact names created in Up; a mismatch would make DropIndex target
            // an index that does not exist.
            migrationBuilder.DropIndex(
                name: "IX_AlkisDatas_Hochwert",
                table: "AlkisDatas");

            migrationBuilder.DropIndex(
                name: "IX_AlkisDatas_Rechtswert",
                table: "AlkisDatas");
        }
    }
}
