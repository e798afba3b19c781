/*
 * Lists inventory item records in a grid, narrowed by a stock-level filter from the query string
 * and by free-text search. OnInitializedAsync loads the list under the stock condition alone.
 * Search rebuilds the query so it ANDs that condition with a text match across many fields. Both
 * methods store the query they send in listQuery, and the export handlers reuse it together with
 * the grid's own filter, ordering and visible columns.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Data;
using BriviTro.Models.AOL_Inventory;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/item-code-masters")]
    public partial class ItemCodeMasters
    {
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        [Inject]
        public AOL_InventoryService LANRAVEX_InventoryService { get; set; }

        /// <summary>
        /// Read from the query string; StockCondition maps "instock", "lowstock" and "outofstock"
        /// to conditions, and any other value, including null, leaves stock unrestricted.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string filter { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }

        protected IEnumerable<BriviTro.Models.AOL_Inventory.ItemCodeMaster> itemCodeMasters;

        protected RadzenDataGrid<BriviTro.Models.AOL_Inventory.ItemCodeMaster> grid0;
        protected string search = "";
        /// <summary>
        /// Holds the last query sent to the service, so ExportClick can pass it to
        /// ListExport.Filter and follow the current search and stock filter.
        /// </summary>
        protected Query listQuery;

        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolation turns a null value into an empty string.
            search = $"{args.Value}";

            // Moves to the first page before the new results arrive, so a narrower result set is
            // not shown from a later page.
            await grid0.GoToPage(0);

            // The search text is bound through the @0 placeholder from FilterParameters rather
            // than spliced into the expression, and the stock condition is parenthesised so its &&
            // and || cannot mix with the text match.
            itemCodeMasters = await LANRAVEX_InventoryService.GetItemCodeMasters(listQuery = new Query
            {
                Filter = $@"i => ({StockCondition()}) && (i.ItemCode.Contains(@0) || i.ItemName.Contains(@0) || i.Category.Contains(@0) || i.SubCategory.Contains(@0) || i.WarehouseLocation.Contains(@0) || i.Make.Contains(@0) || i.ModelNumber.Contains(@0) || i.Specification.Contains(@0) || i.Uom.Contains(@0) || i.Vendor.Contains(@0) || i.ServiceLife.Contains(@0) || i.WarrantyPeriod.Contains(@0) || i.Criticality.Contains(@0) || i.Barcode.Contains(@0) || i.QrCode.Contains(@0) || i.ItemStatus.Contains(@0) || i.IsActive.Contains(@0) || i.CustomField1.Contains(@0) || i.CustomField2.Contains(@0) || i.CustomField3.Contains(@0) || i.CustomField4.Contains(@0) || i.CustomField5.Contains(@0) || i.Plant.Contains(@0) || i.Department.Contains(@0) || i.LastPo.Contains(@0) || i.Remarks.Contains(@0))",
                FilterParameters = new object[] { search },
            });
        }
        /// <summary>
        /// Missing quantities count as zero. With StockQuantity 5 and MinStock 10, "lowstock"
        /// matches because 5 &gt; 0 and 5 &lt;= 10, while "instock" does not. A null StockQuantity
        /// falls under "outofstock".
        /// </summary>
        private string StockCondition() => filter switch
        {
            "instock" => "(i.StockQuantity ?? 0) > (i.MinStock ?? 0)",
            "lowstock" => "(i.StockQuantity ?? 0) > 0 && (i.StockQuantity ?? 0) <= (i.MinStock ?? 0)",
            "outofstock" => "(i.StockQuantity ?? 0) == 0",
            _ => "true"
        };
        protected override async Task OnInitializedAsync()
        {
            // Assigns listQuery at the same time, so an export before any search still carries the
            // stock condition.
            itemCodeMasters = await LANRAVEX_InventoryService.GetItemCodeMasters(listQuery = new Query { Filter = $@"i => {StockCondition()}" });
        }
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddItemCodeMaster>("Add ItemCodeMaster", null, new DialogOptions { Resizable = false, Draggable = false });
            // Reloads once the dialog closes, whatever the dialog returned.
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_Inventory.ItemCodeMaster> args)
        {
            // The record's Id is passed as the dialog's "Id" parameter.
            await DialogService.OpenAsync<EditItemCodeMaster>("Edit ItemCodeMaster", new Dictionary<string, object>() { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });
        }
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_Inventory.ItemCodeMaster itemCodeMaster)
        {
            try
            {
                // Comparing with true treats a dismissed confirmation (null) the same as a
                // refusal.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await LANRAVEX_InventoryService.DeleteItemCodeMaster(itemCodeMaster.Id);
                    // The grid is reloaded only when the service returns a deleted record.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the confirmation or the delete ends up as this one generic
                // message.
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = "Error",
                    Detail = "Unable to delete ItemCodeMaster"
                });
            }
        }
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // The split button's "csv" item exports CSV.
            if (args?.Value == "csv")
            {
                await LANRAVEX_InventoryService.ExportItemCodeMastersToCSV(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ItemCodeMasters");
            }

            // A null argument, from the main part of the split button, also produces an Excel
            // export. In Select, a nested property such as "A.B" becomes "A.B as AB", and hidden
            // or property-less columns are left out.
            if (args == null || args.Value == "xlsx")
            {
                await LANRAVEX_InventoryService.ExportItemCodeMastersToExcel(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ItemCodeMasters");
            }
        }
    }
}
