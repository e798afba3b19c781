/*
 * Shows PR/PO tracking records in a Radzen data grid, narrowed by a status taken from the query
 * string and by a free-text search box. On load, and again on every keystroke in the search box,
 * the page asks the injected service for records using a filter expression string: StatusFilter
 * supplies the status part and Search adds the text match, with the text passed as parameter @0.
 * Each such query is kept in listQuery so that export can combine it with the grid's own column
 * filters. The markup is built by hand in BuildRenderTree, which also captures the grid into
 * grid0. The search, add, delete and export handlers all use grid0, so they assume the grid has
 * already rendered.
 */
using BriviTro.Models.LANRAVEX_PRPO;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Security.Claims;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Without a policy or role, the attribute only requires an authenticated user to open the
    /// /prpo-trackings route.
    /// </summary>
    [Authorize]
    [Route("/prpo-trackings")]
    public class PrpoTrackings : ComponentBase
    {
        /// <summary>
        /// Rows bound to the grid's Data. OnInitializedAsync and Search replace it, and a
        /// successful delete narrows it to a new list without the deleted row.
        /// </summary>
        protected IEnumerable<PrpoTracking> prpoTrackings;

        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it stays null until the grid has
        /// rendered once.
        /// </summary>
        protected RadzenDataGrid<PrpoTracking> grid0;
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
        public AOL_PRPOService AOL_PRPOService { get; set; }
        /// <summary>
        /// Read from the query string, as in /prpo-trackings?filter=popending. StatusFilter is the
        /// only code that reads it.
        /// </summary>
        [Parameter]
        [SupplyParameterFromQuery]
        public string filter { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Latest search box text. It reaches the service only as FilterParameters, never spliced
        /// into the filter string.
        /// </summary>
        protected string search = "";
        /// <summary>
        /// Latest query sent to the service. ExportClick passes it to ListExport.Filter together
        /// with the grid's filter, so exports follow the status and search filters too.
        /// </summary>
        protected Query listQuery;

        /// <summary>
        /// Property names must match PrpoTracking property names, because the grid binds each
        /// column by this string. Array order is the left-to-right column order after the hidden Id
        /// column. Titles are only header text.
        /// </summary>
        private static readonly (string Property, string Title)[] dataColumns = new[]
        {
            ("CostCenter", "Cost Center"),
            ("CostCenterDesc", "Cost Center Desc"),
            ("Wbselement", "WBS Element"),
            ("ProjectName", "Project Name"),
            ("Prnumber", "PR Number"),
            ("Pritem", "PR Item"),
            ("PoitemNo", "PO Item No"),
            ("PurGroup", "PUR Group"),
            ("Ponumber", "PO Number"),
            ("Podate", "PO Date"),
            ("MaterialNo", "Material No"),
            ("TotalValueWithoutTax", "Total Value Without Tax"),
            ("TaxValue", "Tax Value"),
            ("TotalValueWithTax", "Total Value With Tax"),
            ("Pocurrency", "PO Currency"),
            ("TotalValueWithTaxLc", "Total Value With Tax Lc"),
            ("LongText", "Long Text"),
            ("MaterialShortText", "Material Short Text"),
            ("Poquantity", "Poquantity"),
            ("Uom", "Uom"),
            ("UnitRate", "Unit Rate"),
            ("LandedCost", "Landed Cost"),
            ("PobasicValue", "PO Basic Value"),
            ("TrackingNo", "Tracking No"),
            ("Prdate", "PR Date"),
            ("VendorName", "Vendor Name"),
            ("DeliveryDate", "Delivery Date"),
            ("Grdate", "GR Date"),
            ("Grquantity", "GR Quantity"),
            ("Gritem", "GR Item"),
            ("Grnnumber", "Grnnumber"),
            ("InvoiceDate", "Invoice Date"),
            ("InvoiceNo", "Invoice No"),
            ("InvoiceQty", "Invoice Qty"),
            ("InvoiceValue", "Invoice Value"),
            ("Plant", "Plant"),
            ("TotalValueWithoutTaxLc", "Total Value Without Tax Lc"),
            ("PerUnit", "Per Unit"),
            ("VendorNo", "Vendor No"),
            ("BrandName", "Brand Name"),
            ("PrreleaseDate", "PR Release Date"),
            ("Requisitioner", "Requisitioner"),
            ("OrderPriceUnit", "Order Price Unit")
        };

        protected async Task Search(ChangeEventArgs args)
        {
            // Interpolation turns the event's object value into a string.
            search = $"{args.Value}";

            // Going back to the first page before swapping the data means a shorter result is not
            // shown from a page number that may no longer exist.
            await grid0.GoToPage(0);

            // Assigning listQuery inside the call records this exact query for later export.
            prpoTrackings = await AOL_PRPOService.GetPrpoTrackings(listQuery = new Query() { Filter = $@"i => ({StatusFilter()}) && (i.CostCenter.Contains(@0) || i.CostCenterDesc.Contains(@0) || i.Wbselement.Contains(@0) || i.ProjectName.Contains(@0) || i.Prnumber.Contains(@0) || i.PurGroup.Contains(@0) || i.Ponumber.Contains(@0) || i.MaterialNo.Contains(@0) || i.Pocurrency.Contains(@0) || i.LongText.Contains(@0) || i.MaterialShortText.Contains(@0) || i.Uom.Contains(@0) || i.TrackingNo.Contains(@0) || i.VendorName.Contains(@0) || i.Grnnumber.Contains(@0) || i.InvoiceNo.Contains(@0) || i.Plant.Contains(@0) || i.DelIndicator.Contains(@0) || i.VendorNo.Contains(@0) || i.BrandName.Contains(@0) || i.Requisitioner.Contains(@0) || i.OrderPriceUnit.Contains(@0))", FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// Returns predicate text written against the lambda parameter i, which is pasted into the
        /// filter strings in OnInitializedAsync and Search.
        /// </summary>
        private string StatusFilter()
        {
            switch (filter)
            {
                case "prapproved": return "i.PrreleaseDate != null";
                // popending below tests the exact opposite condition, so those two filters split
                // the records between them.
                case "poreleased": return "!string.IsNullOrEmpty(i.Ponumber)";
                case "popending": return "string.IsNullOrEmpty(i.Ponumber)";
                // A missing or unknown filter value gives "true", so no rows are removed by
                // status.
                default: return "true";
            }
        }

        /// <summary>
        /// Runs once and applies only the status predicate, because the search box is empty at this
        /// point. With filter=prapproved, the filter is i =&gt; i.PrreleaseDate != null. The result
        /// is turned into a list with ToList before the grid gets it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            prpoTrackings = (await AOL_PRPOService.GetPrpoTrackings(listQuery = new Query { Filter = $@"i => {StatusFilter()}" })).ToList();
        }


        /// <summary>
        /// Waits until the dialog closes, then reloads the grid. The button that calls this is
        /// rendered with Visible set to false.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddPrpoTracking>("Add PrpoTracking", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Opens when a row is double-clicked and gives the dialog the row's Id as its "Id"
        /// parameter.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<PrpoTracking> args)
        {
            await DialogService.OpenAsync<EditPrpoTracking>("Edit PrpoTracking", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });
        }
        /// <summary>
        /// Goes to the report view route for the clicked row, for example /p-rpo-view/42 for Id 42.
        /// </summary>
        protected void ReportButtonClick(PrpoTracking prpoTracking)
        {
            NavigationManager.NavigateTo($"/p-rpo-view/{prpoTracking.Id}");
        }
        /// <summary>
        /// Confirm returns a nullable bool, so comparing with true treats a dismissed dialog the
        /// same as "no". The row is dropped from the local list only when the service returns a
        /// non-null result, so nothing is fetched again. Any exception from the confirm, the delete
        /// or the reload shows one error notification and leaves the list as it was.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, PrpoTracking prpoTracking)
        {
            try
            {
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_PRPOService.DeletePrpoTracking(prpoTracking.Id);
                    if (deleteResult != null)
                    {
                        prpoTrackings = prpoTrackings.Where(p => p.Id != prpoTracking.Id).ToList();
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = @"Error", Detail = $"Unable to delete PrpoTracking" });
            }
        }
        /// <summary>
        /// A Value of "csv" exports CSV. A Value of "xlsx", or a null item, exports Excel. Both
        /// queries select only the visible columns that have a Property. The hidden Id column and
        /// the two button columns are therefore left out. A dotted path gets an alias:
        /// "Vendor.Name" would become "Vendor.Name as VendorName".
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                await AOL_PRPOService.ExportPrpoTrackingsToCSV(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "PrpoTrackings");
            }

            // The null check makes the split button's main face, which passes no item, export to
            // Excel.
            if (args == null || args.Value == "xlsx")
            {
                await AOL_PRPOService.ExportPrpoTrackingsToExcel(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "PrpoTrackings");
            }
        }

        /// <summary>
        /// Builds the page by hand. Each sequence number is a fixed code position that Blazor uses
        /// to match elements between renders, so it must stay the same from one render to the next.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle sets the browser tab title, which is separate from the visible heading
            // below.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "PrpoTrackings")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddAttribute(6, "AlignItems", AlignItems.Center);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(8);
                    // Full width on small screens and half width from the medium breakpoint up, so
                    // the heading and buttons share one row on wider screens.
                    headerRow.AddAttribute(9, "Size", (int?)12);
                    headerRow.AddAttribute(10, "SizeMD", (int?)6);
                    headerRow.AddAttribute(11, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(12);
                        titleColumn.AddAttribute(13, "Text", "PR / PO Trackings");
                        titleColumn.AddAttribute(14, "TextStyle", TextStyle.H5);
                        titleColumn.AddAttribute(15, "TagName", TagName.H1);
                        titleColumn.AddAttribute(16, "Style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();

                    headerRow.OpenComponent<RadzenColumn>(17);
                    headerRow.AddAttribute(18, "Size", (int?)12);
                    headerRow.AddAttribute(19, "SizeMD", (int?)6);
                    headerRow.AddAttribute(20, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        buttonColumn.OpenComponent<RadzenStack>(21);
                        buttonColumn.AddAttribute(22, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddAttribute(23, "AlignItems", AlignItems.Center);
                        buttonColumn.AddAttribute(24, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddAttribute(25, "Gap", "0.5rem");
                        buttonColumn.AddAttribute(26, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenSplitButton>(27);
                            buttons.AddAttribute(28, "Icon", "get_app");
                            buttons.AddAttribute(29, "Text", "Export");
                            // Both the main button and the Excel and CSV items call ExportClick,
                            // with the chosen item or with null.
                            buttons.AddAttribute(30, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(31, "Variant", Variant.Flat);
                            buttons.AddAttribute(32, "Shade", Shade.Lighter);
                            buttons.AddAttribute(33, "Visible", true);
                            buttons.AddAttribute(34, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(35);
                                items.AddAttribute(36, "Text", "Excel");
                                items.AddAttribute(37, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(38);
                                items.AddAttribute(39, "Text", "CSV");
                                items.AddAttribute(40, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(41);
                            buttons.AddAttribute(42, "Icon", "add_circle_outline");
                            buttons.AddAttribute(43, "Text", "Add");
                            buttons.AddAttribute(44, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddAttribute(45, "Variant", Variant.Flat);
                            // Hidden, so AddButtonClick cannot be reached from this page as
                            // rendered.
                            buttons.AddAttribute(46, "Visible", false);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(47);
                stack.AddAttribute(48, "Placeholder", "Search ...");
                stack.AddAttribute(49, "Style", "display: block; width: 100%; border-radius: 20px");
                // Bound to oninput rather than change, so Search runs on every keystroke and not
                // only when the box loses focus.
                stack.AddAttribute(50, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(51, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(52);
                stack.AddAttribute(53, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(54);
                    gridRow.AddAttribute(55, "SizeMD", (int?)12);
                    gridRow.AddAttribute(56, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        gridColumn.OpenComponent<RadzenDataGrid<PrpoTracking>>(57);
                        gridColumn.AddAttribute(58, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddAttribute(59, "ColumnWidth", "200px");
                        gridColumn.AddAttribute(60, "AllowFiltering", true);
                        gridColumn.AddAttribute(61, "AllowPaging", true);
                        gridColumn.AddAttribute(62, "AllowSorting", true);
                        gridColumn.AddAttribute(63, "ShowPagingSummary", true);
                        gridColumn.AddAttribute(64, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Passes whatever prpoTrackings holds at render time. Replacing the field
                        // and re-rendering swaps the grid's rows.
                        gridColumn.AddAttribute(65, "Data", prpoTrackings);
                        gridColumn.AddAttribute(66, "PageSize", 5);
                        // A row double-click opens the edit dialog. The button cells stop their
                        // clicks from reaching the row.
                        gridColumn.AddAttribute(105, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<PrpoTracking>>(this, EditRow));
                        gridColumn.AddAttribute(67, "Columns", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<RadzenDataGridColumn<PrpoTracking>>(68);
                            columns.AddAttribute(69, "Title", "View/Print");
                            columns.AddAttribute(70, "Filterable", false);
                            columns.AddAttribute(71, "Sortable", false);
                            columns.AddAttribute(72, "Width", "100px");
                            columns.AddAttribute(73, "TextAlign", TextAlign.Center);
                            // The template lambda captures each row, so its print button opens the
                            // report for that row.
                            columns.AddAttribute(74, "Template", (RenderFragment<PrpoTracking>)(prpoTracking => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(75);
                                cell.AddAttribute(76, "ButtonStyle", ButtonStyle.Primary);
                                cell.AddAttribute(77, "Icon", "print");
                                cell.AddAttribute(78, "Size", ButtonSize.Medium);
                                cell.AddAttribute(79, "Shade", Shade.Lighter);
                                cell.AddAttribute(80, "Variant", Variant.Flat);
                                cell.AddAttribute(81, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, new Action<MouseEventArgs>(args => ReportButtonClick(prpoTracking))));
                                // Keeps the button's click from bubbling up to the row, so the
                                // row's own click handling does not also run.
                                cell.AddEventStopPropagationAttribute(82, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<PrpoTracking>>(83);
                            // Bound to Id but hidden, so it is neither shown nor included in
                            // exports.
                            columns.AddAttribute(84, "Property", "Id");
                            columns.AddAttribute(85, "Title", "Id");
                            columns.AddAttribute(86, "Visible", false);
                            columns.CloseComponent();

                            // Adds one bound column per dataColumns entry. Every pass reuses the
                            // same sequence numbers, which Blazor allows inside a loop.
                            foreach (var dataColumn in dataColumns)
                            {
                                columns.OpenComponent<RadzenDataGridColumn<PrpoTracking>>(87);
                                columns.AddAttribute(88, "Property", dataColumn.Property);
                                columns.AddAttribute(89, "Title", dataColumn.Title);
                                columns.CloseComponent();
                            }

                            columns.OpenComponent<RadzenDataGridColumn<PrpoTracking>>(90);
                            columns.AddAttribute(91, "Filterable", false);
                            columns.AddAttribute(92, "Sortable", false);
                            columns.AddAttribute(93, "Width", "70px");
                            columns.AddAttribute(94, "TextAlign", TextAlign.Center);
                            columns.AddAttribute(95, "Template", (RenderFragment<PrpoTracking>)(prpoTracking => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(96);
                                cell.AddAttribute(97, "ButtonStyle", ButtonStyle.Danger);
                                cell.AddAttribute(98, "Icon", "delete");
                                cell.AddAttribute(99, "Size", ButtonSize.Medium);
                                cell.AddAttribute(100, "Shade", Shade.Lighter);
                                cell.AddAttribute(101, "Variant", Variant.Flat);
                                // The delete button calls GridDeleteButtonClick with the row
                                // captured by this template.
                                cell.AddAttribute(102, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(args => GridDeleteButtonClick(args, prpoTracking))));
                                cell.AddEventStopPropagationAttribute(103, "onclick", true);
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the rendered grid in grid0 so that Search, AddButtonClick,
                        // GridDeleteButtonClick and ExportClick can page, reload and read its
                        // query and columns.
                        gridColumn.AddComponentReferenceCapture(104, value => grid0 = (RadzenDataGrid<PrpoTracking>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
