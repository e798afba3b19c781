/*
 * Entity Framework context for the audit trail. The event timestamp is a datetime2 column that
 * defaults on insert to the server's UTC clock, and the context registers the shared trigger
 * convention like the other contexts.
 */
using BriviTro.Models.Audit_Trail;
using Microsoft.EntityFrameworkCore;

namespace BriviTro.Data;

public class Audit_TrailContext : DbContext
{
    public Audit_TrailContext()
    {
    }

    public Audit_TrailContext(DbContextOptions<Audit_TrailContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);
        // sysutcdatetime() yields UTC, whereas getdate() in the other contexts yields server local
        // time.
        builder.Entity<AuditTrail>()
          .Property(p => p.EventTimestamp)
          .HasDefaultValueSql("(sysutcdatetime())");

        builder.Entity<AuditTrail>()
          .Property(p => p.EventTimestamp)
          .HasColumnType("datetime2");
    }

    public DbSet<AuditTrail> AuditTrails { get; set; }
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }
}
