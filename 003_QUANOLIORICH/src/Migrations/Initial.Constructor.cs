/*
 * Gives the Entity Framework Core migration class Initial an explicit public parameterless
 * constructor with an empty body.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using QUANOLIO_RICH.Database;

#nullable disable

namespace QUANOLIO_RICH.Migrations
{
    public partial class Initial : Migration
    {
        /// <summary>
        /// Does no setup of its own; only the base Migration constructor runs, implicitly.
        /// </summary>
        public Initial()
        {
        }
    }
}
