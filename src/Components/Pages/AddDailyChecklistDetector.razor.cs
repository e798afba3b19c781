/*
 * Renders a dialog form for creating one daily detector checklist record and saves it through the
 * checklist service. OnInitializedAsync builds the record with its defaults before the first
 * render. BuildRenderTree then nests BuildColumnContent, BuildFormContent, BuildFields and
 * BuildButtons, and every input reads and writes that same record through getter and setter
 * lambdas. The small factory methods (TextBox, DatePicker, StatusDropDown, Numeric, Required)
 * return render fragments, and AddFormField wraps those fragments in labelled form fields.
 * Submitting runs FormSubmit, which either closes the dialog with the saved record or shows the
 * error alert; Cancel closes the dialog with null.
 */
using BriviTro.Models.LANRAVEX_Checklist;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;


namespace BriviTro.Components.Pages
{

    /// <summary>
    /// The component is marked as needing authorization and is mapped to this route path.
    /// </summary>
    [Authorize]
    [Route("/add-daily-checklist-detector")]
    public class AddDailyChecklistDetector : ComponentBase
    {
        /// <summary>
        /// Set only when saving fails, and read as the Visible flag of the danger alert in
        /// BuildColumnContent. Nothing in this class sets it back to false.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The one record that every field edits in place, that FormSubmit passes to the service
        /// and that is returned as the dialog result.
        /// </summary>
        protected DailyChecklistDetector dailyChecklistDetector;
        /// <summary>
        /// There is no await here, so the record and its defaults already exist when the first
        /// render runs.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            dailyChecklistDetector = new DailyChecklistDetector();
            // ChecklistDate starts at the local current time. Its form field is hidden, so this
            // default is the value passed on from this form.
            dailyChecklistDetector.ChecklistDate = DateTime.Now;

