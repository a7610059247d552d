// Stand-in for the older model (001 RichDbContextBase / RichDbContext, whose DAO use WPF types), so
// RichDbContextOld and the older migrations, linked as they are, can run here.
using Microsoft.EntityFrameworkCore;

namespace LibData.classes.zendeno;

public class RichDbContextBase : DbContext;

public class RichDbContext : RichDbContextBase;
