using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LibData.Migrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder) { }
    }
}
