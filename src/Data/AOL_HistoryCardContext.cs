/*
 * Entity Framework Core context holding one set of equipment history cards, configured entirely
 * through injected options.
 */
using BriviTro.Models.AOL_HistoryCard;
using Microsoft.EntityFrameworkCore;

namespace BriviTro.Data
{
    public class AOL_HistoryCardContext : DbContext
    {
        public AOL_HistoryCardContext(DbContextOptions<AOL_HistoryCardContext> options)
            : base(options)
        {
        }

        public DbSet<EquipmentHistoryCard> EquipmentHistoryCards { get; set; }
    }
}
