/*
 * Shows a searchable, sortable, pageable grid of Azure AD users, opens an edit dialog when a row
 * is double-clicked, and exports the listed rows to Excel or CSV from a split button.
 * OnInitializedAsync and Search load the rows through AOL_Azure_UserService with the same
 * five-field text filter and store that query in listQuery. ExportClick merges listQuery with the
 * grid's own column filters through ListExport.Filter, so the file holds the rows the list shows.
 * BuildRenderTree builds the markup by hand, and grid0 is filled only when the grid renders, so
 * Search and ExportClick rely on a rendered page.
 */
using BriviTro.Models.LANRAVEX_Azure_User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BriviTro;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/azure-ad-users")]
    public class AzureAdUsers : ComponentBase
    {
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        public AOL_Azure_UserService AOL_Azure_UserService { get; set; }

        /// <summary>
        /// Rows given to the grid's Data attribute; Search replaces the whole sequence, and the
        /// next render passes the new one to the grid.
        /// </summary>
        protected IEnumerable<BriviTro.Models.LANRAVEX_Azure_User.AzureAdUser> azureAdUsers;
        /// <summary>
        /// Set by the reference capture in BuildRenderTree and null until the grid first renders;
        /// Search and ExportClick call into it without a null check.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.LANRAVEX_Azure_User.AzureAdUser> grid0;
        /// <summary>
        /// Starts empty so the first load's Contains terms hold for any non-null value, which lists
        /// every user whose fields are set.
        /// </summary>
        protected string search = "";
        /// <summary>
        /// The query that last loaded azureAdUsers; ExportClick reads its Filter and
        /// FilterParameters so the export repeats the current search.
        /// </summary>
        protected Query listQuery;

        /// <summary>
        /// Runs on every keystroke because it is wired to oninput. It stores the text, moves the
        /// grid back to its first page so a smaller result isn't shown on a page past its end, then
        /// reloads through the service and keeps the new query in listQuery. Typing "fin" asks for
        /// users whose display name, email, principal name, mobile phone or department contains
        /// "fin".
        /// </summary>
        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";
            await grid0.GoToPage(0);

            azureAdUsers = await AOL_Azure_UserService.GetAzureAdUsers(listQuery = new Query
            {
                Filter = $@"i => i.DisplayName.Contains(@0) || i.Email.Contains(@0) || i.UserPrincipalName.Contains(@0) || i.MobilePhone.Contains(@0) || i.Department.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }

        /// <summary>
        /// Loads the first list with the empty search and the same filter as Search, so listQuery
        /// is already set if Export is clicked before any search.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            azureAdUsers = await AOL_Azure_UserService.GetAzureAdUsers(listQuery = new Query
            {
                Filter = $@"i => i.DisplayName.Contains(@0) || i.Email.Contains(@0) || i.UserPrincipalName.Contains(@0) || i.MobilePhone.Contains(@0) || i.Department.Contains(@0)",
                FilterParameters = new object[] { search },
            });
        }

        /// <summary>
        /// Passes the double-clicked row's Id to EditAzureAdUser as its "Id" parameter, in a dialog
        /// that can't be resized or dragged.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.LANRAVEX_Azure_User.AzureAdUser> args)
        {
            await DialogService.OpenAsync<EditAzureAdUser>("Edit AzureAdUser", new Dictionary<string, object> { {"Id", args.Data.Id} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        /// <summary>
        /// Both branches send the same query. Filter joins the grid's column filters with
        /// listQuery: with search "ab" and no column filter it becomes x =&gt; (true) &amp;&amp;
        /// (x.DisplayName.Contains("ab") || ...). OrderBy copies the grid's sort. Select lists only
        /// visible columns that have a Property, and a dotted property such as "A.B" becomes "A.B
        /// as AB".
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // Only the CSV item carries "csv"; the null-conditional keeps a null item from
            // throwing here.
            if (args?.Value == "csv")
            {
                await AOL_Azure_UserService.ExportAzureAdUsersToCSV(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "AzureAdUsers");
            }

            // A null item takes this branch as well as the Excel item, so a click that brings no
            // item exports Excel.
            if (args == null || args.Value == "xlsx")
            {
                await AOL_Azure_UserService.ExportAzureAdUsersToExcel(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "AzureAdUsers");
            }
        }

        /// <summary>
        /// Each sequence number is a fixed literal per source position, so Blazor's diff can match
        /// frames between renders. The numbers rise through the method. AddGridColumn takes three
        /// numbers per column, so its calls start four apart.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle puts this text into the browser tab title.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "AzureAdUsers")));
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
                        column.AddAttribute(14, "Text", "Azure AD Users");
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
                            buttons.AddAttribute(32, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(33, "Variant", Variant.Flat);
                            buttons.AddAttribute(34, "Shade", Shade.Lighter);
                            buttons.AddAttribute(35, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(36);
                                items.AddAttribute(37, "Text", "Excel");
                                items.AddAttribute(38, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(39);
                                items.AddAttribute(40, "Text", "CSV");
                                items.AddAttribute(41, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();
                        }));
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(43);
                stack.AddAttribute(44, "Placeholder", "Search ...");
                stack.AddAttribute(45, "Style", "display: block; width: 100%; border-radius: 20px");
                // Binding oninput rather than onchange runs Search on each keystroke, not only
                // when the box loses focus.
                stack.AddAttribute(46, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(47, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(49);
                stack.AddAttribute(50, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenComponent<RadzenColumn>(51);
                    row.AddAttribute(52, "SizeMD", (int?)12);
                    row.AddAttribute(53, "ChildContent", (RenderFragment)(column =>
                    {
                        column.OpenComponent<RadzenDataGrid<AzureAdUser>>(54);
                        column.AddAttribute(55, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        column.AddAttribute(56, "ColumnWidth", "200px");
                        column.AddAttribute(57, "AllowFiltering", true);
                        column.AddAttribute(58, "AllowPaging", true);
                        column.AddAttribute(59, "AllowSorting", true);
                        column.AddAttribute(60, "ShowPagingSummary", true);
                        column.AddAttribute(61, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Reads azureAdUsers at render time, so a sequence assigned by Search
                        // reaches the grid on the render after the handler finishes.
                        column.AddAttribute(62, "Data", azureAdUsers);
                        column.AddAttribute(63, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<AzureAdUser>>(this, EditRow));
                        column.AddAttribute(64, "Columns", (RenderFragment)(columns =>
                        {
                            AddGridColumn(columns, 65, "Id", "Id");
                            AddGridColumn(columns, 69, "DisplayName", "Display Name");
                            AddGridColumn(columns, 73, "Email", "Email");
                            AddGridColumn(columns, 77, "UserPrincipalName", "User Principal Name");
                            AddGridColumn(columns, 81, "MobilePhone", "Mobile Phone");
                            AddGridColumn(columns, 85, "Department", "Department");
                            AddGridColumn(columns, 89, "SyncedOn", "Synced On");
                        }));
                        // Stores the rendered grid instance in grid0; the capture has to come
                        // after the grid's attributes and before CloseComponent.
                        column.AddComponentReferenceCapture(93, value => grid0 = (RadzenDataGrid<AzureAdUser>)value);
                        column.CloseComponent();
                    }));
                    row.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one column bound to property and uses sequence, sequence + 1 and sequence + 2;
        /// callers must leave at least three free numbers per call. For the call at 89 these are
        /// 89, 90 and 91, which leaves 93 free for the reference capture.
        /// </summary>
        private static void AddGridColumn(RenderTreeBuilder columns, int sequence, string property, string title)
        {
            columns.OpenComponent<RadzenDataGridColumn<AzureAdUser>>(sequence);
            columns.AddAttribute(sequence + 1, "Property", property);
            columns.AddAttribute(sequence + 2, "Title", title);
            columns.CloseComponent();
        }
    }
}
