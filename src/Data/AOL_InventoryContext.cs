/*
 * EF Core context for inventory usage records and item codes, mapping their timestamps to SQL
 * Server datetime columns with getdate() defaults. TotalCost is computed by the database and read
 * back rather than written, and a custom convention is added to the model's conventions.
 */
using BriviTro.Models.AOL_Inventory;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.Extensions.DependencyInjection;

namespace BriviTro.Data;

public class AOL_InventoryContext : DbContext
{
    public AOL_InventoryContext()
    {
    }

    /// <summary>
    /// Takes options supplied by the caller, such as a dependency injection container.
    /// </summary>
    public AOL_InventoryContext(DbContextOptions<AOL_InventoryContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);

        // When EF omits CreatedOn from an insert because it holds its CLR default, SQL Server
        // fills it with getdate().
        builder.Entity<InventoryUsage>().Property(p => p.CreatedOn).HasDefaultValueSql("(getdate())");

        builder.Entity<InventoryUsage>().Property(p => p.UpdatedOn).HasDefaultValueSql("(getdate())");

        builder.Entity<ItemCodeMaster>().Property(p => p.CreatedAt).HasDefaultValueSql("(getdate())");

        builder.Entity<ItemCodeMaster>().Property(p => p.UpdatedAt).HasDefaultValueSql("(getdate())");

        // EF never sends TotalCost on insert and reloads it after saves; for example, QuantityUsed
        // 3 and UnitCost 2.50 give 7.50.
        builder.Entity<InventoryUsage>().Property(p => p.TotalCost).HasComputedColumnSql("([QuantityUsed]*[UnitCost])").ValueGeneratedOnAddOrUpdate().Metadata.SetBeforeSaveBehavior(PropertySaveBehavior.Ignore);

        // Maps to datetime rather than datetime2, so stored values lose precision beyond
        // datetime's roughly 3 ms resolution.
        builder.Entity<InventoryUsage>().Property(p => p.UsageDate).HasColumnType("datetime");

        builder.Entity<InventoryUsage>().Property(p => p.CreatedOn).HasColumnType("datetime");

        builder.Entity<InventoryUsage>().Property(p => p.UpdatedOn).HasColumnType("datetime");

        builder.Entity<ItemCodeMaster>().Property(p => p.CreatedAt).HasColumnType("datetime");

        builder.Entity<ItemCodeMaster>().Property(p => p.UpdatedAt).HasColumnType("datetime");
    }

    public DbSet<InventoryUsage> InventoryUsages { get; set; }

    public DbSet<ItemCodeMaster> ItemCodeMasters { get; set; }

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // Adds this convention to every model this context builds.
        configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }
}
