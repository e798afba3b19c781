/*
 * Entity Framework context exposing PRPO tracking rows with no custom mapping; it registers
 * BlankTriggerAddingConvention so every mapped table is declared as having a trigger.
 */
using BriviTro.Models.LANRAVEX_PRPO;
using Microsoft.EntityFrameworkCore;

namespace BriviTro.Data;

public class AOL_PRPOContext : DbContext
{
    public AOL_PRPOContext()
    {
    }

    public AOL_PRPOContext(DbContextOptions<AOL_PRPOContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);
    }

    public DbSet<PrpoTracking> PrpoTrackings { get; set; }
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }
}
