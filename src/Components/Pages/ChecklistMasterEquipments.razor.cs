/*
 * Lists equipment linked to checklists in a searchable, sortable, pageable grid, with Add and
 * Excel/CSV export buttons, an edit dialog on row double-click, and a delete button in each row.
 * OnInitializedAsync and Search load rows through AOL_MASTER_CHECKLISTService with a nine-field
 * text filter that reaches into the related ChecklistMaster, and store the query in listQuery.
 * ExportClick passes that query, merged with the grid's column filters by ListExport.Filter, to
 * the export calls. Add and delete reload the grid through grid0, which the reference capture in
 * BuildRenderTree sets once the grid renders, so these handlers rely on a rendered page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BriviTro.Models.AOL_MASTER_CHECKLIST;
using BriviTro;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/checklist-master-equipments")]
    public class ChecklistMasterEquipments : ComponentBase
    {
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        [Inject]
        public AOL_MASTER_CHECKLISTService AOL_MASTER_CHECKLISTService { get; set; }

        /// <summary>
        /// Rows bound to the grid's Data; Search and OnInitializedAsync replace the whole sequence
        /// rather than changing it.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMasterEquipment> checklistMasterEquipments;
        /// <summary>
        /// Null until the grid's reference capture runs at render; Search, AddButtonClick,
        /// GridDeleteButtonClick and ExportClick all use it without a null check.
        /// </summary>
        protected RadzenDataGrid<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMasterEquipment> grid0;
        /// <summary>
        /// Empty at first, so every Contains term of the first load holds for any non-null value.
        /// </summary>
        protected string search = "";
        /// <summary>
        /// Last query used to load the rows; ExportClick reads its filter and parameters so an
        /// export repeats the search.
        /// </summary>
        protected Query listQuery;

        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";
            await grid0.GoToPage(0);

            checklistMasterEquipments = await AOL_MASTER_CHECKLISTService.GetChecklistMasterEquipments(listQuery = new Query
            {
                Filter = $@"i => i.ChecklistMaster.ChecklistNumber.Contains(@0) || i.ChecklistMaster.ChecklistName.Contains(@0) || i.EquipmentCode.Contains(@0) || i.EquipmentName.Contains(@0) || i.EquipmentType.Contains(@0) || i.Department.Contains(@0) || i.Location.Contains(@0) || i.Frequency.Contains(@0) || i.CreatedBy.Contains(@0)",
                FilterParameters = new object[] { search },
                Expand = "ChecklistMaster"
            });
        }

        /// <summary>
        /// Same filter and Expand as Search, with the empty search, so listQuery is set before any
        /// search or export.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            checklistMasterEquipments = await AOL_MASTER_CHECKLISTService.GetChecklistMasterEquipments(listQuery = new Query
            {
                Filter = $@"i => i.ChecklistMaster.ChecklistNumber.Contains(@0) || i.ChecklistMaster.ChecklistName.Contains(@0) || i.EquipmentCode.Contains(@0) || i.EquipmentName.Contains(@0) || i.EquipmentType.Contains(@0) || i.Department.Contains(@0) || i.Location.Contains(@0) || i.Frequency.Contains(@0) || i.CreatedBy.Contains(@0)",
                FilterParameters = new object[] { search },
                Expand = "ChecklistMaster"
            });
        }

        /// <summary>
        /// The dialog is opened with no parameters. The grid reload runs only after OpenAsync
        /// completes, which is when the dialog closes.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddChecklistMasterEquipment>("Add ChecklistMasterEquipment", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        /// <summary>
        /// Gives EditChecklistMasterEquipment the row's ChecklistEquipmentId as a parameter of the
        /// same name.
        /// </summary>
        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMasterEquipment> args)
        {
            await DialogService.OpenAsync<EditChecklistMasterEquipment>("Edit ChecklistMasterEquipment", new Dictionary<string, object> { {"ChecklistEquipmentId", args.Data.ChecklistEquipmentId} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        /// <summary>
        /// Asks for confirmation, deletes by ChecklistEquipmentId, and reloads the grid only when
        /// the service returns a result. Any exception from the dialog, the delete or the reload is
        /// caught and shown as an error notification, so the page keeps running.
        /// </summary>
        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMasterEquipment checklistMasterEquipment)
        {
            try
            {
                // Confirm returns a nullable bool; comparing with true treats a dismissed dialog
                // (null) the same as a refusal.
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_MASTER_CHECKLISTService.DeleteChecklistMasterEquipment(checklistMasterEquipment.ChecklistEquipmentId);

                    // A null result skips the reload, so the grid keeps its rows as they were.
                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to delete ChecklistMasterEquipment" });
            }
        }

        /// <summary>
        /// Both branches send one query. Filter joins the grid's column filters with listQuery:
        /// with search "pump" and no column filter it becomes x =&gt; (true) &amp;&amp;
        /// (x.ChecklistMaster.ChecklistNumber.Contains("pump") || ...). Expand keeps
        /// ChecklistMaster loaded for the dotted columns. Select lists visible columns that have a
        /// Property and renames dotted ones, so ChecklistMaster.ChecklistName is sent as
        /// "ChecklistMaster.ChecklistName as ChecklistMasterChecklistName".
        /// </summary>
        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            // Only the CSV item carries "csv"; args?.Value keeps a null item from throwing.
            if (args?.Value == "csv")
            {
                await AOL_MASTER_CHECKLISTService.ExportChecklistMasterEquipmentsToCSV(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "ChecklistMaster",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ChecklistMasterEquipments");
            }

            // A null item also lands here, so a click that carries no item exports Excel.
            if (args == null || args.Value == "xlsx")
            {
                await AOL_MASTER_CHECKLISTService.ExportChecklistMasterEquipmentsToExcel(new Query
                {
                    Filter = ListExport.Filter(grid0.Query.Filter, listQuery),
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "ChecklistMaster",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ChecklistMasterEquipments");
            }
        }

        /// <summary>
        /// Sequence numbers are fixed literals per source position so Blazor can diff frames
        /// between renders. They increase through the method, with gaps. AddColumn uses three per
        /// column, so its calls start four apart and end at 123, below the delete column's 125.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle sets the browser tab title.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "ChecklistMasterEquipments")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenRow>(6);
                stack.AddAttribute(7, "AlignItems", AlignItems.Center);
                stack.AddAttribute(8, "ChildContent", (RenderFragment)(headerRow =>
                {
                    headerRow.OpenComponent<RadzenColumn>(9);
                    headerRow.AddAttribute(10, "Size", (int?)12);
                    headerRow.AddAttribute(11, "SizeMD", (int?)6);
                    headerRow.AddAttribute(12, "ChildContent", (RenderFragment)(titleColumn =>
                    {
                        titleColumn.OpenComponent<RadzenText>(13);
                        titleColumn.AddAttribute(14, "Text", "Equipment Linked to Checklists");
                        titleColumn.AddAttribute(15, "TextStyle", TextStyle.H5);
                        titleColumn.AddAttribute(16, "TagName", TagName.H1);
                        titleColumn.AddAttribute(17, "Style", "margin: 0");
                        titleColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();

                    headerRow.OpenComponent<RadzenColumn>(19);
                    headerRow.AddAttribute(20, "Size", (int?)12);
                    headerRow.AddAttribute(21, "SizeMD", (int?)6);
                    headerRow.AddAttribute(22, "ChildContent", (RenderFragment)(buttonColumn =>
                    {
                        buttonColumn.OpenComponent<RadzenStack>(23);
                        buttonColumn.AddAttribute(24, "Orientation", Orientation.Horizontal);
                        buttonColumn.AddAttribute(25, "AlignItems", AlignItems.Center);
                        buttonColumn.AddAttribute(26, "JustifyContent", JustifyContent.End);
                        buttonColumn.AddAttribute(27, "Gap", "0.5rem");
                        buttonColumn.AddAttribute(28, "ChildContent", (RenderFragment)(buttons =>
                        {
                            buttons.OpenComponent<RadzenSplitButton>(29);
                            buttons.AddAttribute(30, "Icon", "get_app");
                            buttons.AddAttribute(31, "Text", "Export");
                            buttons.AddAttribute(32, "Click", EventCallback.Factory.Create<RadzenSplitButtonItem>(this, ExportClick));
                            buttons.AddAttribute(33, "Variant", Variant.Flat);
                            buttons.AddAttribute(34, "Shade", Shade.Lighter);
                            // This sequence number skips 35; the numbers only need to stay fixed
                            // and rising, not consecutive.
                            buttons.AddAttribute(36, "ChildContent", (RenderFragment)(items =>
                            {
                                items.OpenComponent<RadzenSplitButtonItem>(37);
                                items.AddAttribute(38, "Text", "Excel");
                                items.AddAttribute(39, "Value", "xlsx");
                                items.CloseComponent();

                                items.OpenComponent<RadzenSplitButtonItem>(41);
                                items.AddAttribute(42, "Text", "CSV");
                                items.AddAttribute(43, "Value", "csv");
                                items.CloseComponent();
                            }));
                            buttons.CloseComponent();

                            buttons.OpenComponent<RadzenButton>(45);
                            buttons.AddAttribute(46, "Icon", "add_circle_outline");
                            buttons.AddAttribute(47, "Text", "Add");
                            // AddButtonClick reloads the grid after the add dialog closes.
                            buttons.AddAttribute(48, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
                            buttons.AddAttribute(49, "Variant", Variant.Flat);
                            buttons.CloseComponent();
                        }));
                        buttonColumn.CloseComponent();
                    }));
                    headerRow.CloseComponent();
                }));
                stack.CloseComponent();

                stack.OpenComponent<RadzenTextBox>(51);
                stack.AddAttribute(52, "Placeholder", "Search ...");
                stack.AddAttribute(53, "Style", "display: block; width: 100%; border-radius: 20px");
                // Wired to oninput so the list filters as the user types.
                stack.AddAttribute(54, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
                stack.AddAttribute(55, "aria-label", "Search by all string columns");
                stack.CloseComponent();

                stack.OpenComponent<RadzenRow>(57);
                stack.AddAttribute(58, "ChildContent", (RenderFragment)(gridRow =>
                {
                    gridRow.OpenComponent<RadzenColumn>(59);
                    gridRow.AddAttribute(60, "SizeMD", (int?)12);
                    gridRow.AddAttribute(61, "ChildContent", (RenderFragment)(gridColumn =>
                    {
                        gridColumn.OpenComponent<RadzenDataGrid<ChecklistMasterEquipment>>(62);
                        gridColumn.AddAttribute(63, "Style", "--rz-grid-header-background-color: #e3f2fd; border-radius: 20px");
                        gridColumn.AddAttribute(64, "ColumnWidth", "200px");
                        gridColumn.AddAttribute(65, "AllowFiltering", true);
                        gridColumn.AddAttribute(66, "AllowPaging", true);
                        gridColumn.AddAttribute(67, "AllowSorting", true);
                        gridColumn.AddAttribute(68, "ShowPagingSummary", true);
                        gridColumn.AddAttribute(69, "PageSizeOptions", new int[] { 5, 10, 20, 30 });
                        // Reads checklistMasterEquipments when this fragment renders, so a
                        // sequence set by Search reaches the grid on the following render.
                        gridColumn.AddAttribute(70, "Data", checklistMasterEquipments);
                        gridColumn.AddAttribute(71, "RowDoubleClick", EventCallback.Factory.Create<DataGridRowMouseEventArgs<ChecklistMasterEquipment>>(this, EditRow));
                        gridColumn.AddAttribute(72, "Columns", (RenderFragment)(columns =>
                        {
                            AddColumn(columns, 73, "ChecklistEquipmentId", "Checklist Equipment Id");
                            // A dotted property reads through the ChecklistMaster navigation, so
                            // these two columns need Expand = "ChecklistMaster" in the load query.
                            AddColumn(columns, 77, "ChecklistMaster.ChecklistNumber", "Checklist Number");
                            AddColumn(columns, 81, "ChecklistMaster.ChecklistName", "Checklist Name");
                            AddColumn(columns, 85, "EquipmentCode", "Equipment Code");
                            AddColumn(columns, 89, "EquipmentName", "Equipment Name");
                            AddColumn(columns, 93, "EquipmentType", "Equipment Type");
                            AddColumn(columns, 97, "Department", "Department");
                            AddColumn(columns, 101, "Location", "Location");
                            AddColumn(columns, 105, "Frequency", "Frequency");
                            AddColumn(columns, 109, "Pmdate", "Pmdate");
                            AddColumn(columns, 113, "NextPmdate", "Next Pmdate");
                            AddColumn(columns, 117, "CreatedBy", "Created By");
                            AddColumn(columns, 121, "CreatedDate", "Created Date");

                            // Extra column with no Property: it can't be filtered or sorted, and
                            // the Select built in ExportClick leaves it out because it skips
                            // columns with an empty Property.
                            columns.OpenComponent<RadzenDataGridColumn<ChecklistMasterEquipment>>(125);
                            columns.AddAttribute(126, "Filterable", false);
                            columns.AddAttribute(127, "Sortable", false);
                            columns.AddAttribute(128, "Width", "70px");
                            columns.AddAttribute(129, "TextAlign", TextAlign.Center);
                            // The template runs once per row, and each lambda captures its own
                            // row, so every delete button passes the row it sits in.
                            columns.AddAttribute(130, "Template", (RenderFragment<ChecklistMasterEquipment>)(checklistMasterEquipment => deleteCell =>
                            {
                                deleteCell.OpenComponent<RadzenButton>(131);
                                deleteCell.AddAttribute(132, "ButtonStyle", ButtonStyle.Danger);
                                deleteCell.AddAttribute(133, "Icon", "delete");
                                deleteCell.AddAttribute(134, "Size", ButtonSize.Medium);
                                deleteCell.AddAttribute(135, "Shade", Shade.Lighter);
                                deleteCell.AddAttribute(136, "Variant", Variant.Flat);
                                deleteCell.AddAttribute(137, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, args => GridDeleteButtonClick(args, checklistMasterEquipment)));
                                // Stops the click at the button so it doesn't also reach the row
                                // underneath.
                                deleteCell.AddEventStopPropagationAttribute(138, "onclick", true);
                                deleteCell.CloseComponent();
                            }));
                            columns.CloseComponent();
                        }));
                        // Stores the rendered grid in grid0; it has to follow the grid's
                        // attributes and come before CloseComponent.
                        gridColumn.AddComponentReferenceCapture(139, value => grid0 = (RadzenDataGrid<ChecklistMasterEquipment>)value);
                        gridColumn.CloseComponent();
                    }));
                    gridRow.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one column bound to property with the title shown in its header, using sequence,
        /// sequence + 1 and sequence + 2, so each call needs three free numbers after the previous
        /// call's block.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder columns, int sequence, string property, string title)
        {
            columns.OpenComponent<RadzenDataGridColumn<ChecklistMasterEquipment>>(sequence);
            columns.AddAttribute(sequence + 1, "Property", property);
            columns.AddAttribute(sequence + 2, "Title", title);
            columns.CloseComponent();
        }
    }
}
