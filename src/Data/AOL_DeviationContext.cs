/*
 * Entity Framework Core context that exposes deviation master records and their actions as two
 * sets, both read and written by AOL_DeviationService. Model building adds a
 * BlankTriggerAddingConvention, created by a factory that ignores the service provider it
 * receives.
 */
using BriviTro.Models.AOL_Deviation;
using Microsoft.EntityFrameworkCore;

namespace BriviTro.Data
{
    public class AOL_DeviationContext : DbContext
    {
        public AOL_DeviationContext()
        {
        }

        public AOL_DeviationContext(DbContextOptions<AOL_DeviationContext> options)
            : base(options)
        {
        }

        public DbSet<BriviTro.Models.AOL_Deviation.DeviationMasterTable> DeviationMasterTables { get; set; }

        public DbSet<BriviTro.Models.AOL_Deviation.DeviationAction> DeviationActions { get; set; }


        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
        }
    }
}
