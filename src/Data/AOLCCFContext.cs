/*
 * Entity Framework Core context for change-control actions and change-control masters, exposed as
 * the ChangeControlActions and ChangeControlMasters sets. OnModelCreating maps their date
 * properties to SQL Server datetime2 columns and lets the database stamp CreatedDate.
 * ConfigureConventions adds BlankTriggerAddingConvention to the model this context builds.
 */
using BriviTro.Models.AOLCCF;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace BriviTro.Data
{
    public class AOLCCFContext : DbContext
    {
        public AOLCCFContext()
        {
        }

        /// <summary>
        /// Takes the provider and connection settings from injected options; the typed options keep
        /// this context's registration apart from the other contexts.
        /// </summary>
        public AOLCCFContext(DbContextOptions<AOLCCFContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            base.OnModelCreating(builder);

            builder.Entity<BriviTro.Models.AOLCCF.ChangeControlAction>(
                b => {
                    // datetime2 keeps 100-nanosecond precision and covers dates back to year 1, so
                    // .NET DateTime values round-trip without the rounding of the older datetime
                    // type.
                    b.Property(p => p.AcceptanceDate).HasColumnType("datetime2");
                    b.Property(p => p.ApprovalDate).HasColumnType("datetime2");
                    // With a SQL default, EF leaves CreatedDate out of the INSERT while it holds
                    // its CLR default. SQL Server then fills it from getdate(), which uses the
                    // server's local clock.
                    b.Property(p => p.CreatedDate).HasColumnType("datetime2").HasDefaultValueSql("(getdate())");
                    b.Property(p => p.LastUpdatedDate).HasColumnType("datetime2");
                });
            builder.Entity<BriviTro.Models.AOLCCF.ChangeControlMaster>(
                b => {
                    b.Property(p => p.CreatedDate).HasColumnType("datetime2").HasDefaultValueSql("(getdate())");
                    b.Property(p => p.DeptHeadReviewDatetime).HasColumnType("datetime2");
                    b.Property(p => p.DqaReviewDatetime).HasColumnType("datetime2");
                    b.Property(p => p.CftReviewDatetime).HasColumnType("datetime2");
                    b.Property(p => p.Extension1ApprovalDatetime).HasColumnType("datetime2");
                    b.Property(p => p.Extension2ApprovalDatetime).HasColumnType("datetime2");
                    b.Property(p => p.Extension3ApprovalDatetime).HasColumnType("datetime2");
                    b.Property(p => p.FinalApprovalReviewDatetime).HasColumnType("datetime2");
                    b.Property(p => p.LastUpdatedDate).HasColumnType("datetime2");
                });
        }
        public DbSet<BriviTro.Models.AOLCCF.ChangeControlAction> ChangeControlActions { get; set; }

        public DbSet<BriviTro.Models.AOLCCF.ChangeControlMaster> ChangeControlMasters { get; set; }


        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
        }
    }
}
