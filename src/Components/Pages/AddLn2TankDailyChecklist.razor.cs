/*
 * Fills in one LN2 tank daily checklist entry in a full-width Radzen form and saves it through the
 * checklist service. It closes the surrounding dialog with the new entity, or with null on cancel.
 * OnInitializedAsync prefills the date, time, done time and a "Pending" approval status before the
 * first render. Every field then writes directly into that single model instance. Rendering runs
 * BuildRenderTree, BuildColumnContent and BuildFormContent, then BuildFields and BuildButtons. The
 * field helpers return RenderFragments that AddFormField places inside outlined form fields, each
 * in its own render region.
 */
using BriviTro.Models.LANRAVEX_Checklist2;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/add-ln2-tank-daily-checklist")]
    public class AddLn2TankDailyChecklist : ComponentBase
    {
        /// <summary>
        /// Shared inline style for every input, so each one fills the width of its field.
        /// </summary>
        private const string FieldStyle = "display: block; width: 100%";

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
        /// Set when the create call throws. The alert bound to it shows on the next render, and the
        /// form keeps its values.
        /// </summary>
        protected bool errorVisible;
        protected BriviTro.Models.LANRAVEX_Checklist2.Ln2TankDailyChecklist ln2TankDailyChecklist;

        protected override async Task OnInitializedAsync()
        {
            // ChecklistDate gets today's date at midnight while ChecklistTime keeps the current
            // time of day, so date and time live in separate properties. DoneDatetime carries
            // both.
            ln2TankDailyChecklist = new BriviTro.Models.LANRAVEX_Checklist2.Ln2TankDailyChecklist();
            ln2TankDailyChecklist.ChecklistDate = DateTime.Today;
            ln2TankDailyChecklist.ChecklistTime = TimeOnly.FromDateTime(DateTime.Now);
            ln2TankDailyChecklist.DoneDatetime = DateTime.Now;
            // The Approval Status box is read-only, so the user cannot change this value in the
            // form.
            ln2TankDailyChecklist.ApprovalStatus = "Pending";
        }
        [Inject]
        protected SecurityService Security { get; set; }

        protected async Task FormSubmit()
        {
            try
            {
                // On success the saved model becomes the dialog result. If the service throws,
                // Close is skipped and errorVisible raises the alert.
                await LANRAVEX_Checklist2Service.CreateLn2TankDailyChecklist(ln2TankDailyChecklist);
                DialogService.Close(ln2TankDailyChecklist);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result tells the opener the dialog was cancelled.
            DialogService.Close(null);
        }

        /// <summary>
        /// Options for the Working Status dropdown. The chosen text is stored as is in
        /// WorkingStatus.
        /// </summary>
        private List<string> workingstatus = new List<string>() { "Normal", "Abnormal" };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add Ln2TankDailyChecklist")));
            builder.CloseComponent();

            // SizeMD 12 makes the single column span the full row on medium screens and up.
            builder.OpenComponent<RadzenColumn>(2);
            builder.AddComponentParameter(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumnContent);
            builder.CloseComponent();
        }

        private void BuildColumnContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save Ln2TankDailyChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<Ln2TankDailyChecklist>>(7);
            builder.AddComponentParameter(8, "Data", ln2TankDailyChecklist);
            builder.AddComponentParameter(9, "Visible", ln2TankDailyChecklist != null);
            // The Submit callback runs only after the form's validators pass.
            builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<Ln2TankDailyChecklist>(this, FormSubmit));
            // The form's edit context is ignored. Each render hands back BuildFormContent, which
            // binds to ln2TankDailyChecklist directly.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => new RenderFragment(BuildFormContent)));
            builder.CloseComponent();
        }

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
        /// Sequence numbers 0 to 9 can be consecutive because AddFormField opens a region per call,
        /// giving each field its own numbering space. MaxLength is 150 for Location, 200 for
        /// Checklist Item, 20 for Approval Status and 100 for Done By. Remark passes null and gets
        /// no MaxLength parameter.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            AddFormField(builder, 0, "Location", true,
                TextBox("Location", 150, false, ln2TankDailyChecklist.Location,
                    value => ln2TankDailyChecklist.Location = value,
                    () => ln2TankDailyChecklist.Location));

            AddFormField(builder, 1, "Checklist Item", true,
                TextBox("ChecklistItem", 200, false, ln2TankDailyChecklist.ChecklistItem,
                    value => ln2TankDailyChecklist.ChecklistItem = value,
                    () => ln2TankDailyChecklist.ChecklistItem));

            // This field is passed visible false, so RadzenFormField receives Visible false. It
            // stays bound to ChecklistDate, which already holds today's date. Its required
            // validator goes into the Helper slot.
            AddFormField(builder, 2, "Checklist Date", false,
                DatePicker<DateTime>("ChecklistDate", "dd/MM/yyyy ", ln2TankDailyChecklist.ChecklistDate,
                    value => ln2TankDailyChecklist.ChecklistDate = value,
                    () => ln2TankDailyChecklist.ChecklistDate),
                RequiredValidator("ChecklistDate", "ChecklistDate is required"));

            // Working Status uses its own helper, whose options and binding are fixed to this
            // model.
            AddFormField(builder, 3, "Working Status", true, WorkingStatusDropDown());

            // Tank pressure and storage level are nullable decimals, so leaving them empty stores
            // null.
            AddFormField(builder, 4, "Tank Pressure", true,
                Numeric("TankPressure", ln2TankDailyChecklist.TankPressure,
                    value => ln2TankDailyChecklist.TankPressure = value,
                    () => ln2TankDailyChecklist.TankPressure));

            AddFormField(builder, 5, "Storage Level", true,
                Numeric("StorageLevel", ln2TankDailyChecklist.StorageLevel,
                    value => ln2TankDailyChecklist.StorageLevel = value,
                    () => ln2TankDailyChecklist.StorageLevel));

            AddFormField(builder, 6, "Remark", true,
                TextBox("Remark", null, false, ln2TankDailyChecklist.Remark,
                    value => ln2TankDailyChecklist.Remark = value,
                    () => ln2TankDailyChecklist.Remark));

            AddFormField(builder, 7, "Approval Status", true,
                TextBox("ApprovalStatus", 20, true, ln2TankDailyChecklist.ApprovalStatus,
                    value => ln2TankDailyChecklist.ApprovalStatus = value,
                    () => ln2TankDailyChecklist.ApprovalStatus));

            AddFormField(builder, 8, "Done By", true,
                TextBox("DoneBy", 100, false, ln2TankDailyChecklist.DoneBy,
                    value => ln2TankDailyChecklist.DoneBy = value,
                    () => ln2TankDailyChecklist.DoneBy));

            // Uses DateTime? so the value can be cleared, whereas ChecklistDate is a non-nullable
            // DateTime. The format includes hours and minutes.
            AddFormField(builder, 9, "Done Datetime", true,
                DatePicker<DateTime?>("DoneDatetime", "dd/MM/yyyy HH:mm", ln2TankDailyChecklist.DoneDatetime,
                    value => ln2TankDailyChecklist.DoneDatetime = value,
                    () => ln2TankDailyChecklist.DoneDatetime));
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            // Save is a submit button, so it goes through form validation and the Submit callback
            // rather than a Click handler.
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
        /// Wraps content in an outlined RadzenFormField inside a region keyed by sequence, so the
        /// inner numbers 0 to 5 can repeat across calls. Visible and Helper are written only when
        /// they differ from the defaults. Otherwise the component's own defaults stay in place.
        /// </summary>
        private static void AddFormField(RenderTreeBuilder builder, int sequence, string text, bool visible, RenderFragment content, RenderFragment helper = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Outlined);
            if (!visible)
            {
                builder.AddComponentParameter(3, "Visible", false);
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
        /// The fragment captures value when built, which happens on each render, so it shows the
        /// current model value. MaxLength and ReadOnly are added only when requested. With
        /// maxLength null, no MaxLength parameter is set.
        /// </summary>
        private RenderFragment TextBox(string name, long? maxLength, bool readOnly, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "Style", FieldStyle);
            builder.AddComponentParameter(2, "Name", name);
            if (maxLength.HasValue)
            {
                builder.AddComponentParameter(3, "MaxLength", maxLength);
            }
            if (readOnly)
            {
                builder.AddComponentParameter(4, "ReadOnly", true);
            }
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Generic, so one helper serves both DateTime and DateTime? properties. value is typed
        /// object and passed through unchanged, so its runtime type has to match TValue for the
        /// picker's Value parameter.
        /// </summary>
        private RenderFragment DatePicker<TValue>(string name, string dateFormat, object value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenDatePicker<TValue>>(0);
            builder.AddComponentParameter(1, "DateFormat", dateFormat);
            builder.AddComponentParameter(2, "Style", FieldStyle);
            builder.AddComponentParameter(3, "Name", name);
            builder.AddComponentParameter(6, "Value", value);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddComponentParameter(8, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Numeric input bound to a nullable decimal property. It follows the same
        /// capture-on-render pattern as TextBox.
        /// </summary>
        private RenderFragment Numeric(string name, decimal? value, Action<decimal?> setValue, Expression<Func<decimal?>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenNumeric<decimal?>>(0);
            builder.AddComponentParameter(1, "Style", FieldStyle);
            builder.AddComponentParameter(2, "Name", name);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Reads and writes ln2TankDailyChecklist.WorkingStatus directly rather than taking value
        /// delegates like the other field helpers.
        /// </summary>
        private RenderFragment WorkingStatusDropDown() => builder =>
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddComponentParameter(1, "Data", workingstatus);
            builder.AddComponentParameter(2, "Style", FieldStyle);
            builder.AddComponentParameter(3, "Name", "WorkingStatus");
            builder.AddComponentParameter(5, "Value", ln2TankDailyChecklist.WorkingStatus);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ln2TankDailyChecklist.WorkingStatus = value));
            builder.AddComponentParameter(7, "ValueExpression", (Expression<Func<string>>)(() => ln2TankDailyChecklist.WorkingStatus));
            builder.CloseComponent();
        };

        /// <summary>
        /// The component name has to equal the Name given to the input it checks, here
        /// "ChecklistDate" on the date picker.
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
