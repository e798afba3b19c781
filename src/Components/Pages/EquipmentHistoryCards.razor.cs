/*
 * Renders an authorization-gated page that lists equipment history card records in a Radzen data
 * grid, with a free-text search box, an Excel export button, and per-row edit and delete through
 * dialogs. The render tree is built by hand: BuildRenderTree lays out the title, the header row,
 * the search box and the grid, and hands the header and grid to BuildHeaderRow and BuildGrid.
 * OnInitializedAsync loads records into equipmentHistoryCards and Search reloads them; both send
 * the same Contains filter with the current search text as its one parameter. The grid binds to
 * that field, and its instance is captured in grid0, which Search, AddButtonClick and
 * GridDeleteButtonClick use to change page or reload.
 */
using BriviTro.Data;
using BriviTro.Models.AOL_HistoryCard;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Net.Http;
using System.Security.Claims;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Requires an authenticated user under the default policy before the page at this route
    /// renders.
    /// </summary>
    [Authorize()]
    [Route("/equipment-history-cards")]
    public class EquipmentHistoryCards : ComponentBase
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

        /// <summary>
        /// Data service used here for the filtered query, the delete and the Excel export.
        /// </summary>
        [Inject]
        public AOL_HistoryCardService LANRAVEX_HistoryCardService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Current result set, bound to the grid's Data parameter and used as the export source;
        /// null until OnInitializedAsync completes its first load.
        /// </summary>
        protected IEnumerable<Models.AOL_HistoryCard.EquipmentHistoryCard> equipmentHistoryCards;

        /// <summary>
        /// Assigned by the reference capture in BuildGrid, so it holds no instance until the grid
        /// has rendered once.
        /// </summary>
        protected RadzenDataGrid<Models.AOL_HistoryCard.EquipmentHistoryCard> grid0;
        /// <summary>
        /// Text from the search box, reused as the filter parameter; it starts empty before any
        /// input.
        /// </summary>
        protected string search = "";

        /// <summary>
        /// Column definitions rendered in this order by BuildGrid: Property is the bound record
        /// member, Title is the header and Visible is the initial visibility. Four of the nineteen
        /// entries start visible.
        /// </summary>
        private static readonly (string Property, string Title, bool Visible)[] gridColumns =
        {
            ("Id", "Id", false),
            ("EquipmentId", "Equipment Id", true),
            ("EquipmentName", "Equipment Name", false),
            ("SerialNumber", "Serial Number", false),
            ("ActivityType", "Activity Type", true),
            ("ReferenceNo", "Reference No", false),
            ("Description", "Description", false),
            ("Plant", "Plant", false),
            ("Department", "Department", false),
            ("Location", "Location", false),
            ("VendorName", "Vendor Name", false),
            ("ServiceEngineer", "Service Engineer", false),
            ("ExtraDate1", "Extra Date1", false),
            ("ExtraDate", "Extra Date", false),
            ("Remarks", "Remarks", false),
            ("CreatedBy", "Created By", true),
            ("ActivityDate", "Activity Date", true),
            ("ModifiedBy", "Modified By", false),
            ("ModifiedAt", "Modified At", false),
        };

        /// <summary>
        /// Runs on each oninput event of the search box. It stores the text, sends the grid back to
        /// its first page, then queries the service again and replaces equipmentHistoryCards, which
        /// the grid shows on the next render.
        /// </summary>
        protected async System.Threading.Tasks.Task Search(ChangeEventArgs args)
        {
            // Interpolating args.Value turns a null value into an empty string rather than null.
            search = $"{args.Value}";

            // Resetting the page first means a user on, say, page 3 of the old results does not
            // land past the end of a shorter result.
            await grid0.GoToPage(0);

            // In the filter string, @0 is bound to the first FilterParameters entry, so the one
            // search value is tested against each listed string column. A record matches if any of
            // those columns contains it; for example, "pump" matches a record whose EquipmentName
            // or Remarks contains "pump".
            equipmentHistoryCards = await LANRAVEX_HistoryCardService.GetEquipmentHistoryCards(new Query { Filter = $"i => i.EquipmentId.Contains(@0) || i.EquipmentName.Contains(@0) || i.SerialNumber.Contains(@0) || i.ActivityType.Contains(@0) || i.ReferenceNo.Contains(@0) || i.Description.Contains(@0) || i.Plant.Contains(@0) || i.Department.Contains(@0) || i.Location.Contains(@0) || i.VendorName.Contains(@0) || i.ServiceEngineer.Contains(@0) || i.Remarks.Contains(@0) || i.CreatedBy.Contains(@0) || i.ModifiedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// Loads the initial list with the same filter that Search uses, passing the current search
        /// value, so the grid has data on its first render.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            equipmentHistoryCards = await LANRAVEX_HistoryCardService.GetEquipmentHistoryCards(new Query { Filter = $"i => i.EquipmentId.Contains(@0) || i.EquipmentName.Contains(@0) || i.SerialNumber.Contains(@0) || i.ActivityType.Contains(@0) || i.ReferenceNo.Contains(@0) || i.Description.Contains(@0) || i.Plant.Contains(@0) || i.Department.Contains(@0) || i.Location.Contains(@0) || i.VendorName.Contains(@0) || i.ServiceEngineer.Contains(@0) || i.Remarks.Contains(@0) || i.CreatedBy.Contains(@0) || i.ModifiedBy.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// Opens the add dialog and, once it closes, reloads the grid so a newly saved record can
        /// appear.
        /// </summary>
        protected async System.Threading.Tasks.Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddEquipmentHistoryCard>("Add EquipmentHistoryCard", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Bound to the grid's RowDoubleClick; it passes the clicked record's Id to the edit dialog
        /// as its Id parameter and awaits the dialog closing.
        /// </summary>
        protected async System.Threading.Tasks.Task EditRow(DataGridRowMouseEventArgs<Models.AOL_HistoryCard.EquipmentHistoryCard> args)
        {
            await DialogService.OpenAsync<EditEquipmentHistoryCard>("Edit EquipmentHistoryCard", new Dictionary<string, object> { { "Id", args.Data.Id } }, new DialogOptions { Resizable = false, Draggable = false });
        }

        /// <summary>
        /// Asks for confirmation, deletes by Id, and reloads the grid when the service returns a
        /// non-null result. An exception from the dialog, the delete or the reload is caught and
        /// shown as an error notification instead of escaping to the renderer.
        /// </summary>
        protected async System.Threading.Tasks.Task GridDeleteButtonClick(MouseEventArgs args, Models.AOL_HistoryCard.EquipmentHistoryCard equipmentHistoryCard)
        {
            try
            {
                // Comparing with true treats both a No answer and a dismissed dialog as a cancel.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await LANRAVEX_HistoryCardService.DeleteEquipmentHistoryCard(id:equipmentHistoryCard.Id);
                    // A null result is taken to mean nothing was deleted, so the grid is left as
                    // it is.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
           }
            catch (Exception ex)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = $"Unable to delete EquipmentHistoryCard" });
            }
        }

        /// <summary>
        /// Triggered by the split button and by its Excel item; the export format is Excel
        /// whichever of them is clicked. It snapshots the current result set as a list and returns
        /// early when that list is empty. Otherwise it gets the workbook from the service and hands
        /// it to the browser for download.
        /// </summary>
        protected async System.Threading.Tasks.Task ExportClick(RadzenSplitButtonItem args)
        {
            // A null result set becomes an empty list, so the check below returns before the
            // service is called.
            var equipmentHistoryCardsToExport = equipmentHistoryCards?.ToList() ?? new();
            if (equipmentHistoryCardsToExport == null || !equipmentHistoryCardsToExport.Any()) {
                return;
            }

            var output = await LANRAVEX_HistoryCardService.ExportEquipmentHistoryCardsToExcel(equipmentHistoryCardsToExport);
            // Invokes the global JavaScript function named downloadFile with a file name, the
            // spreadsheet MIME type and the exported content.
            await JSRuntime.InvokeVoidAsync("downloadFile", "EquipmentHistoryCards.xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", output);
        }

        /// <summary>
        /// Builds the markup in code: a page title, then a stack that holds the header row, the
        /// search box and a full-width row with the grid. Sequence numbers restart at zero inside
        /// each RenderFragment because each fragment has its own frame list, and they must stay
        /// fixed per call site for diffing to work.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "EquipmentHistoryCards")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(0);
                stack.AddComponentParameter(1, "AlignItems", AlignItems.Center);
                stack.AddAttribute(2, "ChildContent", (RenderFragment)(BuildHeaderRow));
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(3);
                stack.AddComponentParameter(4, "Placeholder", "Search ...");
                stack.AddComponentParameter(5, "Style", "display: block; width: 100%; border-radius: 20px");
                // Because oninput fires on every keystroke, each typed character triggers a new
                // query.
                stack.AddComponentParameter(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddComponentParameter(7, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(8);
                stack.AddAttribute(9, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(0);
                    // SizeMD 12 lets the grid column span the full row width from medium screens
                    // up.
                    row.AddComponentParameter(1, "SizeMD", (int?)12);
                    row.AddAttribute(2, "ChildContent", (RenderFragment)(BuildGrid));
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds two columns that stack on small screens (Size 12) and sit side by side from
        /// medium up (SizeMD 6). The left column holds the page heading and the right one holds the
        /// right-aligned Export split button with its single Excel item.
        /// </summary>
        private void BuildHeaderRow(RenderTreeBuilder row)
        {
            row.OpenComponent<RadzenColumn>(0);
            row.AddComponentParameter(1, "Size", (int?)12);
            row.AddComponentParameter(2, "SizeMD", (int?)6);
            row.AddAttribute(3, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenText>(0);
                column.AddComponentParameter(1, "Text", "Equipment History Cards");
                column.AddComponentParameter(2, "TextStyle", TextStyle.H5);
                // TagName H1 sets the element used for the heading, while TextStyle H5 sets its
                // visual size.
                column.AddComponentParameter(3, "TagName", TagName.H1);
                column.AddComponentParameter(4, "Style", "margin: 0");
                column.CloseComponent();
            }));
            row.CloseComponent();

            row.OpenComponent<RadzenColumn>(4);
            row.AddComponentParameter(5, "Size", (int?)12);
            row.AddComponentParameter(6, "SizeMD", (int?)6);
            row.AddAttribute(7, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenStack>(0);
                column.AddComponentParameter(1, "Orientation", Orientation.Horizontal);
                column.AddComponentParameter(2, "AlignItems", AlignItems.Center);
                column.AddComponentParameter(3, "JustifyContent", JustifyContent.End);
                column.AddComponentParameter(4, "Gap", "0.5rem");
                column.AddAttribute(5, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<RadzenSplitButton>(0);
                    buttons.AddComponentParameter(1, "Icon", "get_app");
                    buttons.AddComponentParameter(2, "Text", "Export");
                    buttons.AddComponentParameter(3, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                    buttons.AddComponentParameter(4, "Variant", Variant.Flat);
                    buttons.AddComponentParameter(5, "Shade", Shade.Lighter);
                    buttons.AddAttribute(6, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<RadzenSplitButtonItem>(0);
                        items.AddComponentParameter(1, "Text", "Excel");
                        items.AddComponentParameter(2, "Value", "xlsx");
                        items.CloseComponent();
                    }));
                    buttons.CloseComponent();
                }));
                column.CloseComponent();
            }));
            row.CloseComponent();
        }

        /// <summary>
        /// Configures the grid with filtering, sorting and paging, starting at five rows per page,
        /// and binds equipmentHistoryCards as its data. It emits one column per gridColumns entry,
        /// followed by a delete column, and captures the component instance in grid0.
        /// </summary>
        private void BuildGrid(RenderTreeBuilder column)
        {
            column.OpenComponent<RadzenDataGrid<Models.AOL_HistoryCard.EquipmentHistoryCard>>(0);
            column.AddComponentParameter(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            column.AddComponentParameter(2, "ColumnWidth", "200px");
            column.AddComponentParameter(3, "AllowFiltering", true);
            column.AddComponentParameter(4, "AllowPaging", true);
            column.AddComponentParameter(5, "AllowSorting", true);
            column.AddComponentParameter(6, "ShowPagingSummary", true);
            column.AddComponentParameter(7, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            // The field's current value is passed on each render, so replacing
            // equipmentHistoryCards shows up once the component re-renders.
            column.AddComponentParameter(8, "Data", equipmentHistoryCards);
            column.AddComponentParameter(9, "PageSize", 5);
            column.AddComponentParameter(10, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<Models.AOL_HistoryCard.EquipmentHistoryCard>>(this, EditRow));
            column.AddAttribute(11, "Columns", (RenderFragment)(columns =>
            {
                // Every generated column reuses sequence numbers 0 to 3 across iterations, which
                // works because they come from the same call sites in the same order on each
                // render.
                foreach (var gridColumn in gridColumns)
                {
                    columns.OpenComponent<RadzenDataGridColumn<Models.AOL_HistoryCard.EquipmentHistoryCard>>(0);
                    columns.AddComponentParameter(1, "Property", gridColumn.Property);
                    columns.AddComponentParameter(2, "Title", gridColumn.Title);
                    columns.AddComponentParameter(3, "Visible", gridColumn.Visible);
                    columns.CloseComponent();
                }

                // Per-row delete column that starts hidden; its template builds a danger-styled
                // delete button for each record.
                columns.OpenComponent<RadzenDataGridColumn<Models.AOL_HistoryCard.EquipmentHistoryCard>>(4);
                columns.AddComponentParameter(5, "Filterable", false);
                columns.AddComponentParameter(6, "Sortable", false);
                columns.AddComponentParameter(7, "Width", "70px");
                columns.AddComponentParameter(8, "TextAlign", TextAlign.Center);
                columns.AddComponentParameter(9, "Visible", false);
                columns.AddAttribute(10, "Template", (RenderFragment<Models.AOL_HistoryCard.EquipmentHistoryCard>)(equipmentHistoryCard => button =>
                {
                    button.OpenComponent<RadzenButton>(0);
                    button.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Danger);
                    button.AddComponentParameter(2, "Icon", "delete");
                    button.AddComponentParameter(3, "Size", ButtonSize.Medium);
                    button.AddComponentParameter(4, "Shade", Shade.Lighter);
                    button.AddComponentParameter(5, "Variant", Variant.Flat);
                    // The lambda captures this row's record, so the handler deletes the record
                    // whose button was clicked.
                    button.AddComponentParameter(6, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, equipmentHistoryCard)));
                    // Stopping propagation keeps the button's click from also being handled as a
                    // click on the row.
                    button.AddEventStopPropagationAttribute(7, "onclick", true);
                    button.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            // Runs once the grid is rendered and stores the live instance that Search and the
            // reload calls depend on.
            column.AddComponentReferenceCapture(12, value => grid0 = (RadzenDataGrid<Models.AOL_HistoryCard.EquipmentHistoryCard>)value);
            column.CloseComponent();
        }
    }
}
