/*
 * Entity Framework Core context for six checklist and monitoring log sets, configured through
 * injected options. Model building calls the base first, then maps three properties on each of the
 * six entity types (the checklist or log date, the done or technician time and the reviewed time)
 * to the datetime store type instead of the provider's default DateTime mapping. A
 * BlankTriggerAddingConvention is registered for the whole model, built by a factory that ignores
 * the service provider it is given.
 */
using BriviTro.Models.LANRAVEX_Checklist;
using Microsoft.EntityFrameworkCore;

namespace BriviTro.Data
{
    public class LANRAVEX_ChecklistContext : DbContext
    {
        public LANRAVEX_ChecklistContext(DbContextOptions<LANRAVEX_ChecklistContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            // The base call runs first so the per-entity mappings below are applied on top of
            // anything it configures.
            base.OnModelCreating(builder);

            // Property names differ between types (DieselTankMonitoring has LogDate and
            // DoneDateTime, the detector checklist ChecklistDate and DoneByTimestamp), so each
            // block must name that type's own properties; a date property left out of its block
            // keeps the default mapping.
            builder.Entity<DailyChecklistDetector>(
                b => {
                    b.Property(p => p.ChecklistDate).HasColumnType("datetime");
                    b.Property(p => p.DoneByTimestamp).HasColumnType("datetime");
                    b.Property(p => p.ReviewedByTimestamp).HasColumnType("datetime");
                });
            builder.Entity<DailyChecklistRefrigeratorFreezerIncubator>(
                b => {
                    b.Property(p => p.ChecklistDate).HasColumnType("datetime");
                    b.Property(p => p.DoneByTimestamp).HasColumnType("datetime");
                    b.Property(p => p.ReviewedByTimestamp).HasColumnType("datetime");
                });
            builder.Entity<DieselTankMonitoring>(
                b => {
                    b.Property(p => p.LogDate).HasColumnType("datetime");
                    b.Property(p => p.DoneDateTime).HasColumnType("datetime");
                    b.Property(p => p.ReviewedDateTime).HasColumnType("datetime");
                });
            builder.Entity<FeederDailyChecklist>(
                b => {
                    b.Property(p => p.ChecklistDate).HasColumnType("datetime");
                    b.Property(p => p.DoneDateTime).HasColumnType("datetime");
                    b.Property(p => p.ReviewedDateTime).HasColumnType("datetime");
                });
            builder.Entity<RoomMonitoringLog>(
                b => {
                    b.Property(p => p.LogDate).HasColumnType("datetime");
                    b.Property(p => p.DoneDate).HasColumnType("datetime");
                    b.Property(p => p.ReviewedDate).HasColumnType("datetime");
                });
            builder.Entity<StaticSwitchChecklist>(
                b => {
                    b.Property(p => p.ChecklistDate).HasColumnType("datetime");
                    b.Property(p => p.TechnicianDateTime).HasColumnType("datetime");
                    b.Property(p => p.ReviewedDateTime).HasColumnType("datetime");
                });
        }

        public DbSet<DailyChecklistDetector> DailyChecklistDetectors { get; set; }

        public DbSet<DailyChecklistRefrigeratorFreezerIncubator> DailyChecklistRefrigeratorFreezerIncubators { get; set; }

        public DbSet<DieselTankMonitoring> DieselTankMonitorings { get; set; }

        public DbSet<FeederDailyChecklist> FeederDailyChecklists { get; set; }

        public DbSet<RoomMonitoringLog> RoomMonitoringLogs { get; set; }

        public DbSet<StaticSwitchChecklist> StaticSwitchChecklists { get; set; }

        /// <summary>
        /// The convention is added to this context's model configuration, so it takes part in
        /// building the model for all six entity types.
        /// </summary>
        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
        }
    }
}
