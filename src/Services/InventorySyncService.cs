/*
 * Recomputes each master item's stock as goods-received quantity from the PRPO context minus usage
 * quantity from the inventory context, matching PO rows by MaterialShortText against ItemCode.
 * SyncAllInventoryAsync does this for every item in memory and also copies the latest PO data,
 * while RecalculateItemStock handles one item with database-side sums.
 */
using BriviTro.Data;
using BriviTro.Models.AOL_Inventory;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BriviTro.Services
{
    public class InventorySyncService
    {
        private readonly AOL_PRPOContext _prpoContext;
        private readonly AOL_InventoryContext _inventoryContext;

        public InventorySyncService(AOL_PRPOContext prpoContext, AOL_InventoryContext inventoryContext)
        {
            _prpoContext = prpoContext;
            _inventoryContext = inventoryContext;
        }

        /// <summary>
        /// All three tables are loaded fully and then scanned per item, so cost grows with items
        /// times rows; the single SaveChangesAsync at the end writes every change together.
        /// </summary>
        public async Task SyncAllInventoryAsync()
        {
            // 1. Ambil semua data MIGO (PrpoTracking)
            var prpoList = await _prpoContext.PrpoTrackings.ToListAsync();

            // 2. Ambil semua data Usage
            var usageList = await _inventoryContext.InventoryUsages.ToListAsync();

            // 3. Ambil semua Master Item untuk di-update
            var masterItems = await _inventoryContext.ItemCodeMasters.ToListAsync();

            // Stock here is not clamped, so 10 received and 15 used stores -5.
            foreach (var item in masterItems)
            {
                // Hitung Total GR untuk item ini
                var totalGr = prpoList
                    .Where(p => p.MaterialShortText == item.ItemCode)
                    .Sum(p => p.Grquantity ?? 0);

                // Hitung Total Usage untuk item ini
                var totalUsage = usageList
                    .Where(u => u.ItemCode == item.ItemCode)
                    .Sum(u => u.QuantityUsed ?? 0);

                // Update Stok
                item.StockQuantity = Convert.ToInt32(totalGr - totalUsage);

                // --- LOGIC KHUSUS DISINI: Ambil Last PO & Cost ---
                var lastPrpo = prpoList
                    .Where(p => p.MaterialShortText == item.ItemCode)
                    .OrderByDescending(p => p.Podate)
                    .FirstOrDefault();

                // With no matching PO row, LastPo and CostPrice keep their previous values;
                // otherwise the row with the latest Podate supplies both.
                if (lastPrpo != null)
                {
                    // TERAPKAN KE PROPERTI BARU
                    item.LastPo = lastPrpo.Ponumber;
                    item.CostPrice = lastPrpo.UnitRate; // Unit Rate = Cost Price
                }

                item.UpdatedAt = DateTime.Now;
            }

            await _inventoryContext.SaveChangesAsync();
        }
        /// <summary>
        /// Codes with no matching rows sum to 0 through the null fallback.
        /// </summary>
        public async Task RecalculateItemStock(string itemCode)
        {
            // MENGGUNAKAN _prpoContext karena data PrpoTracking ada di sana
            decimal totalGrQty = await _prpoContext.PrpoTrackings
                .Where(p => p.MaterialShortText == itemCode)
                .SumAsync(p => p.Grquantity) ?? 0;

            decimal totalUsedQty = await _inventoryContext.InventoryUsages
                .Where(u => u.ItemCode == itemCode)
                .SumAsync(u => u.QuantityUsed) ?? 0;

            var item = await _inventoryContext.ItemCodeMasters
                .FirstOrDefaultAsync(x => x.ItemCode == itemCode);

            // An unknown code changes and saves nothing.
            if (item != null)
            {
                // Negatives become 0 (10 received, 15 used gives 0), and the cast truncates, so
                // 7.9 becomes 7.
                item.StockQuantity = (int)Math.Max(0, totalGrQty - totalUsedQty);
                item.UpdatedAt = DateTime.Now;
                await _inventoryContext.SaveChangesAsync();
            }
        }
    }
}
