/*
 * Entity Framework Core context that maps only AuditAction rows, whose table, key and string
 * lengths come from attributes on the class. The fluent block adds CreatedOn's column type and
 * database default, which the attributes don't set, and the shared BlankTriggerAddingConvention.
 */
using BriviTro.Models.AOL_AuditActions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace BriviTro.Data
{
    public class AOL_AuditActionsContext : DbContext
    {
        public AOL_AuditActionsContext()
        {
        }

        public AOL_AuditActionsContext(DbContextOptions<AOL_AuditActionsContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            base.OnModelCreating(builder);

            builder.Entity<BriviTro.Models.AOL_AuditActions.AuditAction>(
                b => {
                    // Unlike the datetime2 columns in the change-control context, CreatedOn is
                    // legacy datetime, rounded to about 3 ms. getdate() fills it when EF sends no
                    // value.
                    b.Property(p => p.CreatedOn).HasColumnType("datetime").HasDefaultValueSql("(getdate())");
                });
        }
        public DbSet<BriviTro.Models.AOL_AuditActions.AuditAction> AuditActions { get; set; }


        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
        }
    }
}
