/*
 * Loads one room monitoring log by Id and shows it in an edit form that is built in code rather
 * than markup. The reviewed date is pre-set to the current local time. Saving sends the record
 * back through the checklist service and closes the dialog with it. Which measurement fields
 * appear depends on the trimmed ReadingType, which must match one of three exact labels. Small
 * helper methods return RenderFragments that hold the current value, a setter and a binding
 * expression, so the whole field tree is rebuilt from the record on every render.
 */
using BriviTro.Models.LANRAVEX_Checklist;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    [Authorize]

    [Route("/edit-room-monitoring-log")]
    public class EditRoomMonitoringLog : ComponentBase
    {
        /// <summary>
        /// Style for the main fields; the schedule fields, the text fields of the third reading
        /// type and every numeric input use Width instead.
        /// </summary>
        private const string FullWidth = "display: block; width: 100%";
        private const string Width = "width:100%";

        /// <summary>
        /// Keys both the initial load and the later update call, so the same Id must still identify
        /// the record on save.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        /// <summary>
        /// Fetches the record and then overwrites ReviewedDate with DateTime.Now, so the reviewer
        /// sees the current local time unless they change it. The second line dereferences the
        /// result, so the service must return a record for this Id.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            roomMonitoringLog = await AOL_ChecklistService.GetRoomMonitoringLogById(Id);
            roomMonitoringLog.ReviewedDate = DateTime.Now;
        }
        /// <summary>
        /// Set only by FormSubmit's catch block and bound to the alert's Visible attribute; nothing
        /// here resets it, so after one failure the alert stays visible for the life of the
        /// component.
        /// </summary>
        protected bool errorVisible;
        protected RoomMonitoringLog roomMonitoringLog;

        [Inject]
        protected Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }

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
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Closes the dialog only after the update finishes without throwing. On any exception it
        /// shows the error alert and leaves the dialog open, so the user can change the form and
        /// try again.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {

                await AOL_ChecklistService.UpdateRoomMonitoringLog(Id, roomMonitoringLog);
                DialogService.Close(roomMonitoringLog);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        /// <summary>
        /// Options for the Status drop-down; the chosen string is written to Remarks, not to the
        /// Status property.
        /// </summary>
        private List<string> status = new List<string> { "Approved", "Rejected" };

        /// <summary>
        /// Closes with null, which lets the caller tell a cancel apart from a save, because a save
        /// closes with the record.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Emits the page title, then a full-width (12 of 12) column whose content comes from
        /// BuildColumn.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit RoomMonitoringLog")));
            builder.CloseComponent();
            builder.OpenComponent<RadzenColumn>(3);
            builder.AddAttribute(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildColumn);
            builder.CloseComponent();
        }

        /// <summary>
        /// Puts the error alert above the form. The form's Visible is tied to the record being
        /// non-null, so it stays hidden until the load has a record.
        /// </summary>
        private void BuildColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddAttribute(1, "Shade", Shade.Lighter);
            builder.AddAttribute(2, "Variant", Variant.Flat);
            builder.AddAttribute(3, "Size", AlertSize.Small);
            builder.AddAttribute(4, "AlertStyle", AlertStyle.Danger);
            builder.AddAttribute(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(7, "Cannot save RoomMonitoringLog")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<RoomMonitoringLog>>(8);
            builder.AddAttribute(9, "Data", roomMonitoringLog);
            builder.AddAttribute(10, "Visible", roomMonitoringLog != null);
            // FormSubmit takes no argument, so the submitted model is ignored and the update uses
            // the roomMonitoringLog field directly.
            builder.AddAttribute(11, "Submit", EventCallback.Factory.Create<RoomMonitoringLog>(this, FormSubmit));
            // The EditContext passed in is discarded; the fields bind straight to
            // roomMonitoringLog through their ValueExpression attributes.
            builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => new RenderFragment(BuildForm)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Stacks the fields first, then a horizontal row of buttons aligned to the end with a
        /// 0.5rem gap.
        /// </summary>
        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildFields);
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(2);
            builder.AddAttribute(3, "Style", "margin-top:1rem;");
            builder.AddAttribute(4, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(5, "AlignItems", AlignItems.Center);
            builder.AddAttribute(6, "JustifyContent", JustifyContent.End);
            builder.AddAttribute(7, "Gap", "0.5rem");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildButtons);
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits the shared header fields, then at most one block for the reading type, then the
        /// status and review fields. Each AddFormField call opens its own region, so sequence
        /// numbers only have to be unique among siblings, and numbering restarts inside each
        /// reading-type region.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            // The validator goes in as the field's Helper and targets the text box by its Name.
            // The field itself is hidden by passing visible false.
            AddFormField(builder, 0, "Checklist Id", false,
                TextBox(roomMonitoringLog.ChecklistId, value => roomMonitoringLog.ChecklistId = value, () => roomMonitoringLog.ChecklistId, FullWidth, "ChecklistId", 50, readOnly: true),
                RequiredValidator("ChecklistId", "ChecklistId is required"));
            AddFormField(builder, 1, "Log Date", false,
                DatePicker<DateTime>(roomMonitoringLog.LogDate, value => roomMonitoringLog.LogDate = value, () => roomMonitoringLog.LogDate, FullWidth, "LogDate", readOnly: true),
                RequiredValidator("LogDate", "LogDate is required"));
            AddFormField(builder, 2, "Reading Type", true,
                TextBox(roomMonitoringLog.ReadingType, value => roomMonitoringLog.ReadingType = value, () => roomMonitoringLog.ReadingType, FullWidth, "ReadingType", 50, readOnly: true));

            // A null ReadingType matches none of the three labels, so only the shared fields
            // appear. Matching is exact and case-sensitive after trimming; a value with leading or
            // trailing spaces still matches its label.
            var readingType = roomMonitoringLog?.ReadingType?.Trim();

            if (readingType == "DMPK-1 (AUR/EQ/PR-006)")
            {
                // Each reading type gets its own region sequence (3, 4 or 5), so the renderer
                // treats the three blocks as separate subtrees when the reading type changes.
                builder.OpenRegion(3);
                AddScheduleFields(builder);
                AddFormField(builder, 3, "Room Temp", true, RoomTempField());
                AddFormField(builder, 4, "Nitrogen Pressure", true, NitrogenPressureField());
                builder.CloseRegion();
            }

            if (readingType == "DMPK-02 (HRMS LAB ROOM 2)")
            {
                builder.OpenRegion(4);
                AddScheduleFields(builder);
                AddFormField(builder, 3, "Room Temp", true, RoomTempField());
                AddFormField(builder, 4, "Compressed Air Pressure", true, CompressedAirPressureField());
                AddFormField(builder, 5, "Nitrogen Pressure", true, NitrogenPressureField());
                builder.CloseRegion();
            }

            if (readingType == "DMPK-03 (AUR/EQ/PK-072)")
            {
                builder.OpenRegion(5);
                AddScheduleFields(builder);
                AddFormField(builder, 3, "Room Temp", true, RoomTempField());
                AddFormField(builder, 4, "Nitrogen Pressure", true, NitrogenPressureField());
                // Helium pressure is entered as free text and stored in RoomName.
                AddFormField(builder, 5, "Helium pressure", true,
                    TextBox(roomMonitoringLog.RoomName, value => roomMonitoringLog.RoomName = value, () => roomMonitoringLog.RoomName, Width));
                // This value is stored as text in the Status property, separately from the Status
                // drop-down further down, which writes to Remarks.
                AddFormField(builder, 6, "UHP.N2(LCMS I/P)", true,
                    TextBox(roomMonitoringLog.Status, value => roomMonitoringLog.Status = value, () => roomMonitoringLog.Status, Width));
                AddFormField(builder, 7, "Compressed Air Pressure", true, CompressedAirPressureField());
                builder.CloseRegion();
            }

            // Sequence 6 follows the region numbers 3 to 5 above, so the shared trailing fields
            // never collide with the reading-type blocks.
            AddFormField(builder, 6, "Status", true, StatusDropDown());
            AddFormField(builder, 7, "Done By", true,
                TextBox(roomMonitoringLog.DoneBy, value => roomMonitoringLog.DoneBy = value, () => roomMonitoringLog.DoneBy, FullWidth, "DoneBy", 100, readOnly: true));
            // Shown as day/month/year with 24-hour time and read-only; only the reviewer fields
            // below can be edited.
            AddFormField(builder, 8, "Done Date", true,
                DatePicker<DateTime?>(roomMonitoringLog.DoneDate, value => roomMonitoringLog.DoneDate = value, () => roomMonitoringLog.DoneDate, FullWidth, "DoneDate", "dd/MM/yyyy HH:mm", readOnly: true));
            AddFormField(builder, 9, "Reviewed By", true,
                TextBox(roomMonitoringLog.ReviewedBy, value => roomMonitoringLog.ReviewedBy = value, () => roomMonitoringLog.ReviewedBy, FullWidth, "ReviewedBy", 100));
            // Pre-filled with the time set in OnInitializedAsync; a value picked here replaces it
            // before save.
            AddFormField(builder, 10, "Reviewed Date", true,
                DatePicker<DateTime?>(roomMonitoringLog.ReviewedDate, value => roomMonitoringLog.ReviewedDate = value, () => roomMonitoringLog.ReviewedDate, FullWidth, "ReviewedDate", "dd/MM/yyyy HH:mm"));
        }

        /// <summary>
        /// All three schedule fields are rendered but hidden by their form field's visible false.
        /// The two text boxes are also hidden themselves, so their values are still bound and sent
        /// back on save without the user seeing them.
        /// </summary>
        private void AddScheduleFields(RenderTreeBuilder builder)
        {
            AddFormField(builder, 0, "Frequency Interval", false,
                TextBox(roomMonitoringLog.FrequencyInterval, value => roomMonitoringLog.FrequencyInterval = value, () => roomMonitoringLog.FrequencyInterval, Width, visible: false));
            AddFormField(builder, 1, "Time Slot", false,
                TextBox(roomMonitoringLog.TimeSlot, value => roomMonitoringLog.TimeSlot = value, () => roomMonitoringLog.TimeSlot, Width, visible: false));
            AddFormField(builder, 2, "Reading Time", false,
                DatePicker<TimeOnly?>(roomMonitoringLog.ReadingTime, value => roomMonitoringLog.ReadingTime = value, () => roomMonitoringLog.ReadingTime, Width, timeOnly: true));
        }

        /// <summary>
        /// The three numeric helpers only pair a record property with the shared Numeric builder,
        /// so every reading type edits the same properties.
        /// </summary>
        private RenderFragment RoomTempField()
        {
            return Numeric(roomMonitoringLog.RoomTemp, value => roomMonitoringLog.RoomTemp = value, () => roomMonitoringLog.RoomTemp);
        }

        private RenderFragment NitrogenPressureField()
        {
            return Numeric(roomMonitoringLog.NitrogenPressure, value => roomMonitoringLog.NitrogenPressure = value, () => roomMonitoringLog.NitrogenPressure);
        }

        private RenderFragment CompressedAirPressureField()
        {
            return Numeric(roomMonitoringLog.CompressedAirPressure, value => roomMonitoringLog.CompressedAirPressure = value, () => roomMonitoringLog.CompressedAirPressure);
        }

        /// <summary>
        /// Wraps the field in a region so the caller's sequence number stands for the whole field.
        /// Visible and Helper are emitted only when needed, so a shown field keeps the component's
        /// default visibility.
        /// </summary>
        private static void AddFormField(RenderTreeBuilder builder, int sequence, string text, bool visible, RenderFragment content, RenderFragment helper = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "Variant", Variant.Text);
            if (!visible)
            {
                builder.AddAttribute(3, "Visible", false);
            }
            builder.AddAttribute(4, "ChildContent", content);
            if (helper != null)
            {
                builder.AddAttribute(5, "Helper", helper);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Component must equal the Name set on the input it checks; the field helpers below set
        /// Name only when one is passed, so a field without a name cannot be targeted by this
        /// validator.
        /// </summary>
        private static RenderFragment RequiredValidator(string component, string text)
        {
            return builder =>
            {
                builder.OpenComponent<RadzenRequiredValidator>(0);
                builder.AddAttribute(1, "Component", component);
                builder.AddAttribute(2, "Text", text);
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Optional attributes are added only when set, but each keeps a fixed sequence number, so
        /// the diff stays stable whether or not it is present. The value is captured when the
        /// fragment is created, which is fine because BuildFields creates new fragments on every
        /// render.
        /// </summary>
        private RenderFragment TextBox(string value, Action<string> setter, Expression<Func<string>> expression, string style, string name = null, long? maxLength = null, bool readOnly = false, bool visible = true)
        {
            return builder =>
            {
                builder.OpenComponent<RadzenTextBox>(0);
                builder.AddAttribute(1, "Style", style);
                if (name != null)
                {
                    builder.AddAttribute(2, "Name", name);
                }
                if (maxLength != null)
                {
                    builder.AddAttribute(3, "MaxLength", maxLength);
                }
                if (readOnly)
                {
                    builder.AddAttribute(4, "ReadOnly", true);
                }
                if (!visible)
                {
                    builder.AddAttribute(5, "Visible", false);
                }
                builder.AddAttribute(6, "Value", value);
                // Creating the callback with this as receiver makes the component re-render after
                // the setter runs, so the new value reaches the next fragment.
                builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
                builder.AddAttribute(8, "ValueExpression", expression);
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Takes the value as object because callers pass DateTime, DateTime? and TimeOnly?; the
        /// boxed value has to match TValue for the picker. In time-only mode seconds are hidden, so
        /// readings are entered to the minute.
        /// </summary>
        private RenderFragment DatePicker<TValue>(object value, Action<TValue> setter, Expression<Func<TValue>> expression, string style, string name = null, string dateFormat = null, bool readOnly = false, bool timeOnly = false)
        {
            return builder =>
            {
                builder.OpenComponent<RadzenDatePicker<TValue>>(0);
                if (dateFormat != null)
                {
                    builder.AddAttribute(1, "DateFormat", dateFormat);
                }
                builder.AddAttribute(2, "Style", style);
                if (name != null)
                {
                    builder.AddAttribute(3, "Name", name);
                }
                if (readOnly)
                {
                    builder.AddAttribute(4, "ReadOnly", true);
                }
                if (timeOnly)
                {
                    builder.AddAttribute(5, "TimeOnly", true);
                    builder.AddAttribute(6, "ShowSeconds", false);
                }
                builder.AddAttribute(7, "Value", value);
                builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
                builder.AddAttribute(9, "ValueExpression", expression);
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Every numeric input uses the same Width style and no Name, so no validator is attached
        /// to these fields.
        /// </summary>
        private RenderFragment Numeric(decimal? value, Action<decimal?> setter, Expression<Func<decimal?>> expression)
        {
            return builder =>
            {
                builder.OpenComponent<RadzenNumeric<decimal?>>(0);
                builder.AddAttribute(1, "Style", Width);
                builder.AddAttribute(2, "Value", value);
                builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, setter));
                builder.AddAttribute(4, "ValueExpression", expression);
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Binds to Remarks with the two options from status; a Remarks value outside that list is
        /// still held in the binding.
        /// </summary>
        private RenderFragment StatusDropDown()
        {
            return builder =>
            {
                builder.OpenComponent<RadzenDropDown<string>>(0);
                builder.AddAttribute(1, "Data", status);
                builder.AddAttribute(2, "Style", FullWidth);
                builder.AddAttribute(3, "Name", "Status");
                builder.AddAttribute(4, "Value", roomMonitoringLog.Remarks);
                builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => roomMonitoringLog.Remarks = value));
                builder.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => roomMonitoringLog.Remarks));
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Save is a submit button, so it triggers the form's Submit callback and through it
        /// FormSubmit. Cancel is not a submit button and calls CancelButtonClick directly through
        /// its Click callback.
        /// </summary>
        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenButton>(0);
            builder.AddAttribute(1, "ButtonStyle", ButtonStyle.Primary);
            builder.AddAttribute(2, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(3, "Icon", "save");
            builder.AddAttribute(4, "Text", "Save");
            builder.AddAttribute(5, "Variant", Variant.Flat);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(6);
            builder.AddAttribute(7, "ButtonStyle", ButtonStyle.Light);
            builder.AddAttribute(8, "Text", "Cancel");
            builder.AddAttribute(9, "Variant", Variant.Flat);
            builder.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
            builder.CloseComponent();
        }
    }
}
