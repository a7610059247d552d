using LibData.classes.zendeno;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LibData.Migrations
{
    [DbContext(typeof(RichDbContext))]
    [Migration("20220929090718_Initial")]
    public partial class Initial : Migration
    {
        public Initial()
        {
            
        }
    }
}
