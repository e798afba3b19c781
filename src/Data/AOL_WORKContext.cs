/*
 * Entity Framework context holding only work log rows, with no mapping beyond EF Core conventions;
 * its one addition is BlankTriggerAddingConvention, which declares a trigger on each mapped table.
 */
using BriviTro.Models.LANRAVEX_WORK;
using Microsoft.EntityFrameworkCore;

namespace BriviTro.Data;

public class AOL_WORKContext : DbContext
{
    public AOL_WORKContext()
    {
    }

    public AOL_WORKContext(DbContextOptions<AOL_WORKContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);
    }

    public DbSet<WorkLog> WorkLogs { get; set; }
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }
}
