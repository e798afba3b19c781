/*
 * Entity Framework Core context holding the AzureAdUsers set. It types SyncedOn as datetime2 with
 * a database default and adds the shared BlankTriggerAddingConvention to its model.
 */
using BriviTro.Models.LANRAVEX_Azure_User;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace BriviTro.Data
{
    public class AOL_Azure_UserContext : DbContext
    {
        public AOL_Azure_UserContext()
        {
        }

        public AOL_Azure_UserContext(DbContextOptions<AOL_Azure_UserContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            base.OnModelCreating(builder);

            builder.Entity<BriviTro.Models.LANRAVEX_Azure_User.AzureAdUser>(
                b => {
                    // sysutcdatetime() stamps rows in UTC at datetime2 precision, whereas the
                    // getdate() defaults in the other contexts use the server's local time. Code
                    // comparing timestamps across contexts must allow for that offset.
                    b.Property(p => p.SyncedOn).HasColumnType("datetime2").HasDefaultValueSql("(sysutcdatetime())");
                });
        }
        public DbSet<BriviTro.Models.LANRAVEX_Azure_User.AzureAdUser> AzureAdUsers { get; set; }


        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
        }
    }
}
