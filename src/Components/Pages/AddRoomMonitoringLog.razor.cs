/*
 * Builds, in code rather than markup, a Radzen dialog form for entering one room monitoring log.
 * OnInitializedAsync creates the shared roomMonitoringLog object and fills in defaults.
 * BuildRenderTree then binds every input to that object through small fragment factories. Each
 * re-render reads the chosen room and emits only the matching measurement fields. Submitting sends
 * the object to the checklist service and closes the dialog with it, a failure sets errorVisible
 * so a danger alert shows, and Cancel closes the dialog with null.
 */
using System.Linq.Expressions;
using BriviTro.Models.LANRAVEX_Checklist;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users can reach the route below.
    /// </summary>
    [Authorize]
    [Route("/add-room-monitoring-log")]
    public class AddRoomMonitoringLog : ComponentBase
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
        /// Persists the new log in FormSubmit.
        /// </summary>
        [Inject]
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }

        /// <summary>
        /// Drives the danger alert's Visible parameter. Only FormSubmit's catch block sets it and
        /// nothing resets it, so once the alert is shown it stays for the life of the component.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The single model instance that every binding getter and setter reads and writes. The
        /// same object is passed to the create call and returned as the dialog result.
        /// </summary>
        protected RoomMonitoringLog roomMonitoringLog;

        /// <summary>
        /// Nothing is awaited here, so the model exists before the first render that shows the
        /// form.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            roomMonitoringLog = new BriviTro.Models.LANRAVEX_Checklist.RoomMonitoringLog();
            // Each default reads DateTime.Now separately, so the values can differ by a few
            // milliseconds.
            roomMonitoringLog.LogDate = DateTime.Now;
            roomMonitoringLog.DoneDate = DateTime.Now;
            roomMonitoringLog.ReadingTime = TimeOnly.FromDateTime(DateTime.Now);
            roomMonitoringLog.FrequencyInterval = "1 Hr";
            // Stored as a 24-hour string, e.g. 14:05 becomes "14:05".
            roomMonitoringLog.TimeSlot = DateTime.Now.ToString("HH:mm");
            roomMonitoringLog.ChecklistId = "00001";
            roomMonitoringLog.Remarks = "Pending";
        }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Runs only after the template form's validators pass, because it is wired to the form's
        /// Submit callback rather than to the button.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                // The value must equal the room list entry exactly. For example, picking "DMPK-02
                // (HRMS LAB ROOM 2)" stores RoomName "DMPK-02" before the insert. Other choices
                // leave RoomName as it was.
                if (roomMonitoringLog.ReadingType == "DMPK-02 (HRMS LAB ROOM 2)")
                {
                    roomMonitoringLog.RoomName = "DMPK-02";
                }
                await AOL_ChecklistService.CreateRoomMonitoringLog(roomMonitoringLog);
                // The opener awaiting the dialog receives the saved object; Cancel passes null
                // instead, which lets the caller tell the two outcomes apart.
                DialogService.Close(roomMonitoringLog);
            }
            catch (Exception)
            {
                // The exception is absorbed. Because the callback was created with this component
                // as receiver, Blazor re-renders after the handler returns and the alert appears.
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // Sequence numbers inside a ChildContent fragment are local to that fragment, since
            // the child component renders it in its own tree.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Add RoomMonitoringLog")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(4);
            // 12 of the 12 grid columns gives the form full width at medium size and up.
            builder.AddComponentParameter(5, "SizeMD", (int?)12);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(7);
                column.AddComponentParameter(8, "Shade", Shade.Lighter);
                column.AddComponentParameter(9, "Variant", Variant.Flat);
                column.AddComponentParameter(10, "Size", AlertSize.Small);
                column.AddComponentParameter(11, "AlertStyle", AlertStyle.Danger);
                column.AddComponentParameter(12, "Visible", errorVisible);
                column.AddAttribute(13, "ChildContent", (RenderFragment)(alert => alert.AddContent(14, "Cannot save RoomMonitoringLog")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<RoomMonitoringLog>>(16);
                column.AddComponentParameter(17, "Data", roomMonitoringLog);
                // Hides the form in any render where the model is still null.
                column.AddComponentParameter(18, "Visible", roomMonitoringLog != null);
                column.AddComponentParameter(19, "Submit", EventCallback.Factory.Create<RoomMonitoringLog>(this, FormSubmit));
                // The EditContext argument is not read. The fields bind straight to
                // roomMonitoringLog through AddBinding.
                column.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(21);
                    form.AddAttribute(22, "ChildContent", (RenderFragment)(stack =>
                    {
                        // Each AddFormField call consumes sequence numbers from its start value up
                        // to start+5, so the starting values are spaced apart. For example, 23
                        // uses 23 to 28.
                        AddFormField(stack, 23, "Checklist Id", false,
                            TextBox("display: block; width: 100%", "ChecklistId", 50L, false,
                                () => roomMonitoringLog.ChecklistId, value => roomMonitoringLog.ChecklistId = value, () => roomMonitoringLog.ChecklistId),
                            RequiredValidator("ChecklistId", "ChecklistId is required"));
                        AddFormField(stack, 41, "Log Date", false,
                            DatePicker<DateTime>("LogDate", "dd/MM/yyyy HH:mm", false,
                                () => roomMonitoringLog.LogDate, value => roomMonitoringLog.LogDate = value, () => roomMonitoringLog.LogDate),
                            RequiredValidator("LogDate", "LogDate is required"));
                        // This is the only selector passed visible true. Its setter callback
                        // causes a re-render, and that re-render evaluates the room checks below
                        // with the new value.
                        AddFormField(stack, 59, "Select Room", true,
                            DropDown(room, true, () => roomMonitoringLog.ReadingType, value => roomMonitoringLog.ReadingType = value, () => roomMonitoringLog.ReadingType));

                        // These blocks are mutually exclusive string matches against the room list
                        // entries. A value not in the list, or null, emits none of them.
                        if (roomMonitoringLog.ReadingType == "DMPK-1 (AUR/EQ/PR-006)")
                        {
                            AddFormField(stack, 69, "Frequency Interval", false, FrequencyDropDown);
                            AddFormField(stack, 81, "Time Slot", false, TimeSlotDropDown);
                            AddFormField(stack, 93, "Reading Time", false, ReadingTimePicker);
                            AddFormField(stack, 105, "Room Temp", true, RoomTempNumeric);
                            AddFormField(stack, 114, "Nitrogen Pressure", true, NitrogenPressureNumeric);
                        }
                        if (roomMonitoringLog.ReadingType == "DMPK-02 (HRMS LAB ROOM 2)")
                        {
                            AddFormField(stack, 123, "Frequency Interval", false, FrequencyDropDown);
                            AddFormField(stack, 135, "Time Slot", false, TimeSlotDropDown);
                            AddFormField(stack, 147, "Reading Time", false, ReadingTimePicker);
                            AddFormField(stack, 159, "Room Temp", true, RoomTempNumeric);
                            AddFormField(stack, 169, "Compressed Air Pressure", true, CompressedAirPressureNumeric);
                            AddFormField(stack, 178, "Nitrogen Pressure", true, NitrogenPressureNumeric);
                        }
                        if (roomMonitoringLog.ReadingType == "DMPK-03 (AUR/EQ/PK-072)")
                        {
                            AddFormField(stack, 187, "Frequency Interval", false, FrequencyDropDown);
                            AddFormField(stack, 199, "Time Slot", false, TimeSlotDropDown);
                            AddFormField(stack, 211, "Reading Time", false, ReadingTimePicker);
                            AddFormField(stack, 223, "Room Temp", true, RoomTempNumeric);
                            AddFormField(stack, 232, "Nitrogen Pressure", true, NitrogenPressureNumeric);
                            // The fragment properties build a new RenderFragment on every access,
                            // so the same field definition can be reused in several branches.
                            AddFormField(stack, 241, "Helium pressure", true,
                                TextBox("width:100%", null, null, true,
                                    () => roomMonitoringLog.RoomName, value => roomMonitoringLog.RoomName = value, () => roomMonitoringLog.RoomName));
                            AddFormField(stack, 250, "UHP.N2(LCMS I/P)", true,
                                TextBox("width:100%", null, null, true,
                                    () => roomMonitoringLog.Status, value => roomMonitoringLog.Status = value, () => roomMonitoringLog.Status));
                            AddFormField(stack, 259, "Compressed Air Pressure", true, CompressedAirPressureNumeric);
                        }

                        // These fields are emitted for every room choice, after any room-specific
                        // block.
                        AddFormField(stack, 268, "Frequency Interval", false, FrequencyDropDown);
                        AddFormField(stack, 281, "Time Slot", false, TimeSlotDropDown);
                        AddFormField(stack, 294, "Reading Time", false, ReadingTimePicker);
                        AddFormField(stack, 307, "Frequency Interval", false, FrequencyDropDown);
                        AddFormField(stack, 320, "Reading Time", false, ReadingTimePicker);
                        // Bound to Remarks, which defaults to "Pending", under the form name
                        // "Status".
                        AddFormField(stack, 333, "Status", true,
                            TextBox("display: block; width: 100%", "Status", null, true,
                                () => roomMonitoringLog.Remarks, value => roomMonitoringLog.Remarks = value, () => roomMonitoringLog.Remarks));
                        AddFormField(stack, 344, "Done By", true,
                            TextBox("display: block; width: 100%", "DoneBy", 100L, true,
                                () => roomMonitoringLog.DoneBy, value => roomMonitoringLog.DoneBy = value, () => roomMonitoringLog.DoneBy));
                        // Uses DateTime? and a date-only format, unlike LogDate, which is
                        // non-nullable and shows time as well.
                        AddFormField(stack, 356, "Done Date", false,
                            DatePicker<DateTime?>("DoneDate", "dd/MM/yyyy", true,
                                () => roomMonitoringLog.DoneDate, value => roomMonitoringLog.DoneDate = value, () => roomMonitoringLog.DoneDate));
                        AddFormField(stack, 369, "Reviewed By", false,
                            TextBox("display: block; width: 100%", "ReviewedBy", 100L, false,
                                () => roomMonitoringLog.ReviewedBy, value => roomMonitoringLog.ReviewedBy = value, () => roomMonitoringLog.ReviewedBy));
                        AddFormField(stack, 383, "Reviewed Date", false,
                            DatePicker<DateTime?>("ReviewedDate", "dd/MM/yyyy", false,
                                () => roomMonitoringLog.ReviewedDate, value => roomMonitoringLog.ReviewedDate = value, () => roomMonitoringLog.ReviewedDate));
                    }));
                    form.CloseComponent();

                    form.OpenComponent<RadzenStack>(397);
                    form.AddComponentParameter(398, "Style", "margin-top:1rem;");
                    form.AddComponentParameter(399, "Orientation", Orientation.Horizontal);
                    form.AddComponentParameter(400, "AlignItems", AlignItems.Center);
                    form.AddComponentParameter(401, "JustifyContent", JustifyContent.End);
                    form.AddComponentParameter(402, "Gap", "0.5rem");
                    form.AddAttribute(403, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(404);
                        buttons.AddComponentParameter(405, "ButtonStyle", ButtonStyle.Primary);
                        buttons.AddComponentParameter(406, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(407, "Icon", "save");
                        buttons.AddComponentParameter(408, "Text", "Save");
                        buttons.AddComponentParameter(409, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(411);
                        buttons.AddComponentParameter(412, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(413, "Text", "Cancel");
                        buttons.AddComponentParameter(414, "Variant", Variant.Flat);
                        buttons.AddComponentParameter(415, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        List<String> type = new List<string>() { "DMPK" };
        private void OnReadingTypeChange(object value)
        {
            roomMonitoringLog.ReadingType = value?.ToString();
            StateHasChanged(); // Re-render to show/hide fields
        }

        List<string> room = new List<string>()
        {
            "DMPK-1 (AUR/EQ/PR-006)",
            "DMPK-02 (HRMS LAB ROOM 2)",
            "DMPK-03 (AUR/EQ/PK-072)",
            
        };
        /// <summary>
        /// Options for FrequencyDropDown. The default "1 Hr" set in OnInitializedAsync is the first
        /// entry.
        /// </summary>
        List<string> freq = new List<string>() { "1 Hr", "2 Hr", "4 Hr", "8 Hr", "12 Hr","24 Hr" };

        List<string> slot = new List<string>() { "1 Hr", "2 Hr", "4 Hr", "8 Hr", "12 Hr", "24 Hr" };
        List<string> yesNo = new List<string>() { "ON", "OFF" };
        List<string> locations = new List<string>() { "Mol Bio 1", "Mol Bio 2", "Mol Bio 3", "Mol Bio 4", "LCMS Lab", "Dmpk-4", "Comptation Lab", "Protin science", "Cold cabinet 1", "Cold cabinet-2", "Cell culture-2", "Cell culture-4", "Cell culture-5", "Bio chemistry-01", "Bio chemistry-02", "Analytical Chemistry-01", "GIF-2", "ARD Lab", "Crystallization", "Pd lab", "Radio isotope(Assay biology)", "NMR 600", "HUB Room-1", "HUB Room-2", "HUB Room-3", "HUB Room-4", "Warm Room 1", "Warm Room 2", "Data Centre", "Data Centre inside HUB Room", "Analytical lab - 02", "Pharmacology cell culture lab", "Commom Inst", "Molecular Biology & Abalytical Lab", "Phage Lab" };

        private RenderFragment FrequencyDropDown => DropDown(freq, false,
            () => roomMonitoringLog.FrequencyInterval, value => roomMonitoringLog.FrequencyInterval = value, () => roomMonitoringLog.FrequencyInterval);

        private RenderFragment TimeSlotDropDown => DropDown(slot, false,
            () => roomMonitoringLog.TimeSlot, value => roomMonitoringLog.TimeSlot = value, () => roomMonitoringLog.TimeSlot);

        private RenderFragment RoomTempNumeric => Numeric(
            () => roomMonitoringLog.RoomTemp, value => roomMonitoringLog.RoomTemp = value, () => roomMonitoringLog.RoomTemp);

        private RenderFragment NitrogenPressureNumeric => Numeric(
            () => roomMonitoringLog.NitrogenPressure, value => roomMonitoringLog.NitrogenPressure = value, () => roomMonitoringLog.NitrogenPressure);

        private RenderFragment CompressedAirPressureNumeric => Numeric(
            () => roomMonitoringLog.CompressedAirPressure, value => roomMonitoringLog.CompressedAirPressure = value, () => roomMonitoringLog.CompressedAirPressure);

        /// <summary>
        /// Binds ReadingTime as a nullable TimeOnly with the picker in time-only mode.
        /// </summary>
        private RenderFragment ReadingTimePicker => picker =>
        {
            picker.OpenComponent<RadzenDatePicker<TimeOnly?>>(0);
            picker.AddComponentParameter(1, "Style", "width:100%");
            picker.AddComponentParameter(2, "TimeOnly", true);
            picker.AddComponentParameter(3, "Visible", false);
            AddBinding(picker, 4, () => roomMonitoringLog.ReadingTime, value => roomMonitoringLog.ReadingTime = value, () => roomMonitoringLog.ReadingTime);
            picker.CloseComponent();
        };

        /// <summary>
        /// Wraps an input in a RadzenFormField at a caller-chosen base sequence. The helper slot is
        /// added only when a fragment is supplied, at sequence+5.
        /// </summary>
        private void AddFormField(RenderTreeBuilder builder, int sequence, string text, bool visible, RenderFragment childContent, RenderFragment helper = null)
        {
            builder.OpenComponent<RadzenFormField>(sequence);
            builder.AddComponentParameter(sequence + 1, "Text", text);
            builder.AddComponentParameter(sequence + 2, "Variant", Variant.Text);
            builder.AddComponentParameter(sequence + 3, "Visible", visible);
            builder.AddAttribute(sequence + 4, "ChildContent", childContent);
            if (helper != null)
            {
                builder.AddAttribute(sequence + 5, "Helper", helper);
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds the Value, ValueChanged and ValueExpression parameters that Blazor two-way binding
        /// requires. getValue runs at render time, so the input always shows the model's current
        /// value. The callback's receiver is this component, so every change triggers a re-render.
        /// The expression identifies the model field to the EditContext for validation.
        /// </summary>
        private void AddBinding<TValue>(RenderTreeBuilder builder, int sequence, Func<TValue> getValue, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.AddComponentParameter(sequence, "Value", getValue());
            builder.AddComponentParameter(sequence + 1, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(sequence + 2, "ValueExpression", valueExpression);
        }

        /// <summary>
        /// When name or maxLength is null, the parameter is skipped but its sequence number stays
        /// reserved, keeping each call site's sequence numbers fixed across renders as diffing
        /// needs. A required validator finds its input by this Name, so the two strings must match.
        /// </summary>
        private RenderFragment TextBox(string style, string name, long? maxLength, bool visible, Func<string> getValue, Action<string> setValue, Expression<Func<string>> valueExpression) => textBox =>
        {
            textBox.OpenComponent<RadzenTextBox>(0);
            textBox.AddComponentParameter(1, "Style", style);
            if (name != null)
            {
                textBox.AddComponentParameter(2, "Name", name);
            }
            if (maxLength != null)
            {
                textBox.AddComponentParameter(3, "MaxLength", maxLength);
            }
            textBox.AddComponentParameter(4, "Visible", visible);
            AddBinding(textBox, 5, getValue, setValue, valueExpression);
            textBox.CloseComponent();
        };

        /// <summary>
        /// Items and selected value are plain strings, so the stored value is the displayed text.
        /// </summary>
        private RenderFragment DropDown(List<string> data, bool visible, Func<string> getValue, Action<string> setValue, Expression<Func<string>> valueExpression) => dropDown =>
        {
            dropDown.OpenComponent<RadzenDropDown<string>>(0);
            dropDown.AddComponentParameter(1, "Data", data);
            dropDown.AddComponentParameter(2, "Style", "width:100%");
            dropDown.AddComponentParameter(3, "Visible", visible);
            AddBinding(dropDown, 4, getValue, setValue, valueExpression);
            dropDown.CloseComponent();
        };

        /// <summary>
        /// TValue decides whether an empty picker is allowed: DateTime always holds a value, while
        /// DateTime? can store null.
        /// </summary>
        private RenderFragment DatePicker<TValue>(string name, string dateFormat, bool visible, Func<TValue> getValue, Action<TValue> setValue, Expression<Func<TValue>> valueExpression) => picker =>
        {
            picker.OpenComponent<RadzenDatePicker<TValue>>(0);
            picker.AddComponentParameter(1, "DateFormat", dateFormat);
            picker.AddComponentParameter(2, "Style", "display: block; width: 100%");
            picker.AddComponentParameter(3, "Name", name);
            picker.AddComponentParameter(4, "Visible", visible);
            AddBinding(picker, 5, getValue, setValue, valueExpression);
            picker.CloseComponent();
        };

        /// <summary>
        /// Nullable decimal lets a cleared input store null rather than 0.
        /// </summary>
        private RenderFragment Numeric(Func<decimal?> getValue, Action<decimal?> setValue, Expression<Func<decimal?>> valueExpression) => numeric =>
        {
            numeric.OpenComponent<RadzenNumeric<decimal?>>(0);
            numeric.AddComponentParameter(1, "Style", "width:100%");
            AddBinding(numeric, 2, getValue, setValue, valueExpression);
            numeric.CloseComponent();
        };

        /// <summary>
        /// Static because it uses no component state. The component string must equal the Name
        /// given to the input it checks, e.g. "ChecklistId".
        /// </summary>
        private static RenderFragment RequiredValidator(string component, string text) => validator =>
        {
            validator.OpenComponent<RadzenRequiredValidator>(0);
            validator.AddComponentParameter(1, "Component", component);
            validator.AddComponentParameter(2, "Text", text);
            validator.CloseComponent();
        };
    }
}
