/*
 * Entity Framework Core context exposing seven facility checklist and log sets, one per equipment
 * type, each recording when a check was done and when it was reviewed. OnModelCreating treats
 * every entity the same way, typing DoneDatetime and ReviewedDatetime as legacy datetime columns
 * with no database defaults. Both timestamps therefore come from the application. The shared
 * BlankTriggerAddingConvention is added to the model as in the other contexts.
 */
using BriviTro.Models.LANRAVEX_Checklist2;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace BriviTro.Data
{
    public class AOL_Checklist2Context : DbContext
    {
        public AOL_Checklist2Context()
        {
        }

        public AOL_Checklist2Context(DbContextOptions<AOL_Checklist2Context> options)
            : base(options)
        {
        }



        protected override void OnModelCreating(ModelBuilder builder)
        {
            // Calling the base first keeps DbContext's own configuration ahead of the entity
            // settings that follow.
            base.OnModelCreating(builder);

            // The seven blocks are identical. A new checklist type needs its own block here and a
            // DbSet below, or its two timestamps fall back to the provider's default datetime2
            // mapping.
            builder.Entity<BriviTro.Models.LANRAVEX_Checklist2.AirCompressorChecklist>(
                b => {
                    b.Property(p => p.DoneDatetime).HasColumnType("datetime");
                    b.Property(p => p.ReviewedDatetime).HasColumnType("datetime");
                });
            builder.Entity<BriviTro.Models.LANRAVEX_Checklist2.DgDailyChecklist>(
                b => {
                    b.Property(p => p.DoneDatetime).HasColumnType("datetime");
                    b.Property(p => p.ReviewedDatetime).HasColumnType("datetime");
                });
            builder.Entity<BriviTro.Models.LANRAVEX_Checklist2.FireAlarmSystemChecklist>(
                b => {
                    b.Property(p => p.DoneDatetime).HasColumnType("datetime");
                    b.Property(p => p.ReviewedDatetime).HasColumnType("datetime");
                });
            builder.Entity<BriviTro.Models.LANRAVEX_Checklist2.FireHydrantPumpCriticalLog>(
                b => {
                    b.Property(p => p.DoneDatetime).HasColumnType("datetime");
                    b.Property(p => p.ReviewedDatetime).HasColumnType("datetime");
                });
            builder.Entity<BriviTro.Models.LANRAVEX_Checklist2.FireHydrantSystemChecklist>(
                b => {
                    b.Property(p => p.DoneDatetime).HasColumnType("datetime");
                    b.Property(p => p.ReviewedDatetime).HasColumnType("datetime");
                });
            builder.Entity<BriviTro.Models.LANRAVEX_Checklist2.Ln2TankDailyChecklist>(
                b => {
                    b.Property(p => p.DoneDatetime).HasColumnType("datetime");
                    b.Property(p => p.ReviewedDatetime).HasColumnType("datetime");
                });
            builder.Entity<BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist>(
                b => {
                    b.Property(p => p.DoneDatetime).HasColumnType("datetime");
                    b.Property(p => p.ReviewedDatetime).HasColumnType("datetime");
                });
        }

        /// <summary>
        /// These short type names resolve through the using directive to the same classes that
        /// OnModelCreating names in full.
        /// </summary>
        public DbSet<AirCompressorChecklist> AirCompressorChecklists { get; set; }

        public DbSet<DgDailyChecklist> DgDailyChecklists { get; set; }

        public DbSet<FireAlarmSystemChecklist> FireAlarmSystemChecklists { get; set; }

        public DbSet<FireHydrantPumpCriticalLog> FireHydrantPumpCriticalLogs { get; set; }

        public DbSet<FireHydrantSystemChecklist> FireHydrantSystemChecklists { get; set; }

        public DbSet<Ln2TankDailyChecklist> Ln2TankDailyChecklists { get; set; }

        public DbSet<UpsDailyChecklist> UpsDailyChecklists { get; set; }


        /// <summary>
        /// The factory lambda ignores its service-provider argument and returns a new convention
        /// instance.
        /// </summary>
        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
        }
    }
}
