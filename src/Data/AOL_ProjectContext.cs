/*
 * Entity Framework context for project records, approvals, closures, documents, tasks and
 * validations. OnModelCreating gives some timestamp and number columns a server-side default and
 * maps each date column it lists to the SQL Server datetime type. ConfigureConventions registers
 * BlankTriggerAddingConvention so that each mapped table is declared as triggered.
 */
using BriviTro.Models.AOL_Project;
using Microsoft.EntityFrameworkCore;

namespace BriviTro.Data;

public class AOL_ProjectContext : DbContext
{
    public AOL_ProjectContext()
    {
    }

    public AOL_ProjectContext(DbContextOptions<AOL_ProjectContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);
        // With a SQL default, EF Core leaves the column out of the insert when the property still
        // holds its CLR default, so the database fills it; an UploadedAt left unset therefore gets
        // the server's local time from getdate().
        builder.Entity<ProjectDocument>()
          .Property(p => p.UploadedAt)
          .HasDefaultValueSql("(getdate())");

        // A task inserted with its completion percentage left at the CLR default is stored with 0,
        // the database default.
        builder.Entity<ProjectTask>()
          .Property(p => p.CompletionPercentage)
          .HasDefaultValueSql("((0))");

        builder.Entity<ProjectsMaster>()
          .Property(p => p.CreatedAt)
          .HasDefaultValueSql("(getdate())");

        // UpdatedAt is defaulted only when a row is inserted; nothing in this mapping refreshes it
        // on later updates.
        builder.Entity<ProjectsMaster>()
          .Property(p => p.UpdatedAt)
          .HasDefaultValueSql("(getdate())");

        // The datetime type holds dates from 1753 onward at about 3 ms precision, so finer
        // fractions of a second are rounded when a value is saved.
        builder.Entity<ProjectApproval>()
    .Property(p => p.DeptApprovedDate)
    .HasColumnType("datetime");

        builder.Entity<ProjectApproval>()
          .Property(p => p.EngApprovedDate)
          .HasColumnType("datetime");

        builder.Entity<ProjectApproval>()
          .Property(p => p.QaApprovedDate)
          .HasColumnType("datetime");

        builder.Entity<ProjectApproval>()
          .Property(p => p.SafetyApprovedDate)
          .HasColumnType("datetime");

        builder.Entity<ProjectApproval>()
          .Property(p => p.FinanceApprovedDate)
          .HasColumnType("datetime");

        builder.Entity<ProjectApproval>()
          .Property(p => p.MgmtApprovedDate)
          .HasColumnType("datetime");

        builder.Entity<ProjectClosure>()
          .Property(p => p.ManagerApprovalDate)
          .HasColumnType("datetime");

        builder.Entity<ProjectClosure>()
          .Property(p => p.AdditionalDatetime1)
          .HasColumnType("datetime");

        builder.Entity<ProjectClosure>()
          .Property(p => p.AdditionalDatetime2)
          .HasColumnType("datetime");

        builder.Entity<ProjectDocument>()
          .Property(p => p.UploadedAt)
          .HasColumnType("datetime");

        builder.Entity<ProjectTask>()
          .Property(p => p.AdditionalDatetime1)
          .HasColumnType("datetime");

        builder.Entity<ProjectTask>()
          .Property(p => p.AdditionalDatetime2)
          .HasColumnType("datetime");

        builder.Entity<ProjectValidation>()
          .Property(p => p.AdditionalDatetime1)
          .HasColumnType("datetime");

        builder.Entity<ProjectValidation>()
          .Property(p => p.AdditionalDatetime2)
          .HasColumnType("datetime");

        // These type settings add to the defaults set above for CreatedAt and UpdatedAt; they
        // don't replace them.
        builder.Entity<ProjectsMaster>()
          .Property(p => p.CreatedAt)
          .HasColumnType("datetime");

        builder.Entity<ProjectsMaster>()
          .Property(p => p.UpdatedAt)
          .HasColumnType("datetime");

        builder.Entity<ProjectsMaster>()
          .Property(p => p.AdditionalDatetime1)
          .HasColumnType("datetime");

        builder.Entity<ProjectsMaster>()
          .Property(p => p.AdditionalDatetime2)
          .HasColumnType("datetime");

        builder.Entity<ProjectsMaster>()
          .Property(p => p.AdditionalDatetime3)
          .HasColumnType("datetime");
    }

    public DbSet<ProjectApproval> ProjectApprovals { get; set; }

    public DbSet<ProjectClosure> ProjectClosures { get; set; }

    public DbSet<ProjectDocument> ProjectDocuments { get; set; }

    public DbSet<ProjectTask> ProjectTasks { get; set; }

    public DbSet<ProjectValidation> ProjectValidations { get; set; }

    public DbSet<ProjectsMaster> ProjectsMasters { get; set; }
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }
}
