/*
 * Maps five checklist entities onto database tables for Entity Framework Core, wiring how they
 * reference each other by key columns and fixing default values and store types. ChecklistMaster
 * sits at the root: its items and equipment rows point to it by ChecklistId, an execution points
 * to both a master and an equipment row, and execution details point to an execution and an item.
 * EF Core runs ConfigureConventions and then OnModelCreating when it first builds the model,
 * before any query or save through the DbSet properties.
 */
using Microsoft.EntityFrameworkCore;
using BriviTro.Models.AOL_MASTER_CHECKLIST;

namespace BriviTro.Data;

public class AOL_MASTER_CHECKLISTContext : DbContext
{
    /// <summary>
    /// Passes no options to the base, so the provider and connection have to come from another
    /// configuration path before this instance can reach a database.
    /// </summary>
    public AOL_MASTER_CHECKLISTContext()
    {
    }

    /// <summary>
    /// Used when options are supplied from outside, for example through dependency injection; those
    /// options decide which provider the later IsNpgsql check sees.
    /// </summary>
    public AOL_MASTER_CHECKLISTContext(DbContextOptions<AOL_MASTER_CHECKLISTContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // The base configuration runs first, and everything below is layered on top of it. Each
        // relationship names its key column with HasPrincipalKey. Where that column is not the
        // principal's primary key, EF Core treats it as an alternate key, so its values must be
        // unique; for example, two masters sharing one ChecklistId would break that rule.
        base.OnModelCreating(builder);

        // Relationships

        builder.Entity<ChecklistExecution>()
        .HasOne(i => i.ChecklistMasterEquipment)
        .WithMany(i => i.ChecklistExecutions)
        .HasForeignKey(i => i.ChecklistEquipmentId)
        .HasPrincipalKey(i => i.ChecklistEquipmentId);

        // An execution links to its master by ChecklistId as well as through its equipment row,
        // and these are two separate relationships, so nothing here requires them to name the same
        // master.
        builder.Entity<ChecklistExecution>()
        .HasOne(i => i.ChecklistMaster)
        .WithMany(i => i.ChecklistExecutions)
        .HasForeignKey(i => i.ChecklistId)
        .HasPrincipalKey(i => i.ChecklistId);

        // Details hang off an execution by ExecutionId and off an item by ItemId. Delete behaviour
        // follows the EF Core defaults, which depend on whether each foreign key property is
        // nullable in the entity.
        builder.Entity<ChecklistExecutionDetail>()
        .HasOne(i => i.ChecklistExecution)
        .WithMany(i => i.ChecklistExecutionDetails)
        .HasForeignKey(i => i.ExecutionId)
        .HasPrincipalKey(i => i.ExecutionId);

        builder.Entity<ChecklistExecutionDetail>()
        .HasOne(i => i.ChecklistItemMaster)
        .WithMany(i => i.ChecklistExecutionDetails)
        .HasForeignKey(i => i.ItemId)
        .HasPrincipalKey(i => i.ItemId);

        builder.Entity<ChecklistItemMaster>()
        .HasOne(i => i.ChecklistMaster)
        .WithMany(i => i.ChecklistItemMasters)
        .HasForeignKey(i => i.ChecklistId)
        .HasPrincipalKey(i => i.ChecklistId);

        builder.Entity<ChecklistMasterEquipment>()
        .HasOne(i => i.ChecklistMaster)
        .WithMany(i => i.ChecklistMasterEquipments)
        .HasForeignKey(i => i.ChecklistId)
        .HasPrincipalKey(i => i.ChecklistId);

        // Default values

        builder.Entity<ChecklistExecution>()
        .Property(p => p.CreatedDate)
        .HasDefaultValueSql("(getdate())");

        // A getdate() default only takes effect when a row is inserted without a CreatedDate. EF
        // Core leaves the column out of the insert while the property still holds its CLR default,
        // so an unset DateTime lets the database fill it in.
        builder.Entity<ChecklistExecutionDetail>()
        .Property(p => p.CreatedDate)
        .HasDefaultValueSql("(getdate())");

        // The provider check has to come after the first HasDefaultValueSql, because the later
        // call replaces the earlier SQL for the same property. The check runs once, when the model
        // is built, and EF Core caches that model per context type.
        builder.Entity<ChecklistItemMaster>()
        .Property(p => p.IsMandatory)
        .HasDefaultValueSql("((1))");
        // PostgreSQL (the stand-in for SQL Server) takes no integer default on a boolean column
        if (Database.IsNpgsql()) builder.Entity<ChecklistItemMaster>().Property(p => p.IsMandatory).HasDefaultValueSql("true");

        builder.Entity<ChecklistItemMaster>()
        .Property(p => p.CreatedDate)
        .HasDefaultValueSql("(getdate())");

        builder.Entity<ChecklistMaster>()
        .Property(p => p.CreatedDate)
        .HasDefaultValueSql("(getdate())");

        builder.Entity<ChecklistMasterEquipment>()
        .Property(p => p.CreatedDate)
        .HasDefaultValueSql("(getdate())");

        // Column types

        builder.Entity<ChecklistExecution>()
        .Property(p => p.PerformedDate)
        .HasColumnType("datetime");

        // Pins each date column to the datetime store type instead of the provider's default
        // mapping for DateTime.
        builder.Entity<ChecklistExecution>()
        .Property(p => p.ApprovedDate)
        .HasColumnType("datetime");

        builder.Entity<ChecklistExecution>()
        .Property(p => p.CreatedDate)
        .HasColumnType("datetime");

        builder.Entity<ChecklistExecution>()
        .Property(p => p.ExtraDate1)
        .HasColumnType("datetime");

        builder.Entity<ChecklistExecution>()
        .Property(p => p.ExtraDate2)
        .HasColumnType("datetime");

        builder.Entity<ChecklistExecution>()
        .Property(p => p.ExtraDate3)
        .HasColumnType("datetime");

        builder.Entity<ChecklistExecution>()
        .Property(p => p.ExtraDate4)
        .HasColumnType("datetime");

        // The same pinning continues for details, items, masters and equipment rows, covering
        // CreatedDate, ModifiedDate where present, and ExtraDate1 to ExtraDate4.
        builder.Entity<ChecklistExecutionDetail>()
        .Property(p => p.CreatedDate)
        .HasColumnType("datetime");

        builder.Entity<ChecklistExecutionDetail>()
        .Property(p => p.ExtraDate1)
        .HasColumnType("datetime");

        builder.Entity<ChecklistExecutionDetail>()
        .Property(p => p.ExtraDate2)
        .HasColumnType("datetime");

        builder.Entity<ChecklistExecutionDetail>()
        .Property(p => p.ExtraDate3)
        .HasColumnType("datetime");

        builder.Entity<ChecklistExecutionDetail>()
        .Property(p => p.ExtraDate4)
        .HasColumnType("datetime");

        builder.Entity<ChecklistItemMaster>()
        .Property(p => p.CreatedDate)
        .HasColumnType("datetime");

        builder.Entity<ChecklistItemMaster>()
        .Property(p => p.ExtraDate1)
        .HasColumnType("datetime");

        builder.Entity<ChecklistItemMaster>()
        .Property(p => p.ExtraDate2)
        .HasColumnType("datetime");

        builder.Entity<ChecklistItemMaster>()
        .Property(p => p.ExtraDate3)
        .HasColumnType("datetime");

        builder.Entity<ChecklistItemMaster>()
        .Property(p => p.ExtraDate4)
        .HasColumnType("datetime");

        builder.Entity<ChecklistMaster>()
        .Property(p => p.CreatedDate)
        .HasColumnType("datetime");

        builder.Entity<ChecklistMaster>()
        .Property(p => p.ModifiedDate)
        .HasColumnType("datetime");

        builder.Entity<ChecklistMaster>()
        .Property(p => p.ExtraDate1)
        .HasColumnType("datetime");

        builder.Entity<ChecklistMaster>()
        .Property(p => p.ExtraDate2)
        .HasColumnType("datetime");

        builder.Entity<ChecklistMaster>()
        .Property(p => p.ExtraDate3)
        .HasColumnType("datetime");

        builder.Entity<ChecklistMaster>()
        .Property(p => p.ExtraDate4)
        .HasColumnType("datetime");

        builder.Entity<ChecklistMasterEquipment>()
        .Property(p => p.CreatedDate)
        .HasColumnType("datetime");

        builder.Entity<ChecklistMasterEquipment>()
        .Property(p => p.ExtraDate1)
        .HasColumnType("datetime");

        builder.Entity<ChecklistMasterEquipment>()
        .Property(p => p.ExtraDate2)
        .HasColumnType("datetime");

        builder.Entity<ChecklistMasterEquipment>()
        .Property(p => p.ExtraDate3)
        .HasColumnType("datetime");

        builder.Entity<ChecklistMasterEquipment>()
        .Property(p => p.ExtraDate4)
        .HasColumnType("datetime");
    }

    // Tables

    public DbSet<ChecklistExecution> ChecklistExecutions { get; set; }

    /// <summary>
    /// Each DbSet exposes one entity type for querying and change tracking, with the table name
    /// taken from EF Core's naming convention.
    /// </summary>
    public DbSet<ChecklistExecutionDetail> ChecklistExecutionDetails { get; set; }

    public DbSet<ChecklistItemMaster> ChecklistItemMasters { get; set; }

    public DbSet<ChecklistMaster> ChecklistMasters { get; set; }

    public DbSet<ChecklistMasterEquipment> ChecklistMasterEquipments { get; set; }

    /// <summary>
    /// Runs before OnModelCreating, so any convention added here takes part in building every
    /// entity type.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // The factory ignores its service argument and returns a new BlankTriggerAddingConvention
        // each time it is called.
        configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }
}
