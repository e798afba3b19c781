/*
 * A Blazor page for signed-in users that lists certificate records in a Radzen data grid, with the
 * whole markup built by hand in BuildRenderTree. On start-up, and again on every keystroke in the
 * search box, it asks the injected certificate service for rows matching the search text in any of
 * nine string columns, and keeps that query in listQuery. Upload opens an add dialog and then
 * reloads the grid, and a row double-click opens an edit dialog. Delete asks for confirmation
 * before calling the service. Export builds a query from the grid's current filter, sort and
 * visible columns. Several handlers use grid0, which is only set once the grid has rendered.
 */
using BriviTro.Models.LANRAVEX_Certificate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// The attribute only requires an authenticated user. The delete button is further limited by
    /// role through the AuthorizeView inside the grid.
    /// </summary>
    [Authorize]
    [Route("/certificates")]
    public class Certificates : ComponentBase
    {
        /// <summary>
        /// Used only by ViewDocumentsFile, which calls the browser's open function.
        /// </summary>
        [Inject] protected IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// Turns the relative file API path into an absolute URL before it is handed to the
        /// browser.
        /// </summary>
        [Inject] protected NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Opens the add and edit dialogs and shows the delete confirmation.
        /// </summary>
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected TooltipService TooltipService { get; set; }
        [Inject] protected ContextMenuService ContextMenuService { get; set; }
        /// <summary>
        /// Shows the error message when a delete attempt throws.
        /// </summary>
        [Inject] protected NotificationService NotificationService { get; set; }

        /// <summary>
        /// Provides the list query, the delete call and both export calls used by this page.
        /// </summary>
        [Inject] public LANRAVEX_CertificateService AOL_CertificateService { get; set; }
        [Inject] protected SecurityService Security { get; set; }


        /// <summary>
        /// This is the sequence bound to the grid's Data parameter. OnInitializedAsync and Search
        /// replace it, and the grid shows the new rows on the next render.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Certificate.Certificate> certificates;
        /// <summary>
        /// Stays null until the reference capture in BuildRenderTree runs after the grid first
        /// renders.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Certificate.Certificate> grid0;
        protected string search = "";
        /// <summary>
        /// The last query used to load certificates. ExportClick passes it to ListExport.Filter
        /// together with the grid's own column filter, so an export reflects the search text as
        /// well.
        /// </summary>
        protected Query listQuery;

        /// <summary>
        /// Runs on each input event of the search box. It stores the text, moves the grid back to
        /// its first page, and then reloads the data with the same nine-column filter used at
        /// start-up.
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            // The event value is an object. String interpolation converts it to text without
            // throwing when it is null.
            search = $"{args.Value}";

            // Resetting to page 0 before the data is replaced means the new result is shown from
            // its first page, instead of keeping a page index taken from the old result.
            await grid0.GoToPage(0);

            // The filter is a Dynamic LINQ string in which @0 is bound to FilterParameters[0]. A
            // row matches when any one of the nine columns contains the search text; for example,
            // typing "cal" keeps a row whose Title contains "cal" even if its other columns do
            // not. The assignment inside the call also saves the query in listQuery for export.
            certificates = await AOL_CertificateService.GetCertificates(listQuery = new Query { Filter = @$"i => i.CertificateId.Contains(@0) || i.EquipmentId.Contains(@0) || i.InstrumentId.Contains(@0) || i.Title.Contains(@0) || i.DocumentType.Contains(@0) || i.DocumentName.Contains(@0) || i.Status.Contains(@0) || i.UploadedBy.Contains(@0) || i.Remarks.Contains(@0)" , FilterParameters = new object[] { search } });
        }

        /// <summary>
        /// Loads the first list with the same filter as Search, using the current value of search.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            certificates = await AOL_CertificateService.GetCertificates(listQuery = new Query { Filter = $@"i => i.CertificateId.Contains(@0) || i.EquipmentId.Contains(@0) || i.InstrumentId.Contains(@0) || i.Title.Contains(@0) || i.DocumentType.Contains(@0) || i.DocumentName.Contains(@0) || i.Status.Contains(@0) || i.UploadedBy.Contains(@0) || i.Remarks.Contains(@0)", FilterParameters = new object[] { search } });
        }
        /// <summary>
        /// Waits until the AddCertificate dialog closes, and only then reloads the grid so the new
        /// record can appear. The null argument means the dialog gets no parameters.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddCertificate>("Add Certificate", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Fired by a row double-click. The clicked row's Id is passed to EditCertificate as its
        /// "Id" parameter.
        /// </summary>
        protected async Task EditRow(Radzen.DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Certificate.Certificate> args)
        {
            await DialogService.OpenAsync<EditCertificate>("Edit Certificate", new Dictionary<string, object> { { "Id", args.Data.Id } }, new DialogOptions { Resizable = false, Draggable = false });
        }
        /// <summary>
        /// Handles the row delete button. Confirmation, deletion and reload all sit inside one try
        /// block, so a failure in any of them ends in the same error notification.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.LANRAVEX_Certificate.Certificate certificate)
        {
            try
            {
                // Confirm returns a nullable bool. Comparing with true means a dismissed dialog
                // (null) is treated the same as "No".
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_CertificateService.DeleteCertificate(id: certificate.Id);
                    // The grid is reloaded only when the service returns a non-null result. A null
                    // result leaves the grid as it is.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                // The exception is discarded. The user only sees a generic error summary and
                // detail.
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to delete Certificate" });
            }
        }
     
        /// <summary>
        /// args is the split-button item that was chosen, or null when the main part of the button
        /// was clicked. Both ifs are tested on every call. "csv" exports CSV, while null or "xlsx"
        /// exports Excel, so a plain click on Export produces an Excel file.
        /// </summary>
        protected async Task ExportClick(Radzen.Blazor.RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                // Select lists only the visible columns that have a Property. A dotted path gets
                // an alias without dots; for example, "Equipment.Name" becomes "Equipment.Name as
                // EquipmentName". Hidden columns such as Id and Status are left out, and so are
                // the View File and delete columns, which have no Property.
                await AOL_CertificateService.ExportCertificatesToCSV(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "Certificates");
            }

            // This is a separate if, not an else, so the "csv" value never reaches it. A null args
            // value does reach it and falls through to Excel.
            if (args == null || args.Value == "xlsx")
            {
                // Builds the same filter, order and column selection as the CSV branch but calls
                // the Excel export.
                await AOL_CertificateService.ExportCertificatesToExcel(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "Certificates");
            }
        }

        /// <summary>
        /// Resolves the path against the app's base URI, giving a URL ending in
        /// "api/upload/certificate-file/42" for id 42. It then calls the browser's open with
        /// "_blank" so the file opens in a new tab.
        /// </summary>
        private async Task ViewDocumentsFile(int id)
        {
            var fileUrl = NavigationManager.ToAbsoluteUri($"api/upload/certificate-file/{id}").ToString();

            await JSRuntime.InvokeVoidAsync("open", fileUrl, "_blank");
        }

        /// <summary>
        /// Builds the render tree by hand. Each call site uses its own constant sequence number,
        /// which the renderer uses to match frames between renders. The numbers do not have to
        /// follow source order (the export button's 122 to 134 come before 27), but each must stay
        /// fixed and unique.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the browser tab title through PageTitle.
            builder.OpenComponent<PageTitle>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Certificates")));
            builder.CloseComponent();

            // The outer stack holds the header row, the search box and the grid row, in that
            // order.
            builder.OpenComponent<RadzenStack>(3);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(5);
                stack.AddComponentParameter(6, "AlignItems", AlignItems.Center);
                stack.AddComponentParameter(7, "ChildContent", (RenderFragment)(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(8);
                    // Size 12 with SizeMD 6 makes each header column full width on small screens
                    // and half width from the medium breakpoint up.
                    headerRow.AddComponentParameter(9, "Size", (int?)12);
                    headerRow.AddComponentParameter(10, "SizeMD", (int?)6);
                    headerRow.AddComponentParameter(11, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(12);
                        titleColumn.AddComponentParameter(13, "Text", "Certificates");
                        titleColumn.AddComponentParameter(14, "TextStyle", TextStyle.H5);
                        titleColumn.AddComponentParameter(15, "TagName", TagName.H1);
                        titleColumn.AddComponentParameter(16, "Style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();

                    headerRow.OpenComponent<RadzenColumn>(17);
                    headerRow.AddComponentParameter(18, "Size", (int?)12);
                    headerRow.AddComponentParameter(19, "SizeMD", (int?)6);
                    headerRow.AddComponentParameter(20, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        // A horizontal stack that pushes the Export and Upload buttons to the end
                        // of the row.
                        buttonColumn.OpenComponent<RadzenStack>(21);
                        buttonColumn.AddComponentParameter(22, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddComponentParameter(23, "AlignItems", AlignItems.Center);
                        buttonColumn.AddComponentParameter(24, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddComponentParameter(25, "Gap", "0.5rem");
                        buttonColumn.AddComponentParameter(26, "ChildContent", (RenderFragment)(buttons =>
                        {
                            // The split button's Click callback goes to ExportClick. It receives
                            // the chosen item, or null when the main part of the button is
                            // pressed.
                            buttons.OpenComponent<RadzenSplitButton>(122);
                            buttons.AddComponentParameter(123, "Icon", "get_app");
                            buttons.AddComponentParameter(124, "Text", "Export");
                            buttons.AddComponentParameter(125, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddComponentParameter(126, "Variant", Variant.Flat);
                            buttons.AddComponentParameter(127, "Shade", Shade.Lighter);
                            buttons.AddComponentParameter(128, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(129);
                                items.AddComponentParameter(130, "Text", "Excel");
                                // "xlsx" and "csv" are the exact strings that ExportClick compares
                                // against.
                                items.AddComponentParameter(131, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(132);
                                items.AddComponentParameter(133, "Text", "CSV");
                                items.AddComponentParameter(134, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            // The Upload button goes through AddButtonClick, which opens the add
                            // dialog and reloads the grid afterwards.
                            buttons.OpenComponent<RadzenButton>(27);
                            buttons.AddComponentParameter(28, "Icon", "upload_file");
                            buttons.AddComponentParameter(29, "Text", "Upload");
                            buttons.AddComponentParameter(30, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddComponentParameter(31, "Variant", Variant.Flat);
                            buttons.AddComponentParameter(32, "Style", "width: 137px");
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();
                }));
                stack.CloseComponent();

                // Search is bound to oninput rather than change, so each keystroke triggers a new
                // service query.
                stack.OpenComponent<RadzenTextBox>(33);
                stack.AddComponentParameter(34, "Placeholder", "Search ...");
                stack.AddComponentParameter(35, "Style", "display: block; width: 100%; border-radius: 20px");
                stack.AddComponentParameter(36, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddComponentParameter(37, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(38);
                stack.AddComponentParameter(39, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(40);
                    gridRow.AddComponentParameter(41, "SizeMD", (int?)12);
                    gridRow.AddComponentParameter(42, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        // Filtering, sorting and paging are switched on here. PageSize 5 matches
                        // the first entry in PageSizeOptions.
                        gridColumn.OpenComponent<RadzenDataGrid<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(43);
                        gridColumn.AddComponentParameter(44, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddComponentParameter(45, "ColumnWidth", "200px");
                        gridColumn.AddComponentParameter(46, "AllowFiltering", true);
                        gridColumn.AddComponentParameter(47, "AllowPaging", true);
                        gridColumn.AddComponentParameter(48, "AllowSorting", true);
                        gridColumn.AddComponentParameter(49, "ShowPagingSummary", true);
                        gridColumn.AddComponentParameter(50, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        gridColumn.AddComponentParameter(51, "Data", certificates);
                        gridColumn.AddComponentParameter(52, "PageSize", 5);
                        // The double-click callback uses sequence 121, which is distinct from the
                        // column numbers around it.
                        gridColumn.AddComponentParameter(121, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(this, EditRow));
                        gridColumn.AddComponentParameter(53, "Columns", (RenderFragment)(columns =>
                        {
                            // This column has no Property, so export skips it. Its only content is
                            // a button that opens the stored file.
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(54);
                            columns.AddComponentParameter(55, "Title", "View File");
                            columns.AddComponentParameter(56, "Width", "150px");
                            columns.AddComponentParameter(57, "TextAlign", TextAlign.Left);
                            columns.AddComponentParameter(58, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_Certificate.Certificate>)(item => cell =>
                            {
                                cell.OpenComponent<RadzenButton>(59);
                                cell.AddComponentParameter(60, "ButtonStyle", ButtonStyle.Primary);
                                cell.AddComponentParameter(61, "Icon", "print");
                                cell.AddComponentParameter(62, "Size", ButtonSize.Medium);
                                cell.AddComponentParameter(63, "Shade", Shade.Default);
                                cell.AddComponentParameter(64, "Variant", Variant.Flat);
                                // The lambda captures this row's item, so each button opens its
                                // own record's file.
                                cell.AddComponentParameter(65, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewDocumentsFile(item.Id)));
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();

                            // Columns with Visible set to false, such as Id here, are left out of
                            // the export Select for as long as they stay hidden.
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(66);
                            columns.AddComponentParameter(67, "Property", "Id");
                            columns.AddComponentParameter(68, "Title", "Id");
                            columns.AddComponentParameter(69, "Visible", false);
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(70);
                            columns.AddComponentParameter(71, "Property", "CertificateId");
                            columns.AddComponentParameter(72, "Title", "Certificate Id");
                            columns.AddComponentParameter(73, "Visible", false);
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(74);
                            columns.AddComponentParameter(75, "Property", "EquipmentId");
                            columns.AddComponentParameter(76, "Title", "Equipment Id");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(77);
                            columns.AddComponentParameter(78, "Property", "InstrumentId");
                            columns.AddComponentParameter(79, "Title", "Instrument Id");
                            columns.AddComponentParameter(80, "Visible", false);
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(81);
                            columns.AddComponentParameter(82, "Property", "Title");
                            columns.AddComponentParameter(83, "Title", "Title");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(84);
                            columns.AddComponentParameter(85, "Property", "DocumentType");
                            columns.AddComponentParameter(86, "Title", "Document Type");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(87);
                            columns.AddComponentParameter(88, "Property", "DocumentName");
                            columns.AddComponentParameter(89, "Title", "Document Name");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(90);
                            columns.AddComponentParameter(91, "Property", "Status");
                            columns.AddComponentParameter(92, "Title", "Status");
                            columns.AddComponentParameter(93, "Visible", false);
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(94);
                            columns.AddComponentParameter(95, "Property", "UploadedBy");
                            columns.AddComponentParameter(96, "Title", "Uploaded By");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(97);
                            columns.AddComponentParameter(98, "Property", "UploadedAt");
                            columns.AddComponentParameter(99, "Title", "Uploaded At");
                            columns.CloseComponent();

                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(100);
                            columns.AddComponentParameter(101, "Property", "Remarks");
                            columns.AddComponentParameter(102, "Title", "Remarks");
                            columns.CloseComponent();

                            // The action column has no Property and is neither filterable nor
                            // sortable, so it only hosts the delete button.
                            columns.OpenComponent<RadzenDataGridColumn<BriviTro.Models.LANRAVEX_Certificate.Certificate>>(103);
                            columns.AddComponentParameter(104, "Filterable", false);
                            columns.AddComponentParameter(105, "Sortable", false);
                            columns.AddComponentParameter(106, "Width", "70px");
                            columns.AddComponentParameter(107, "TextAlign", TextAlign.Center);
                            columns.AddComponentParameter(108, "Template", (RenderFragment<BriviTro.Models.LANRAVEX_Certificate.Certificate>)(certificate => cell =>
                            {
                                // The Roles value is a comma-separated list, so a user in either
                                // TRAC_Admin or TRAC_Manager sees the button. Other users get an
                                // empty cell.
                                cell.OpenComponent<AuthorizeView>(109);
                                cell.AddComponentParameter(110, "Roles", "TRAC_Admin,TRAC_Manager");
                                cell.AddComponentParameter(111, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized =>
                                {
                                    authorized.OpenComponent<RadzenButton>(112);
                                    authorized.AddComponentParameter(113, "ButtonStyle", ButtonStyle.Danger);
                                    authorized.AddComponentParameter(114, "Icon", "delete");
                                    authorized.AddComponentParameter(115, "Size", ButtonSize.Medium);
                                    authorized.AddComponentParameter(116, "Shade", Shade.Default);
                                    authorized.AddComponentParameter(117, "Variant", Variant.Flat);
                                    // The lambda captures this row's certificate, so the delete
                                    // acts on the record shown in that row.
                                    authorized.AddComponentParameter(118, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, certificate)));
                                    // Stopping propagation keeps the delete click from bubbling up
                                    // to the row's own click handling.
                                    authorized.AddEventStopPropagationAttribute(119, "onclick", true);
                                    authorized.CloseComponent();
                                }));
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // grid0 is set here, after the grid renders. Search, AddButtonClick,
                        // GridDeleteButtonClick and ExportClick all use it, so they depend on this
                        // capture having happened first.
                        gridColumn.AddComponentReferenceCapture(120, value => grid0 = (RadzenDataGrid<BriviTro.Models.LANRAVEX_Certificate.Certificate>)value);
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
