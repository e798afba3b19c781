/*
 * Entity Framework Core context over one set of equipment master records, configured only through
 * injected options; its model gets a BlankTriggerAddingConvention from a factory that ignores the
 * supplied service provider.
 */
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using Microsoft.EntityFrameworkCore;

namespace BriviTro.Data
{
    public class AOL_EQUIPMENT_MASTERContext : DbContext
    {
        public AOL_EQUIPMENT_MASTERContext(DbContextOptions<AOL_EQUIPMENT_MASTERContext> options)
            : base(options)
        {
        }

        public DbSet<EquipmentMaster> EquipmentMasters { get; set; }

        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
        }
    }
}