            // No field in BuildFields binds Status, so every record created here reaches the
            // service as Pending.
            dailyChecklistDetector.Status = "Pending";
            // DoneByTimestamp also defaults to now, and its field is hidden as well.
            dailyChecklistDetector.DoneByTimestamp = DateTime.Now;
            // Every new record gets this same fixed ChecklistId. Its text box is hidden, so the
            // value goes to the service unchanged and always satisfies its required validator.
            dailyChecklistDetector.ChecklistId = "000001";
        }


        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Both FormSubmit and CancelButtonClick end the dialog through this service.
        /// </summary>
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        /// <summary>
        /// Used by FormSubmit to persist the new record.
        /// </summary>
        [Inject]
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// If the create call throws, Close is skipped, the dialog stays open and the error alert
        /// appears. On success the dialog closes with the record as its result.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await this.AOL_ChecklistService.CreateDailyChecklistDetector(dailyChecklistDetector);
                DialogService.Close(dailyChecklistDetector);
            }
            catch (System.Exception ex)
            {
                // Setting the flag is enough, because the component re-renders after an event
                // callback it owns finishes, and that render shows the alert.
                errorVisible = true;
            }
        }
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the caller tell a cancel apart from a save, which returns the
            // record.
            DialogService.Close(null);
        }

        /// <summary>
        /// Each call site keeps fixed sequence numbers so the renderer can match frames between
        /// renders. The column spans all 12 grid units at medium size.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add DailyChecklistDetector")));
            builder.CloseComponent();
            builder.OpenComponent<RadzenColumn>(2);
            builder.AddAttribute(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumnContent);
            builder.CloseComponent();
        }

        private void BuildColumnContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddAttribute(1, "Shade", Shade.Lighter);
            builder.AddAttribute(2, "Variant", Variant.Flat);
            builder.AddAttribute(3, "Size", AlertSize.Small);
            builder.AddAttribute(4, "AlertStyle", AlertStyle.Danger);
            // This is read again on every render, so the alert follows errorVisible.
            builder.AddAttribute(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save DailyChecklistDetector")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<DailyChecklistDetector>>(7);
            builder.AddAttribute(8, "Data", dailyChecklistDetector);
            // The form is shown only once the record exists.
            builder.AddAttribute(9, "Visible", dailyChecklistDetector != null);
            // Create<DailyChecklistDetector> accepts the parameterless FormSubmit, so the
            // submitted model argument is dropped and FormSubmit works on the field instead. Here
            // both refer to the same record.
            builder.AddAttribute(10, "Submit", EventCallback.Factory.Create<DailyChecklistDetector>(this, FormSubmit));
            // The EditContext that the form supplies is ignored, and every render yields the same
            // BuildFormContent fragment.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            // The field stack comes first, followed by a right-aligned horizontal row holding Save
            // and Cancel.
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
        /// Each call passes a region number from 0 to 18, and the visible flag decides what the
        /// user sees. Only detector type, id number, location, the O2 status and reading, remark
        /// and done-by name are shown. The rest are hidden but still bound to the record.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            // Required validators go in the field's Helper slot, and the name passed to Required
            // must equal the Name given to the input so that the validator finds it.
            AddFormField(builder, 0, "Checklist Id", false,
                TextBox("ChecklistId", 50, false, dailyChecklistDetector.ChecklistId, value => dailyChecklistDetector.ChecklistId = value, () => dailyChecklistDetector.ChecklistId),
                Required("ChecklistId"));

            // A date-and-time picker on the non-nullable ChecklistDate, so TValue is DateTime
            // here.
            AddFormField(builder, 1, "Checklist Date", false,
                DatePicker<DateTime>("dd/MM/yyyy HH:mm", "ChecklistDate", false, dailyChecklistDetector.ChecklistDate, value => dailyChecklistDetector.ChecklistDate = value, () => dailyChecklistDetector.ChecklistDate),
                Required("ChecklistDate"));

            // Built inline rather than through StatusDropDown because its options come from the
            // four-entry type list, and it has no validator.
            AddFormField(builder, 2, "Detector Type", true, detectorType =>
            {
                detectorType.OpenComponent<RadzenDropDown<string>>(0);
                detectorType.AddAttribute(1, "Data", type);
                detectorType.AddAttribute(2, "Style", "display: block; width: 100%");
                detectorType.AddAttribute(3, "Name", "Detector Type");
                detectorType.AddAttribute(4, "MaxLength", "100");
                detectorType.AddAttribute(5, "Value", dailyChecklistDetector.DetectorType);
                detectorType.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dailyChecklistDetector.DetectorType = value));
                detectorType.AddAttribute(7, "ValueExpression", (Expression<Func<string>>)(() => dailyChecklistDetector.DetectorType));
                detectorType.CloseComponent();
            });

            // IdNumber is the only visible field with a required validator, and it is capped at 50
            // characters.
            AddFormField(builder, 3, "Id Number", true,
                TextBox("IdNumber", 50, true, dailyChecklistDetector.IdNumber, value => dailyChecklistDetector.IdNumber = value, () => dailyChecklistDetector.IdNumber),
                Required("IdNumber"));

            AddFormField(builder, 4, "Location", true,
                TextBox("Location", 100, true, dailyChecklistDetector.Location, value => dailyChecklistDetector.Location = value, () => dailyChecklistDetector.Location));

            // The visible Working Status and Reading fields always bind the O2 properties,
            // whatever detector type is chosen. The LEL, CO2 and H2 pairs below are all hidden.
            AddFormField(builder, 5, "Working Status", true,
                StatusDropDown(true, dailyChecklistDetector.O2WorkingStatus, value => dailyChecklistDetector.O2WorkingStatus = value, () => dailyChecklistDetector.O2WorkingStatus));

            // Readings are nullable decimals, and none of them carries a validator.
            AddFormField(builder, 6, "Reading", true,
                Numeric(true, dailyChecklistDetector.O2Reading, value => dailyChecklistDetector.O2Reading = value, () => dailyChecklistDetector.O2Reading));

            AddFormField(builder, 7, "LEL Working Status", false,
                StatusDropDown(false, dailyChecklistDetector.LelWorkingStatus, value => dailyChecklistDetector.LelWorkingStatus = value, () => dailyChecklistDetector.LelWorkingStatus));

            AddFormField(builder, 8, "LEL Reading", false,
                Numeric(false, dailyChecklistDetector.LelReading, value => dailyChecklistDetector.LelReading = value, () => dailyChecklistDetector.LelReading));

            AddFormField(builder, 9, "CO2 Working Status", false,
                StatusDropDown(false, dailyChecklistDetector.Co2WorkingStatus, value => dailyChecklistDetector.Co2WorkingStatus = value, () => dailyChecklistDetector.Co2WorkingStatus));

            AddFormField(builder, 10, "CO2 Reading", false,
                Numeric(false, dailyChecklistDetector.Co2Reading, value => dailyChecklistDetector.Co2Reading = value, () => dailyChecklistDetector.Co2Reading));

            AddFormField(builder, 11, "H2 Working Status", false,
                StatusDropDown(false, dailyChecklistDetector.H2WorkingStatus, value => dailyChecklistDetector.H2WorkingStatus = value, () => dailyChecklistDetector.H2WorkingStatus));

            AddFormField(builder, 12, "H2 Reading", false,
                Numeric(false, dailyChecklistDetector.H2Reading, value => dailyChecklistDetector.H2Reading = value, () => dailyChecklistDetector.H2Reading));

            // Remark and Commends pass null as maxLength, so TextBox leaves MaxLength unset for
            // them.
            AddFormField(builder, 13, "Remark", true,
                TextBox("Remark", null, true, dailyChecklistDetector.Remark, value => dailyChecklistDetector.Remark = value, () => dailyChecklistDetector.Remark));

            AddFormField(builder, 14, "Done By Name", true,
                TextBox("DoneByName", 100, true, dailyChecklistDetector.DoneByName, value => dailyChecklistDetector.DoneByName = value, () => dailyChecklistDetector.DoneByName));

            // The nullable timestamps use DatePicker<DateTime?> with a date-only format, unlike
            // ChecklistDate.
            AddFormField(builder, 15, "Done By Timestamp", false,
                DatePicker<DateTime?>("dd/MM/yyyy", "DoneByTimestamp", false, dailyChecklistDetector.DoneByTimestamp, value => dailyChecklistDetector.DoneByTimestamp = value, () => dailyChecklistDetector.DoneByTimestamp));

            AddFormField(builder, 16, "Commends", false,
                TextBox("Commends", null, false, dailyChecklistDetector.Commends, value => dailyChecklistDetector.Commends = value, () => dailyChecklistDetector.Commends));

            AddFormField(builder, 17, "Reviewed By Name", false,
                TextBox("ReviewedByName", 100, false, dailyChecklistDetector.ReviewedByName, value => dailyChecklistDetector.ReviewedByName = value, () => dailyChecklistDetector.ReviewedByName));

            AddFormField(builder, 18, "Reviewed By Timestamp", false,
                DatePicker<DateTime?>("dd/MM/yyyy", "ReviewedByTimestamp", false, dailyChecklistDetector.ReviewedByTimestamp, value => dailyChecklistDetector.ReviewedByTimestamp = value, () => dailyChecklistDetector.ReviewedByTimestamp));
        }

        /// <summary>
        /// Save is a submit button with no click handler, so pressing it submits the enclosing
        /// form, which runs FormSubmit once validation passes. Cancel is a plain button wired to
        /// CancelButtonClick.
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

        /// <summary>
        /// Wraps one input in a labelled RadzenFormField. OpenRegion gives each call its own
        /// sequence-number space, so the fixed numbers 0 to 5 below repeat across all nineteen
        /// fields without clashing. BuildFields passes a distinct, rising region for each call.
        /// Helper is added only when one is given.
        /// </summary>
        private void AddFormField(RenderTreeBuilder builder, int region, string text, bool visible, RenderFragment content, RenderFragment helper = null)
        {
            builder.OpenRegion(region);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "Visible", visible);
            builder.AddAttribute(4, "ChildContent", content);
            if (helper != null)
            {
                builder.AddAttribute(5, "Helper", helper);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment so that AddFormField can place it as ChildContent. The value is
        /// captured each time BuildFields runs, so the box shows the record's current value on
        /// every render. When maxLength is null, sequence 3 is skipped, which is allowed because
        /// the numbers only need to stay in order.
        /// </summary>
        private RenderFragment TextBox(string name, long? maxLength, bool visible, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddAttribute(1, "Style", "display: block; width: 100%");
            builder.AddAttribute(2, "Name", name);
            if (maxLength != null)
            {
                builder.AddAttribute(3, "MaxLength", maxLength);
            }
            builder.AddAttribute(4, "Visible", visible);
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Generic so that one helper serves both DateTime and DateTime?. Value is boxed to object
        /// for AddAttribute, while the typed ValueChanged and ValueExpression tie the picker to the
        /// right property.
        /// </summary>
        private RenderFragment DatePicker<TValue>(string dateFormat, string name, bool visible, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenDatePicker<TValue>>(0);
            builder.AddAttribute(1, "DateFormat", dateFormat);
            builder.AddAttribute(2, "Style", "display: block; width: 100%");
            builder.AddAttribute(3, "Name", name);
            builder.AddAttribute(4, "Visible", visible);
            builder.AddAttribute(5, "Value", (object)value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// The status choices come from yesNo, and none of the status fields has a validator.
        /// </summary>
        private RenderFragment StatusDropDown(bool visible, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddAttribute(1, "Data", yesNo);
            builder.AddAttribute(2, "Style", "width:100%");
            builder.AddAttribute(3, "Visible", visible);
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// A numeric input for the nullable decimal readings, writing back through setValue like
        /// the other helpers.
        /// </summary>
        private RenderFragment Numeric(bool visible, decimal? value, Action<decimal?> setValue, Expression<Func<decimal?>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenNumeric<decimal?>>(0);
            builder.AddAttribute(1, "Style", "width:100%");
            builder.AddAttribute(2, "Visible", visible);
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Builds the validator placed in a field's Helper. The message is the name plus " is
        /// required", so "IdNumber" gives "IdNumber is required".
        /// </summary>
        private RenderFragment Required(string component) => builder =>
        {
            builder.OpenComponent<RadzenRequiredValidator>(0);
            builder.AddAttribute(1, "Component", component);
            builder.AddAttribute(2, "Text", component + " is required");
            builder.CloseComponent();
        };


        /// <summary>
        /// Options for the Detector Type dropdown.
        /// </summary>
        List<string> type = new List<string>() { "O2", "LEL", "CO2", "H2" };
        List<string> departments = new List<string> { "Civil", "Mechanical", "Electrical", "Instrumentation", "HVAC", "Lab Furniture", "Utility", "Safety", "Others" };
        /// <summary>
        /// Options shared by every StatusDropDown.
        /// </summary>
        List<string> yesNo = new List<string> { "ON", "OFF" };

    }
}
