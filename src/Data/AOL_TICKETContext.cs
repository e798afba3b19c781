/*
 * Entity Framework context for tickets. Creation and update times default to the server clock on
 * insert, the five listed timestamps map to datetime2, and the shared trigger convention is
 * registered.
 */
using BriviTro.Models.LANRAVEX_TICKET;
using Microsoft.EntityFrameworkCore;

namespace BriviTro.Data;

public class AOL_TICKETContext : DbContext
{
    public AOL_TICKETContext()
    {
    }

    public AOL_TICKETContext(DbContextOptions<AOL_TICKETContext> options)
        : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);

        builder.Entity<Ticket>()
          .Property(p => p.CreatedAt)
          .HasDefaultValueSql("(getdate())");

        builder.Entity<Ticket>()
          .Property(p => p.UpdatedAt)
          .HasDefaultValueSql("(getdate())");

        // datetime2 keeps 100-nanosecond precision and dates from year 1, unlike the datetime
        // columns of the project context, so .NET DateTime values are stored without rounding.
        builder.Entity<Ticket>()
          .Property(p => p.CreatedAt)
          .HasColumnType("datetime2");

        builder.Entity<Ticket>()
          .Property(p => p.UpdatedAt)
          .HasColumnType("datetime2");

        builder.Entity<Ticket>()
          .Property(p => p.ClearanceDateTime)
          .HasColumnType("datetime2");

        builder.Entity<Ticket>()
          .Property(p => p.WorkStartTime)
          .HasColumnType("datetime2");

        builder.Entity<Ticket>()
          .Property(p => p.WorkEndTime)
          .HasColumnType("datetime2");
    }

    public DbSet<Ticket> Tickets { get; set; }
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }
}
