/*
 * Shows inventory usage records in a Radzen data grid on an authorized page, with the whole UI
 * built in BuildRenderTree rather than markup. On first load, and again on every keystroke in the
 * search box, it asks AOL_InventoryService for usages whose string columns contain the search text
 * and stores them in inventoryUsages, which feeds both the grid and the Excel export. Add and row
 * double-click open dialogs. The delete button confirms, deletes, recalculates stock for the
 * deleted record's item through InventorySyncService and then reloads the grid. Handlers that
 * touch grid0 rely on the grid having rendered once, because that reference is only set by a
 * render-time capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;

using Radzen;
using Radzen.Blazor;

using BriviTro;
using BriviTro.Models.AOL_Inventory;

namespace BriviTro.Components.Pages
{
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.Route("/inventory-usages")]
    public class InventoryUsages : ComponentBase
    {
        /// <summary>
        /// Each tuple becomes one grid column, in array order, in BuildColumns. Property must match
        /// an InventoryUsage property name because the grid binds by that string. Visible false
        /// hides the column at start. CustomField1 is shown under the title "Name". The array is
        /// static, so every instance of the page shares it.
        /// </summary>
        private static readonly (string Property, string Title, bool Visible)[] gridColumns = new[]
        {
            ("UsageId", "Usage Id", false),
            ("ItemCode", "Item Code", true),
            ("CustomField1", "Name", true),
            ("UsageDate", "Usage Date", true),
            ("UsageType", "Usage Type", true),
            ("QuantityUsed", "Quantity Used", true),
            ("Uom", "Uom", true),
            ("UnitCost", "Unit Cost", true),
            ("TotalCost", "Total Cost", true),
            ("FromLocation", "From Location", false),
            ("ToLocation", "To Location", false),
            ("ReferenceDocNo", "Reference Doc No", true),
            ("UsedBy", "Used By", true),
            ("ApprovedBy", "Approved By", true),
            ("Remarks", "Remarks", true),
            ("CustomField2", "Custom Field2", false),
            ("CustomField3", "Custom Field3", false),
            ("CustomField4", "Custom Field4", false),
            ("CustomField5", "Custom Field5", false),
            ("CreatedOn", "Created On", true),
            ("UpdatedOn", "Updated On", true),
        };

        /// <summary>
        /// Used only by ExportClick, to call the browser-side downloadFile function.
        /// </summary>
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


        /// <summary>
        /// Supplies the filtered usage query, the delete call and the Excel export bytes.
        /// </summary>
        [Inject]
        public AOL_InventoryService AOL_InventoryService { get; set; }
        [Inject]
        protected BriviTro.Services.InventorySyncService InventorySyncService { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Result of the latest query, null until OnInitializedAsync finishes. The grid shows it,
        /// and ExportClick exports it. As a result, the export follows the search text but not the
        /// grid's column filters, sorting or paging.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_Inventory.InventoryUsage> inventoryUsages;

        /// <summary>
        /// Set by the reference capture in BuildGrid on each render, so it is null until the grid
        /// first renders.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_Inventory.InventoryUsage> grid0;
        /// <summary>
        /// Starts empty, so the first query keeps a record whenever any of the listed columns
        /// contains the empty text, meaning any non-null value.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// Interpolating args.Value turns a null value into an empty string, so the query always
        /// gets a string parameter.
        /// </summary>
        protected async System.Threading.Tasks.Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";

            // Moves to the first page before the new rows arrive, so the grid does not stay on a
            // page number the smaller result may not have.
            await grid0.GoToPage(0);

            // Dynamic LINQ filter string: the search text is bound to @0 through FilterParameters
            // rather than pasted into the expression. Only the 14 string columns are searched;
            // dates, quantities and costs are not. The same expression is repeated in
            // OnInitializedAsync, so the searched columns must be changed in both places.
            inventoryUsages = await AOL_InventoryService.GetInventoryUsages(new Query
            {
                Filter = $@"i => i.ItemCode.Contains(@0) || i.UsageType.Contains(@0) || i.Uom.Contains(@0) || i.FromLocation.Contains(@0) || i.ToLocation.Contains(@0) || i.ReferenceDocNo.Contains(@0) || i.UsedBy.Contains(@0) || i.ApprovedBy.Contains(@0) || i.Remarks.Contains(@0) || i.CustomField1.Contains(@0) || i.CustomField2.Contains(@0) || i.CustomField3.Contains(@0) || i.CustomField4.Contains(@0) || i.CustomField5.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }
        /// <summary>
        /// Runs the same query as Search, using the current search value, to fill the grid before
        /// its first data render.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            inventoryUsages = await AOL_InventoryService.GetInventoryUsages(new Query { Filter = $@"i => i.ItemCode.Contains(@0) || i.UsageType.Contains(@0) || i.Uom.Contains(@0) || i.FromLocation.Contains(@0) || i.ToLocation.Contains(@0) || i.ReferenceDocNo.Contains(@0) || i.UsedBy.Contains(@0) || i.ApprovedBy.Contains(@0) || i.Remarks.Contains(@0) || i.CustomField1.Contains(@0) || i.CustomField2.Contains(@0) || i.CustomField3.Contains(@0) || i.CustomField4.Contains(@0) || i.CustomField5.Contains(@0)", FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// The dialog's result is ignored. Once the dialog closes for any reason, the grid is
        /// reloaded without re-running the usage query here.
        /// </summary>
        protected async System.Threading.Tasks.Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddInventoryUsage>("Add InventoryUsage", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// A row double-click passes only the record's UsageId to the edit dialog, which works from
        /// that key.
        /// </summary>
        protected async System.Threading.Tasks.Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_Inventory.InventoryUsage> args)
        {
            await DialogService.OpenAsync<EditInventoryUsage>("Edit InventoryUsage", new Dictionary<string, object> { {"UsageId", args.Data.UsageId} }, new DialogOptions { Resizable = false, Draggable = false});
        }

        /// <summary>
        /// Deletes a single row after confirmation, then recalculates that item's stock before
        /// refreshing the grid.
        /// </summary>
        protected async System.Threading.Tasks.Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_Inventory.InventoryUsage inventoryUsage)
        {
            try
            {
                // Confirm can return null when the dialog is closed, so comparing with true treats
                // both closing and "No" as a refusal.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_InventoryService.DeleteInventoryUsage(inventoryUsage.UsageId);
                    // A null result means nothing was deleted, so both the stock recalculation and
                    // the reload are skipped.
                    if (deleteResult != null)
                    {
                  // The item code comes from the returned entity, because the row no longer exists
                  // in the store. The stock is recalculated before the grid reloads.
                  await InventorySyncService.RecalculateItemStock(deleteResult.ItemCode);
                  await grid0.Reload();
                    }
                }
            }
            catch (System.Exception)
            {
                // Any exception in the confirm, delete, recalculation or reload lands here and
                // shows the same generic message.
                NotificationService.Notify(new NotificationMessage{ Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to delete InventoryUsage" });
            }
        }
        /// <summary>
        /// The split-button item argument is not read; the single "xlsx" item and the main button
        /// both produce Excel.
        /// </summary>
        protected async System.Threading.Tasks.Task ExportClick(RadzenSplitButtonItem args)
        {
            // Materialised once here so the emptiness check and the export read the same rows.
            var inventoryUsagesToExport = inventoryUsages?.ToList();
            
            if (inventoryUsagesToExport == null || !inventoryUsagesToExport.Any())
            {
                return; // No data to export
            }

            var excelBytes = await AOL_InventoryService.ExportInventoryUsagesToExcel(inventoryUsagesToExport);
            // Passes the file name, the xlsx MIME type and the bytes to a JavaScript function
            // named downloadFile, which the host page must define.
            await JSRuntime.InvokeVoidAsync("downloadFile", "InventoryUsages.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", excelBytes);
        }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        /// The helper methods restart at 0 because each RenderFragment gets its own frame sequence.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "InventoryUsages")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)BuildHeader);
                stack.CloseComponent();

                // Search is bound to oninput, so every keystroke starts a new query rather than
                // waiting for the box to lose focus.
                stack.OpenComponent<RadzenTextBox>(8);
                stack.AddAttribute(9, "Placeholder", "Search ...");
                stack.AddAttribute(10, "Style", "display: block; width: 100%; border-radius: 20px");
                stack.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(12, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(13);
                stack.AddAttribute(14, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(15);
                    row.AddAttribute(16, "SizeMD", (int?)12);
                    row.AddAttribute(17, "ChildContent", (RenderFragment)BuildGrid);
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder row)
        {
            row.OpenComponent<RadzenColumn>(0);
            row.AddAttribute(1, "Size", (int?)12);
            row.AddAttribute(2, "SizeMD", (int?)6);
            row.AddAttribute(3, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenComponent<RadzenText>(4);
                title.AddAttribute(5, "Text", "Inventory Usages");
                title.AddAttribute(6, "TextStyle", TextStyle.H5);
                title.AddAttribute(7, "TagName", TagName.H1);
                title.AddAttribute(8, "Style", "margin: 0");
                title.CloseComponent();
            }));
            row.CloseComponent();

            row.OpenComponent<RadzenColumn>(9);
            row.AddAttribute(10, "Size", (int?)12);
            row.AddAttribute(11, "SizeMD", (int?)6);
            row.AddAttribute(12, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenStack>(13);
                column.AddAttribute(14, "Orientation", Orientation.Horizontal);
                column.AddAttribute(15, "AlignItems", AlignItems.Center);
                column.AddAttribute(16, "JustifyContent", JustifyContent.End);
                column.AddAttribute(17, "Gap", "0.5rem");
                column.AddAttribute(18, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<RadzenSplitButton>(19);
                    buttons.AddAttribute(20, "Icon", "get_app");
                    buttons.AddAttribute(21, "Text", "Export");
                    // Clicking either the main button or the Excel item runs ExportClick.
                    buttons.AddAttribute(22, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                    buttons.AddAttribute(23, "Variant", Variant.Flat);
                    buttons.AddAttribute(24, "Shade", Shade.Lighter);
                    buttons.AddAttribute(25, "Visible", true);
                    buttons.AddAttribute(26, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<RadzenSplitButtonItem>(27);
                        items.AddAttribute(28, "Text", "Excel");
                        items.AddAttribute(29, "Value", "xlsx");
                        items.CloseComponent();
                    }));
                    buttons.CloseComponent();

                    buttons.OpenComponent<RadzenButton>(30);
                    buttons.AddAttribute(31, "Icon", "add_circle_outline");
                    buttons.AddAttribute(32, "Text", "Add");
                    buttons.AddAttribute(33, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                    buttons.AddAttribute(34, "Variant", Variant.Flat);
                    buttons.CloseComponent();
                }));
                column.CloseComponent();
            }));
            row.CloseComponent();
        }

        /// <summary>
        /// Data is bound to the field inventoryUsages. After Search or OnInitializedAsync reassigns
        /// it, the next render hands the new rows to the grid. The grid starts at 5 rows per page,
        /// with 5, 10, 20 or 30 offered.
        /// </summary>
        private void BuildGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenDataGrid<InventoryUsage>>(0);
            builder.AddAttribute(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            builder.AddAttribute(2, "ColumnWidth", "200px");
            builder.AddAttribute(3, "AllowFiltering", true);
            builder.AddAttribute(4, "AllowPaging", true);
            builder.AddAttribute(5, "AllowSorting", true);
            builder.AddAttribute(6, "ShowPagingSummary", true);
            builder.AddAttribute(7, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            builder.AddAttribute(8, "Data", inventoryUsages);
            builder.AddAttribute(9, "PageSize", 5);
            builder.AddAttribute(10, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<InventoryUsage>>(this, EditRow));
            builder.AddAttribute(11, "Columns", (RenderFragment)BuildColumns);
            // Refreshes grid0 on every render so the handlers always call the current grid
            // instance.
            builder.AddComponentReferenceCapture(12, component => grid0 = (RadzenDataGrid<InventoryUsage>)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Inside the loop, sequence numbers 0–3 repeat for every column. Blazor allows this, and
        /// the diff can still line up columns because the array order never changes. For example,
        /// the UsageId tuple adds Visible=false, while ItemCode adds nothing and keeps the grid's
        /// default of visible.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            foreach (var column in gridColumns)
            {
                builder.OpenComponent<RadzenDataGridColumn<InventoryUsage>>(0);
                builder.AddAttribute(1, "Property", column.Property);
                builder.AddAttribute(2, "Title", column.Title);
                if (!column.Visible)
                {
                    builder.AddAttribute(3, "Visible", false);
                }
                builder.CloseComponent();
            }

            // An extra action column after all data columns. It cannot be filtered or sorted, and
            // its only content is the delete button.
            builder.OpenComponent<RadzenDataGridColumn<InventoryUsage>>(4);
            builder.AddAttribute(5, "Filterable", false);
            builder.AddAttribute(6, "Sortable", false);
            builder.AddAttribute(7, "Width", "70px");
            builder.AddAttribute(8, "TextAlign", TextAlign.Center);
            builder.AddAttribute(9, "Template", (RenderFragment<InventoryUsage>)(inventoryUsage => button =>
            {
                button.OpenComponent<RadzenButton>(10);
                button.AddAttribute(11, "ButtonStyle", ButtonStyle.Danger);
                button.AddAttribute(12, "Icon", "delete");
                button.AddAttribute(13, "Size", ButtonSize.Medium);
                button.AddAttribute(14, "Shade", Shade.Lighter);
                button.AddAttribute(15, "Variant", Variant.Flat);
                // The lambda captures the row's record, so each button deletes its own usage
                // rather than whichever row is selected.
                button.AddAttribute(16, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs args) => GridDeleteButtonClick(args, inventoryUsage)));
                button.AddEventStopPropagationAttribute(17, "onclick", true);
                button.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
