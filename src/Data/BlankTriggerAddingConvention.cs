/*
 * Runs as the model is finalized. For each entity mapped to a table or table fragment, it declares
 * a trigger named after that table unless one is already declared there, so EF Core's SQL Server
 * provider saves without the plain OUTPUT clause that SQL Server rejects on tables with triggers.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace BriviTro.Data
{
    public class BlankTriggerAddingConvention : IModelFinalizingConvention
    {
        public virtual void ProcessModelFinalizing(IConventionModelBuilder modelBuilder, IConventionContext<IConventionModelBuilder> context)
        {
            var tables = modelBuilder.Metadata.GetEntityTypes();
            foreach (var table in tables)
            {
                var storeObjectIdentifier = StoreObjectIdentifier.Create(table, StoreObjectType.Table);

                // Entities not mapped to a table get a null identifier and are skipped. All is
                // true on an empty list, so an entity on table Tickets that has no trigger gets
                // Tickets_Trigger.
                if (storeObjectIdentifier != null
                && table.GetDeclaredTriggers().All(t => t.GetDatabaseName(storeObjectIdentifier.Value) == null))
                {
                    table.Builder.HasTrigger(storeObjectIdentifier.Value.Name + "_Trigger");
                }

                foreach (var fragment in table.GetMappingFragments(StoreObjectType.Table))
                {
                    if (table.GetDeclaredTriggers().All(t => t.GetDatabaseName(fragment.StoreObject) == null))
                    {
                        table.Builder.HasTrigger(fragment.StoreObject.Name + "_Trigger");
                    }
                }
            }
        }
    }
}
