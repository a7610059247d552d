using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace QUANOLIO_RICH.Migrations
{
    /// <inheritdoc />
    public partial class NewsKategorieIdParent : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable so existing rows stay valid and top-level categories can have no parent.
            migrationBuilder.AddColumn<int>(
                name: "IdParent",
                table: "NewsKategorie",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_NewsKategorie_IdParent",
                table: "NewsKategorie",
                column: "IdParent");

            // Self-reference: a category's parent is another row of the same NewsKategorie table.
            migrationBuilder.AddForeignKey(
                name: "FK_NewsKategorie_NewsKategorie_IdParent",
                table: "NewsKategorie",
                column: "IdParent",
                principalTable: "NewsKategorie",
                principalColumn: "Id");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverse order of Up: the foreign key goes before the index and the column it depends
            // on.
            migrationBuilder.DropForeignKey(
                name: "FK_NewsKategorie_NewsKategorie_IdParent",
                table: "NewsKategorie");

            migrationBuilder.DropIndex(
                name: "IX_NewsKategorie_IdParent",
                table: "NewsKategorie");

            migrationBuilder.DropColumn(
                name: "IdParent",
                table: "NewsKategorie");
        }
    }
}
