/*
 * Blazor page, written in C# rather than markup, that lists static switch checklist records from
 * the injected checklist service in a Radzen data grid. The field staticSwitchChecklists holds the
 * current result set. It is loaded on init with the search filter and replaced by Search and
 * ShowPending. The grid and the PDF export both read it. grid0 is set by a component reference
 * capture in BuildGrid, so the handlers that page or reload it run only after the grid has
 * rendered. Add and edit open dialog components, while delete asks for confirmation, calls the
 * service and reloads the grid, or shows an error notification if anything throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;
using System.Security.Claims;
using BriviTro.Data;
using System.Net.Http;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using BriviTro.Models.LANRAVEX_Checklist;
using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using System.IO;
namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/static-switch-checklists")]
    public class StaticSwitchChecklists : ComponentBase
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
        /// Every data query, delete and PDF build on this page goes through this service.
        /// </summary>
        [Inject]
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        protected string search = "";
        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolating args.Value turns a null value into an empty string, so the filter
            // parameter is never null.
            search = $"{args.Value}";

            // The grid goes back to the first page before the narrower result arrives. With 10
            // rows per page on page 4, a search leaving 3 rows would otherwise show an empty page.
            await grid0.GoToPage(0);

            staticSwitchChecklists = await AOL_ChecklistService.GetStaticSwitchChecklists(new Query { Filter = $@"i => i.ChecklistId.Contains(@0) || i.Frequency.Contains(@0) || i.TimeSlot.Contains(@0) || i.EquipmentName.Contains(@0) || i.Location.Contains(@0) || i.Input1Status.Contains(@0) || i.Input2Status.Contains(@0) || i.OutputSource.Contains(@0) || i.Remark.Contains(@0) || i.TechnicianName.Contains(@0) || i.ReviewedName.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// Replaced wholesale by each query. BuildGrid binds it as the grid's Data, and ExportClick
        /// reads it as the export source.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist> staticSwitchChecklists;

        /// <summary>
        /// Assigned by AddComponentReferenceCapture in BuildGrid and null until the grid first
        /// renders.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist> grid0;
        /// <summary>
        /// Loads the first page of data with the same OR filter as Search, using the current search
        /// text.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            staticSwitchChecklists = await AOL_ChecklistService.GetStaticSwitchChecklists(new Query { Filter = $@"i => i.ChecklistId.Contains(@0) || i.Frequency.Contains(@0) || i.TimeSlot.Contains(@0) || i.EquipmentName.Contains(@0) || i.Location.Contains(@0) || i.Input1Status.Contains(@0) || i.Input2Status.Contains(@0) || i.OutputSource.Contains(@0) || i.Remark.Contains(@0) || i.TechnicianName.Contains(@0) || i.ReviewedName.Contains(@0)", FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// Replaces the list with rows whose Remark equals "Pending" exactly, ignoring whatever is
        /// in the search box. The next keystroke there replaces this result again.
        /// </summary>
        protected async Task ShowPending()
        {
            staticSwitchChecklists = await AOL_ChecklistService.GetStaticSwitchChecklists(new Query { Filter = "i => i.Remark == \"Pending\"" });
            await grid0.GoToPage(0);
        }

        /// <summary>
        /// Waits until the add dialog closes, whatever it returns, then reloads the grid. The list
        /// field itself is not re-queried here.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {

            await DialogService.OpenAsync<AddStaticSwitchChecklist>("Add StaticSwitchChecklist", null, new DialogOptions() { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Wired to RowDoubleClick and passes the row's Id as the dialog's Id parameter. The dialog
        /// result is stored but not used, and the grid is not reloaded afterwards.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist> args)
        {

            var dialogResult = await DialogService.OpenAsync<EditStaticSwitchChecklist>("Edit StaticSwitchChecklist", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions() { Resizable = false, Draggable = false });
        }
        /// <summary>
        /// Confirm returns a nullable bool, so comparing with true treats a dismissed dialog (null)
        /// the same as a no. The grid reloads only when the service returns a non-null result. An
        /// exception from the confirm, the delete or the reload all lead to the same generic
        /// notification, and the exception itself is discarded.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist staticSwitchChecklist)
        {
            try
            {
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_ChecklistService.DeleteStaticSwitchChecklist(id:staticSwitchChecklist.Id);

                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage
                {
                    Severity = NotificationSeverity.Error,
                    Summary = $"Error",
                    Detail = $"Unable to delete StaticSwitchChecklist"
                });
            }
        }

        /// <summary>
        /// Exports the in-memory list, so the PDF reflects the last search or Pending query, not
        /// the grid's current page or column filters. A null or empty list exits early with nothing
        /// downloaded.
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            var records = staticSwitchChecklists?.ToList();
            if (records == null || !records.Any()) return;

            // Only the item whose Value is "pdf" triggers an export. A null item, which the ?.
            // allows, does nothing.
            if (args?.Value == "pdf")
            {
                var pdfBytes = AOL_ChecklistService.ExportStaticSwitchChecklistsToPDF(records);
                // The bytes are Base64-encoded so they can cross JS interop as a string.
                var pdfBase64 = Convert.ToBase64String(pdfBytes);
                // Calls a browser-global function by name with the file name and the data. The
                // call throws at runtime if no function of that name is defined on the page.
                await JSRuntime.InvokeVoidAsync("downloadFileFromBase64",
                    "StaticSwitchChecklistReport.pdf", pdfBase64);
            }
        }

        /// <summary>
        /// Builds the page by hand. Each sequence number is a fixed literal at its call site so
        /// Blazor's diff can match frames between renders. Helpers restart at 0 because each one
        /// runs as a separate child-content fragment.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "StaticSwitchChecklists")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)BuildHeader);
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(8);
                stack.AddAttribute(9, "Placeholder", "Search ...");
                stack.AddAttribute(10, "Style", "display: block; width: 100%; border-radius: 20px");
                // Uses oninput rather than onchange, so every keystroke triggers a new service
                // query through Search.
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

        /// <summary>
        /// Splits the header row into a title column and a toolbar column. Each is full width on
        /// small screens (Size 12) and half width from medium up (SizeMD 6).
        /// </summary>
        private void BuildHeader(RenderTreeBuilder row)
        {
            row.OpenComponent<RadzenColumn>(0);
            row.AddAttribute(1, "Size", (int?)12);
            row.AddAttribute(2, "SizeMD", (int?)6);
            row.AddAttribute(3, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenText>(4);
                column.AddAttribute(5, "Text", "Static Switch Checklists");
                column.AddAttribute(6, "TextStyle", TextStyle.H5);
                column.AddAttribute(7, "TagName", TagName.H1);
                column.AddAttribute(8, "Style", "margin: 0");
                column.CloseComponent();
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
                column.AddAttribute(18, "ChildContent", (RenderFragment)BuildToolbar);
                column.CloseComponent();
            }));
            row.CloseComponent();
        }

        /// <summary>
        /// The split button has a single item, and its Value "pdf" is the string ExportClick
        /// checks. The Pending and Add buttons route to ShowPending and AddButtonClick.
        /// </summary>
        private void BuildToolbar(RenderTreeBuilder toolbar)
        {
            toolbar.OpenComponent<RadzenSplitButton>(0);
            toolbar.AddAttribute(1, "Icon", "get_app");
            toolbar.AddAttribute(2, "Text", "Export");
            toolbar.AddAttribute(3, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
            toolbar.AddAttribute(4, "Variant", Variant.Flat);
            toolbar.AddAttribute(5, "Shade", Shade.Lighter);
            toolbar.AddAttribute(6, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<RadzenSplitButtonItem>(7);
                items.AddAttribute(8, "Text", "PDF");
                items.AddAttribute(9, "Value", "pdf");
                items.CloseComponent();
            }));
            toolbar.CloseComponent();

            toolbar.OpenComponent<RadzenButton>(10);
            toolbar.AddAttribute(11, "Icon", "work_history");
            toolbar.AddAttribute(12, "Text", "Pending");
            toolbar.AddAttribute(13, "Variant", Variant.Flat);
            toolbar.AddAttribute(14, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPending));
            toolbar.CloseComponent();

            toolbar.OpenComponent<RadzenButton>(15);
            toolbar.AddAttribute(16, "Icon", "add_circle_outline");
            toolbar.AddAttribute(17, "Text", "Add");
            toolbar.AddAttribute(18, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
            toolbar.AddAttribute(19, "Variant", Variant.Flat);
            toolbar.CloseComponent();
        }

        /// <summary>
        /// Data points at the field, so whenever a handler replaces the list and the page
        /// re-renders, the grid gets the new rows. The capture at the end is what fills grid0.
        /// </summary>
        private void BuildGrid(RenderTreeBuilder column)
        {
            column.OpenComponent<RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist>>(0);
            column.AddAttribute(1, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
            column.AddAttribute(2, "ColumnWidth", "200px");
            column.AddAttribute(3, "AllowFiltering", true);
            column.AddAttribute(4, "AllowPaging", true);
            column.AddAttribute(5, "AllowSorting", true);
            column.AddAttribute(6, "ShowPagingSummary", true);
            column.AddAttribute(7, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
            column.AddAttribute(8, "Data", staticSwitchChecklists);
            column.AddAttribute(9, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist>>(this, EditRow));
            column.AddAttribute(10, "Columns", (RenderFragment)BuildColumns);
            column.AddComponentReferenceCapture(11, value => grid0 = (RadzenDataGrid<BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist>)value);
            column.CloseComponent();
        }

        /// <summary>
        /// Id, ChecklistId, ChecklistDate, Frequency and TimeSlot are bound but hidden. The rest
        /// are visible. The last column is a non-sortable, non-filterable delete button.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder columns)
        {
            AddColumn(columns, "Id", "Id", false);
            AddColumn(columns, "ChecklistId", "Checklist Id", false);
            AddColumn(columns, "ChecklistDate", "Checklist Date", false);
            AddColumn(columns, "Frequency", "Frequency", false);
            AddColumn(columns, "TimeSlot", "Time Slot", false);
            AddColumn(columns, "EquipmentName", "Equipment Name", true);
            AddColumn(columns, "Location", "Location", true);
            AddColumn(columns, "Input1Status", "Input1 Status", true);
            AddColumn(columns, "Input2Status", "Input2 Status", true);
            AddColumn(columns, "OutputSource", "Output Source", true);
            AddColumn(columns, "Remark", "Remark", true);
            AddColumn(columns, "TechnicianName", "Technician Name", true);
            AddColumn(columns, "TechnicianDateTime", "Technician Date Time", true);
            AddColumn(columns, "ReviewedName", "Reviewed Name", true);
            AddColumn(columns, "ReviewedDateTime", "Reviewed Date Time", true);

            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist>>(10);
            columns.AddAttribute(11, "Filterable", false);
            columns.AddAttribute(12, "Sortable", false);
            columns.AddAttribute(13, "Width", "70px");
            columns.AddAttribute(14, "TextAlign", TextAlign.Center);
            columns.AddAttribute(15, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist>)(staticSwitchChecklist => button =>
            {
                button.OpenComponent<RadzenButton>(16);
                button.AddAttribute(17, "ButtonStyle", ButtonStyle.Danger);
                button.AddAttribute(18, "Icon", "delete");
                button.AddAttribute(19, "Size", ButtonSize.Medium);
                button.AddAttribute(20, "Shade", Shade.Lighter);
                button.AddAttribute(21, "Variant", Variant.Flat);
                // The lambda captures this row's record, so each button deletes its own record.
                button.AddAttribute(22, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, staticSwitchChecklist)));
                // Stops the click from propagating to the grid row's own handlers.
                button.AddEventStopPropagationAttribute(23, "onclick", true);
                button.CloseComponent();
            }));
            columns.CloseComponent();
        }

        /// <summary>
        /// The property name is a string, so it must match a StaticSwitchChecklist property name
        /// exactly. Visible is written only when false, leaving other columns at the grid's
        /// default.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder columns, string property, string title, bool visible)
        {
            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist>>(0);
            columns.AddAttribute(1, "Property", property);
            columns.AddAttribute(2, "Title", title);
            if (!visible)
            {
                columns.AddAttribute(3, "Visible", false);
            }
            columns.CloseComponent();
        }

    }
}
