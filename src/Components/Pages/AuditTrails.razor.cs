/*
 * Renders an authorized page at /audit-trails that loads audit-trail records through
 * Audit_TrailService and shows them in a Radzen data grid with a title, an export split button and
 * a search box. OnInitializedAsync and Search both send a query whose filter string checks twelve
 * text fields against one parameter, and the query they send is stored in listQuery. ExportClick
 * passes that stored query together with the grid's own filter and sort to the export methods. The
 * grid instance is captured into grid0 while rendering. Search, AddButtonClick,
 * GridDeleteButtonClick and ExportClick call through grid0, so they rely on the grid having
 * rendered first.
 */
using System.Net.Http.Json;
using BriviTro.Models.Audit_Trail;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Authorize applies ASP.NET Core authorization to the page, and Route maps it to /audit-trails
    /// because this class builds its markup in code rather than in a .razor template.
    /// </summary>
    [Authorize]
    [Route("/audit-trails")]
    public class AuditTrails : ComponentBase
    {
        /// <summary>
        /// Holds the result of the most recent load and is passed as the grid's Data on each
        /// render. It is null until OnInitializedAsync finishes, so the first render can give the
        /// grid null data.
        /// </summary>
        protected IEnumerable<BriviTro.Models.Audit_Trail.AuditTrail> auditTrails;

        /// <summary>
        /// Assigned by the component reference capture inside BuildRenderTree, so it stays null
        /// until the grid has rendered once.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.Audit_Trail.AuditTrail> grid0;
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
        /// Source of every data operation on the page: loading, deleting, and the CSV and Excel
        /// exports.
        /// </summary>
        [Inject]
        public Audit_TrailService Audit_TrailService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// The last text typed in the search box. It starts empty and is the only FilterParameters
        /// value used by OnInitializedAsync and Search.
        /// </summary>
        protected string search = "";
        /// <summary>
        /// The last query sent to GetAuditTrails, kept so ExportClick can use the same search
        /// filter as the list on screen.
        /// </summary>
        protected Query listQuery;

        /// <summary>
        /// Bound to the text box's oninput, so this runs on every keystroke and sends a new query
        /// each time.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            // String interpolation turns a null Value into an empty string rather than storing
            // null.
            search = $"{args.Value}";
            // Moves the grid back to the first page before the new results arrive, so the pager
            // does not stay on a page number taken from the previous result set.
            await grid0.GoToPage(0);

            // The assignment inside the argument stores the new query in listQuery while sending
            // it. All twelve Contains checks refer to @0, which is bound to the single
            // FilterParameters entry, search.
            auditTrails = await Audit_TrailService.GetAuditTrails(listQuery = new Query { Filter = $@"i => i.EntryId.Contains(@0) || i.ActionType.Contains(@0) || i.FieldName.Contains(@0) || i.OldValue.Contains(@0) || i.NewValue.Contains(@0) || i.ChangedBy.Contains(@0) || i.UserRole.Contains(@0) || i.ElectronicSignature.Contains(@0) || i.ReasonForChange.Contains(@0) || i.SystemName.Contains(@0) || i.MachineName.Contains(@0) || i.IpAddress.Contains(@0)", FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// Runs the same filter as Search once on page load, using the initial value of search.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            auditTrails = await Audit_TrailService.GetAuditTrails(listQuery = new Query { Filter = $@"i => i.EntryId.Contains(@0) || i.ActionType.Contains(@0) || i.FieldName.Contains(@0) || i.OldValue.Contains(@0) || i.NewValue.Contains(@0) || i.ChangedBy.Contains(@0) || i.UserRole.Contains(@0) || i.ElectronicSignature.Contains(@0) || i.ReasonForChange.Contains(@0) || i.SystemName.Contains(@0) || i.MachineName.Contains(@0) || i.IpAddress.Contains(@0)", FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// OpenAsync finishes only when the dialog closes, so the reload that follows shows any
        /// record added in the dialog.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddAuditTrail>("Add AuditTrail", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Wired to the grid's RowDoubleClick. It opens EditAuditTrail with the clicked row's Id as
        /// its "Id" parameter.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.Audit_Trail.AuditTrail> args)
        {
            await DialogService.OpenAsync<EditAuditTrail>("Edit AuditTrail", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.Audit_Trail.AuditTrail auditTrail)
        {
            // An exception from the confirmation, the delete or the reload all lead to the same
            // generic error notification. The exception itself is discarded.
            try
            {
                // Confirm returns a nullable bool, so comparing with true treats a dismissed
                // dialog (null) the same as No.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await Audit_TrailService.DeleteAuditTrail(id: auditTrail.Id);
                    // A null result from DeleteAuditTrail leaves the grid as it is; only a
                    // non-null result triggers a reload.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = $"Error", Detail = $"Unable to delete AuditTrail" });
            }
        }

        /// <summary>
        /// Picks the format from the clicked item's Value. Clicking the main part of the split
        /// button passes a null item, which fails the "csv" test and passes the Excel test. The
        /// only item rendered has Value "xlsx".
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // Combines the grid's column filter with the stored search query through
                // ListExport.Filter. It exports only visible columns that have a Property. A
                // dotted path is aliased without dots, so "Customer.Name" becomes "Customer.Name
                // as CustomerName", while "EntryId" stays as it is.
                await Audit_TrailService.ExportAuditTrailsToCSV(new Query()
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "AuditTrails");
            }

            if (args == null || args.Value == "xlsx")
            {
                await Audit_TrailService.ExportAuditTrailsToExcel(new Query()
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "AuditTrails");
            }
        }

        /// <summary>
        /// Builds by hand the markup a .razor file would produce: a page title, then a stack
        /// holding a header row, the search box and the grid row. Each sequence number is a
        /// constant tied to one position in this code, which Blazor's diffing depends on, so
        /// reordering or reusing numbers changes how updates are matched.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "AuditTrails")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(6);
                stack.AddAttribute(7, "AlignItems", AlignItems.Center);
                stack.AddAttribute(8, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(9);
                    row.AddAttribute(10, "Size", (int?)12);
                    row.AddAttribute(11, "SizeMD", (int?)6);
                    row.AddAttribute(12, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenText>(13);
                        column.AddAttribute(14, "Text", "Audit Trails");
                        column.AddAttribute(15, "TextStyle", TextStyle.H5);
                        column.AddAttribute(16, "TagName", TagName.H1);
                        column.AddAttribute(17, "Style", "margin: 0");
                        column.CloseComponent();
                    }));
                    row.CloseComponent();

                    row.OpenComponent<RadzenColumn>(19);
                    row.AddAttribute(20, "Size", (int?)12);
                    row.AddAttribute(21, "SizeMD", (int?)6);
                    row.AddAttribute(22, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenStack>(23);
                        column.AddAttribute(24, "Orientation", Orientation.Horizontal);
                        column.AddAttribute(25, "AlignItems", AlignItems.Center);
                        column.AddAttribute(26, "JustifyContent", JustifyContent.End);
                        column.AddAttribute(27, "Gap", "0.5rem");
                        column.AddAttribute(28, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenSplitButton>(29);
                            buttons.AddAttribute(30, "Icon", "get_app");
                            buttons.AddAttribute(31, "Text", "Export");
                            // Binds the split button's item click to ExportClick.
                            buttons.AddAttribute(32, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(33, "Variant", Variant.Flat);
                            buttons.AddAttribute(34, "Shade", Shade.Lighter);
                            buttons.AddAttribute(35, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(36);
                                items.AddAttribute(37, "Text", "Excel");
                                items.AddAttribute(38, "Value", "xlsx");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(40);
                stack.AddAttribute(41, "Placeholder", "Search ...");
                stack.AddAttribute(42, "Style", "display: block; width: 100%; border-radius: 20px");
                // oninput fires on every keystroke, unlike onchange, so the list filters while the
                // user types.
                stack.AddAttribute(43, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(44, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(46);
                stack.AddAttribute(47, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(48);
                    row.AddAttribute(49, "SizeMD", (int?)12);
                    row.AddAttribute(50, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenDataGrid<AuditTrail>>(51);
                        column.AddAttribute(52, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        column.AddAttribute(53, "ColumnWidth", "200px");
                        column.AddAttribute(54, "AllowFiltering", true);
                        column.AddAttribute(55, "AllowPaging", true);
                        column.AddAttribute(56, "AllowSorting", true);
                        column.AddAttribute(57, "ShowPagingSummary", true);
                        // The grid starts with 5 rows per page, and the pager offers 5, 10, 20 or
                        // 30.
                        column.AddAttribute(58, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Reads the field at render time. After Search assigns a new list, the
                        // next render hands that list to the grid.
                        column.AddAttribute(59, "Data", auditTrails);
                        column.AddAttribute(60, "PageSize", 5);
                        column.AddAttribute(61, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<AuditTrail>>(this, EditRow));
                        column.AddAttribute(62, "Columns", (RenderFragment)(columns =>
                        {
                            // Columns passed false are still created but hidden, so they appear in
                            // ColumnsCollection and GetVisible filters them out of exports.
                            AddGridColumn(columns, 63, "Id", "Id", false, null);
                            AddGridColumn(columns, 68, "EntryId", "Entry Id", true, "300px");
                            AddGridColumn(columns, 73, "SystemName", "System Name", true, null);
                            AddGridColumn(columns, 77, "ActionType", "Action Type", true, null);
                            AddGridColumn(columns, 81, "FieldName", "Field Name", true, null);
                            AddGridColumn(columns, 85, "OldValue", "Old Value", true, null);
                            AddGridColumn(columns, 89, "NewValue", "New Value", true, null);
                            AddGridColumn(columns, 93, "ChangedBy", "Changed By", true, null);
                            AddGridColumn(columns, 97, "UserRole", "User Role", false, null);
                            AddGridColumn(columns, 102, "ElectronicSignature", "Electronic Signature", false, null);
                            AddGridColumn(columns, 107, "ReasonForChange", "Reason For Change", false, null);
                            AddGridColumn(columns, 112, "SystemName", "System Name", false, null);
                            AddGridColumn(columns, 117, "MachineName", "Machine Name", false, null);
                            AddGridColumn(columns, 122, "IpAddress", "Ip Address", false, null);
                            AddGridColumn(columns, 127, "EventTimestamp", "Event Timestamp", true, null);

                            // Template column holding a delete button for each row. It is not
                            // filterable or sortable and is set to Visible false.
                            columns.OpenComponent<RadzenDataGridColumn<AuditTrail>>(131);
                            columns.AddAttribute(132, "Filterable", false);
                            columns.AddAttribute(133, "Sortable", false);
                            columns.AddAttribute(134, "Width", "70px");
                            columns.AddAttribute(135, "TextAlign", TextAlign.Center);
                            columns.AddAttribute(136, "Visible", false);
                            columns.AddAttribute(137, "Template", (RenderFragment<AuditTrail>)(auditTrail => button =>
                            {
                                button.OpenComponent<RadzenButton>(138);
                                button.AddAttribute(139, "ButtonStyle", ButtonStyle.Danger);
                                button.AddAttribute(140, "Icon", "delete");
                                button.AddAttribute(141, "Size", ButtonSize.Medium);
                                button.AddAttribute(142, "Shade", Shade.Lighter);
                                button.AddAttribute(143, "Variant", Variant.Flat);
                                // The lambda captures the row's auditTrail, so each button deletes
                                // its own record.
                                button.AddAttribute(144, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, auditTrail)));
                                // Stops the click from bubbling to the row, so pressing delete
                                // does not also set off row click handlers.
                                button.AddEventStopPropagationAttribute(145, "onclick", true);
                                button.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the rendered grid instance in grid0 for the handlers above.
                        column.AddComponentReferenceCapture(146, value => grid0 = (RadzenDataGrid<AuditTrail>)value);
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one grid column using sequence numbers from sequence to sequence + 4. The Visible
        /// attribute is added only when visible is false, and Width only when width is not null.
        /// For example, (68, "EntryId", "Entry Id", true, "300px") writes Property at 69, Title at
        /// 70 and Width at 72, with no Visible attribute.
        /// </summary>
        private static void AddGridColumn(RenderTreeBuilder columns, int sequence, string property, string title, bool visible, string width)
        {
            columns.OpenComponent<RadzenDataGridColumn<AuditTrail>>(sequence);
            columns.AddAttribute(sequence + 1, "Property", property);
            columns.AddAttribute(sequence + 2, "Title", title);
            if (!visible)
            {
                columns.AddAttribute(sequence + 3, "Visible", false);
            }
            if (width != null)
            {
                columns.AddAttribute(sequence + 4, "Width", width);
            }
            columns.CloseComponent();
        }
    }
}
