/*
 * Entity Framework Core context for the Certificates set. It only types UploadedAt as datetime and
 * adds the shared BlankTriggerAddingConvention.
 */
using BriviTro.Models.LANRAVEX_Certificate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace BriviTro.Data
{
    public class AOL_CertificateContext : DbContext
    {
        public AOL_CertificateContext()
        {
        }

        public AOL_CertificateContext(DbContextOptions<AOL_CertificateContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            base.OnModelCreating(builder);

            builder.Entity<BriviTro.Models.LANRAVEX_Certificate.Certificate>(
                b => {
                    // No default is set here, so UploadedAt is stored as the caller gives it,
                    // rounded to datetime's steps of .000, .003 or .007 seconds.
                    b.Property(p => p.UploadedAt).HasColumnType("datetime");
                });
        }
        public DbSet<BriviTro.Models.LANRAVEX_Certificate.Certificate> Certificates { get; set; }


        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
        }
    }
}
