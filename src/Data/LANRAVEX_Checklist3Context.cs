/*
 * Entity Framework Core context over one set of utility daily checklists, configured through
 * injected options. Model building keeps the base configuration, then pins four listed properties
 * of the checklist to the datetime store type, and a BlankTriggerAddingConvention is registered
 * for the whole model.
 */
using BriviTro.Models.LANRAVEX_Checklist3;
using Microsoft.EntityFrameworkCore;

namespace BriviTro.Data
{
    public class LANRAVEX_Checklist3Context : DbContext
    {
        public LANRAVEX_Checklist3Context(DbContextOptions<LANRAVEX_Checklist3Context> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            base.OnModelCreating(builder);

            builder.Entity<UtilityDailyChecklist>(
                b => {
                    // Pinning the store type overrides the provider's default DateTime mapping, so
                    // these properties map to datetime columns rather than the default type.
                    b.Property(p => p.EntryDate).HasColumnType("datetime");
                    b.Property(p => p.EntryDateTime).HasColumnType("datetime");
                    b.Property(p => p.CreatedDate).HasColumnType("datetime");
                    b.Property(p => p.ModifiedDate).HasColumnType("datetime");
                });
        }

        public DbSet<UtilityDailyChecklist> UtilityDailyChecklists { get; set; }

        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
        }
    }
}
