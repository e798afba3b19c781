/*
 * Renders a form for creating one fire alarm system checklist and saves it through
 * LANRAVEX_Checklist2Service. OnInitializedAsync prefills a new record with the current date, time
 * and a "Pending" approval status. BuildRenderTree then composes nested builder methods: column,
 * error alert, template form, field stack and buttons. Each field is built by a helper (DropDown,
 * DatePicker or TextBox) bound two-way to the shared fireAlarmSystemChecklist instance. On submit
 * the record is created and the surrounding dialog closes with it; a thrown exception instead
 * turns on the error alert.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro;
using System.Collections.Generic;
using System.Threading.Tasks;
using BriviTro.Models.LANRAVEX_Checklist2;
namespace BriviTro.Components.Pages{
    /// <summary>
    /// Only authenticated users reach this page, and it is also reachable directly at its route,
    /// not only as a dialog.
    /// </summary>
    [Authorize]
                    [Route("/add-fire-alarm-system-checklist")]
                    public class AddFireAlarmSystemChecklist: ComponentBase
                    {
        /// <summary>
        /// Set to true only when saving throws, and passed to the alert's Visible parameter on each
        /// render.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The single record every field binds to and FormSubmit sends; it stays null until
        /// OnInitializedAsync runs.
        /// </summary>
        protected BriviTro.Models.LANRAVEX_Checklist2.FireAlarmSystemChecklist fireAlarmSystemChecklist;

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
        public LANRAVEX_Checklist2Service LANRAVEX_Checklist2Service { get; set; }
        /// <summary>
        /// Has no await, so the record is assigned before the first render and the form's Visible
        /// check already sees a non-null value.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            fireAlarmSystemChecklist = new BriviTro.Models.LANRAVEX_Checklist2.FireAlarmSystemChecklist();
            // ChecklistDate is today's date at midnight, while ChecklistTime takes the time of day
            // separately from DateTime.Now.
            fireAlarmSystemChecklist.ChecklistDate = DateTime.Today;
            fireAlarmSystemChecklist.ChecklistTime = TimeOnly.FromDateTime(DateTime.Now);
            fireAlarmSystemChecklist.DoneDatetime=DateTime.Now;
            // Prefilled because its text box is read-only, so the user cannot enter it.
            fireAlarmSystemChecklist.ApprovalStatus = "Pending";
        }
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Called by the template form's Submit callback, which the form raises when it submits.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                await LANRAVEX_Checklist2Service.CreateFireAlarmSystemChecklist(fireAlarmSystemChecklist);
                // Returns the saved record as the dialog result so the opener can use it; this
                // line is skipped if the create call throws.
                DialogService.Close(fireAlarmSystemChecklist);
            }
            catch (System.Exception)
            {
                // The exception is swallowed; because the callback was created with this component
                // as receiver, the component re-renders afterwards and the alert appears.
                errorVisible = true;
            }
        }
        /// <summary>
        /// Options for the WorkingStatus drop-down; the chosen string is stored as is.
        /// </summary>
        private List<string> workingstatus = new List<string>() { "Normal", "Abnormal" };
        /// <summary>
        /// Options for the Location drop-down; each entry combines a place and an identifier into
        /// one string, which is stored whole.
        /// </summary>
        private List<string> location = new List<string>()
        {     "LANRAVEX Reception - AUR/ENG/FAS/005", "LANRAVEX Reception - AUR/ENG/FAS/004", "F-BLOCK GF - AUR/ENG/FAS/001", "E-BLOCK Reception - AUR/ENG/FAS/002",
              "IPM Archival - AUR/ENG/TFFS/001", "DQA Archival - AUR/ENG/TFFS/002", "QC Archival - AUR/ENG/TFFS/003"
        };
        private List<string> loop = new List<string>() { "Yes", "No" };

        /// <summary>
        /// A null dialog result tells the opener that nothing was saved.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Builds by hand the markup a .razor template would produce; the sequence numbers are
        /// fixed constants so Blazor's diff can match elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add FireAlarmSystemChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            builder.AddComponentParameter(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumnContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Places the error alert above the form so a failed save shows without hiding the entered
        /// values.
        /// </summary>
        private void BuildColumnContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save FireAlarmSystemChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<FireAlarmSystemChecklist>>(7);
            builder.AddComponentParameter(8, "Data", fireAlarmSystemChecklist);
            // Guards against rendering bindings against a null record.
            builder.AddComponentParameter(9, "Visible", fireAlarmSystemChecklist != null);
            // FormSubmit takes no argument, so the submitted record passed by the form is ignored,
            // and FormSubmit uses the field instead.
            builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<FireAlarmSystemChecklist>(this, FormSubmit));
            // The EditContext supplied by the form is not used; every render gets the same
            // field-and-button fragment.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => new RenderFragment(BuildFormContent)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Fields go in one stack and the Save/Cancel buttons in a second, horizontal,
        /// right-aligned stack below it.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildFields);
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(2);
            builder.AddComponentParameter(3, "Style", "margin-top:1rem;");
            builder.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(5, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(6, "JustifyContent", JustifyContent.End);
            builder.AddComponentParameter(7, "Gap", "0.5rem");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildButtons);
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs on each render, so each helper receives the record's current value; the setter
        /// lambdas write back into the same instance.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            AddFormField(builder, 0, "Location/ID", true,
                DropDown(location, "Location", "150", fireAlarmSystemChecklist.Location,
                    value => fireAlarmSystemChecklist.Location = value, () => fireAlarmSystemChecklist.Location));

            // This field and its picker are hidden, but it carries a required validator; its Name
            // "ChecklistDate" is what the validator's Component text refers to, and the date
            // prefilled in OnInitializedAsync fills it.
            AddFormField(builder, 1, "Checklist Date", false,
                DatePicker("ChecklistDate", false, fireAlarmSystemChecklist.ChecklistDate,
                    value => fireAlarmSystemChecklist.ChecklistDate = value, () => fireAlarmSystemChecklist.ChecklistDate),
                RequiredValidator("ChecklistDate", "ChecklistDate is required"));

            AddFormField(builder, 2, "Working Status", true,
                DropDown(workingstatus, "WorkingStatus", "20", fireAlarmSystemChecklist.WorkingStatus,
                    value => fireAlarmSystemChecklist.WorkingStatus = value, () => fireAlarmSystemChecklist.WorkingStatus));

            AddFormField(builder, 3, "No of Faults", true,
                TextBox("DeviceLoopFault", 10L, false, true, fireAlarmSystemChecklist.DeviceLoopFault,
                    value => fireAlarmSystemChecklist.DeviceLoopFault = value, () => fireAlarmSystemChecklist.DeviceLoopFault));

            AddFormField(builder, 4, "Remark", true,
                TextBox("Remark", null, false, true, fireAlarmSystemChecklist.Remark,
                    value => fireAlarmSystemChecklist.Remark = value, () => fireAlarmSystemChecklist.Remark));

            // ReadOnly and capped at 20 characters; it shows the "Pending" value set in
            // OnInitializedAsync.
            AddFormField(builder, 5, "Approval Status", true,
                TextBox("ApprovalStatus", 20L, true, true, fireAlarmSystemChecklist.ApprovalStatus,
                    value => fireAlarmSystemChecklist.ApprovalStatus = value, () => fireAlarmSystemChecklist.ApprovalStatus));

            AddFormField(builder, 6, "Done By", true,
                TextBox("DoneBy", 100L, false, true, fireAlarmSystemChecklist.DoneBy,
                    value => fireAlarmSystemChecklist.DoneBy = value, () => fireAlarmSystemChecklist.DoneBy));

            AddFormField(builder, 7, "Done Datetime", true,
                DatePicker("DoneDatetime", true, fireAlarmSystemChecklist.DoneDatetime,
                    value => fireAlarmSystemChecklist.DoneDatetime = value, () => fireAlarmSystemChecklist.DoneDatetime));

            // Hidden both at field level and inside the text box, so these review values stay as
            // initialised unless set elsewhere.
            AddFormField(builder, 8, "Reviewed By", false,
                TextBox("ReviewedBy", 100L, false, false, fireAlarmSystemChecklist.ReviewedBy,
                    value => fireAlarmSystemChecklist.ReviewedBy = value, () => fireAlarmSystemChecklist.ReviewedBy));

            AddFormField(builder, 9, "Reviewed Datetime", false,
                DatePicker("ReviewedDatetime", false, fireAlarmSystemChecklist.ReviewedDatetime,
                    value => fireAlarmSystemChecklist.ReviewedDatetime = value, () => fireAlarmSystemChecklist.ReviewedDatetime));
        }

        /// <summary>
        /// Save is a submit button with no click handler and relies on the enclosing form to raise
        /// Submit; Cancel closes the dialog directly, without submitting.
        /// </summary>
        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenButton>(0);
            builder.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Primary);
            builder.AddComponentParameter(2, "ButtonType", ButtonType.Submit);
            builder.AddComponentParameter(3, "Icon", "save");
            builder.AddComponentParameter(4, "Text", "Save");
            builder.AddComponentParameter(5, "Variant", Variant.Flat);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(6);
            builder.AddComponentParameter(7, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(8, "Text", "Cancel");
            builder.AddComponentParameter(9, "Variant", Variant.Flat);
            builder.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
            builder.CloseComponent();
        }

        /// <summary>
        /// A field is visible by default; Visible=false is only emitted when hidden, so visible
        /// fields keep the component's own default.
        /// </summary>
        private static void AddFormField(RenderTreeBuilder builder, int sequence, string text, bool visible, RenderFragment content, RenderFragment helper = null)
        {
            // The region gives each field its own sequence scope, which lets every helper restart
            // numbering at 0 without clashing with other fields; the outer sequence (0 to 9) tells
            // the fields apart.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            if (!visible)
            {
                builder.AddComponentParameter(3, "Visible", false);
            }
            builder.AddAttribute(4, "ChildContent", content);
            // Only the ChecklistDate field passes a helper, here its required validator.
            if (helper != null)
            {
                builder.AddAttribute(5, "Helper", helper);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment rather than rendering at once, so it can be passed as a field's
        /// ChildContent and run inside that field's region.
        /// </summary>
        private RenderFragment DropDown(List<string> data, string name, string maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(3, "Name", name);
            // Added as a plain string attribute rather than a typed parameter, unlike the other
            // settings.
            builder.AddAttribute(4, "MaxLength", maxLength);
            builder.AddComponentParameter(5, "Value", value);
            // ValueChanged writes the pick back into the record, and ValueExpression names the
            // bound property so the form can tie validation to it.
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Generic so one helper serves both the DateTime and DateTime? properties; TValue is
        /// inferred from the value argument.
        /// </summary>
        private RenderFragment DatePicker<TValue>(string name, bool visible, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenDatePicker<TValue>>(0);
            builder.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy ");
            builder.AddComponentParameter(2, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(3, "Name", name);
            if (!visible)
            {
                builder.AddComponentParameter(4, "Visible", false);
            }
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// For example, Remark passes null for maxLength and gets no limit, while DoneBy passes 100
        /// and is capped at 100 characters.
        /// </summary>
        private RenderFragment TextBox(string name, long? maxLength, bool readOnly, bool visible, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(2, "Name", name);
            // MaxLength, ReadOnly and Visible are each emitted only when they differ from the
            // default, and each keeps its own fixed sequence number so the diff stays stable.
            if (maxLength.HasValue)
            {
                builder.AddComponentParameter(3, "MaxLength", maxLength);
            }
            if (readOnly)
            {
                builder.AddComponentParameter(4, "ReadOnly", true);
            }
            if (!visible)
            {
                builder.AddComponentParameter(5, "Visible", false);
            }
            builder.AddComponentParameter(6, "Value", value);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(8, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Attaches to the input whose Name equals the given component string and shows the given
        /// text when that input is empty.
        /// </summary>
        private static RenderFragment RequiredValidator(string component, string text) => builder =>
        {
            builder.OpenComponent<RadzenRequiredValidator>(0);
            builder.AddComponentParameter(1, "Component", component);
            builder.AddComponentParameter(2, "Text", text);
            builder.CloseComponent();
        };
    }
}
