/*
 * Renders a form, built in code with RenderTreeBuilder rather than Razor markup, that creates one
 * new project approval record and returns it through DialogService. OnInitializedAsync creates an
 * empty entity, and every input reads from and writes back to that one shared field.
 * BuildRenderTree nests a full-width column holding an error alert and a template form; the form's
 * content is a stack of fields followed by a row of buttons. On a valid submit the entity goes to
 * the service's create call and the dialog closes with the entity as its result; if the call
 * throws, the alert is shown instead. Small helper methods each return a RenderFragment for one
 * input or validator, so every field is wired the same way.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Data;
using BriviTro.Models.AOL_Project;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users may open this page; the route also lets it load as a page, while
    /// the Close calls pass their result back to whatever opened it through DialogService.
    /// </summary>
    [Authorize]
    [Route("/add-project-approval")]
    public class AddProjectApproval : ComponentBase
    {
        /// <summary>
        /// Shared by every input so that each one fills the full width of its form field.
        /// </summary>
        private const string FieldStyle = "display: block; width: 100%";
        /// <summary>
        /// Custom .NET format string: two-digit day, month, four-digit year, then 24-hour hours and
        /// minutes.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy HH:mm";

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
        /// Persists the new record; CreateProjectApproval is the only member used here.
        /// </summary>
        [Inject]
        public AOL_ProjectService AOL_ProjectService { get; set; }
        /// <summary>
        /// The entity is created before the first render, so BuildFields can read its properties
        /// without null checks; the form's Visible parameter is tied to this field being non-null.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            projectApproval = new BriviTro.Models.AOL_Project.ProjectApproval();
        }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Drives the alert's Visible parameter. It is set only in FormSubmit's catch block, and
        /// nothing in this component clears it.
        /// </summary>
        protected bool errorVisible;
        protected BriviTro.Models.AOL_Project.ProjectApproval projectApproval;

        /// <summary>
        /// Runs from the template form's Submit callback, which Radzen raises only after the form's
        /// validators pass.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_ProjectService.CreateProjectApproval(projectApproval);
                // The dialog closes only after the create call finishes without throwing. The
                // saved entity is passed as the dialog result so the caller can tell a record was
                // added.
                DialogService.Close(projectApproval);
            }
            catch (Exception)
            {
                // The exception is discarded. Blazor re-renders after an EventCallback completes,
                // and that render picks up the flag and shows the alert.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the opener tell a cancel apart from a save, which returns the
            // entity.
            DialogService.Close(null);
        }

        /// <summary>
        /// Every sequence number is a fixed literal per call site because Blazor's diff relies on
        /// them. Numbering restarts at 0 inside each nested RenderFragment, since each fragment has
        /// its own sequence space.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(0, "Add ProjectApproval")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            // 12 of the 12 grid columns, so the form spans the full row at medium widths and
            // above.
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
            // The alert is always part of the tree; only its visibility follows errorVisible.
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alertBuilder => alertBuilder.AddContent(0, "Cannot save ProjectApproval")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<ProjectApproval>>(7);
            builder.AddComponentParameter(8, "Data", projectApproval);
            builder.AddComponentParameter(9, "Visible", projectApproval != null);
            // The form passes the submitted item to the callback, but it is dropped here because
            // FormSubmit reads the projectApproval field directly.
            builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<ProjectApproval>(this, new Func<Task>(FormSubmit)));
            // The form supplies its EditContext to this fragment on each render; the inputs'
            // ValueExpression values tie them to that context.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)BuildFormContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// The EditContext argument is not used. The fragment renders the field stack first, then a
        /// horizontal, right-aligned row holding the buttons.
        /// </summary>
        private RenderFragment BuildFormContent(EditContext context)
        {
            return builder =>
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
            };
        }

        /// <summary>
        /// Each field gets its current value, a setter that writes back to the entity, and an
        /// expression that names the property for the form's validation. Only ProjectId and
        /// ProjectTitle get a required validator. Text limits are 255, 100 or 25 characters; a null
        /// limit sets no MaxLength at all.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            // The validator's Component string must equal the input's Name ("ProjectId" here) for
            // the validator to locate the input it checks.
            AddFormField(builder, "Project Id",
                TextBoxInput("ProjectId", 255, projectApproval.ProjectId, value => projectApproval.ProjectId = value, () => projectApproval.ProjectId),
                RequiredValidator("ProjectId"));
            AddFormField(builder, "Project Title",
                TextBoxInput("ProjectTitle", 255, projectApproval.ProjectTitle, value => projectApproval.ProjectTitle = value, () => projectApproval.ProjectTitle),
                RequiredValidator("ProjectTitle"));
            AddFormField(builder, "Technical Feasibility",
                TextBoxInput("TechnicalFeasibility", 100, projectApproval.TechnicalFeasibility, value => projectApproval.TechnicalFeasibility = value, () => projectApproval.TechnicalFeasibility));
            AddFormField(builder, "Space Feasibility",
                TextBoxInput("SpaceFeasibility", 100, projectApproval.SpaceFeasibility, value => projectApproval.SpaceFeasibility = value, () => projectApproval.SpaceFeasibility));
            AddFormField(builder, "Utility Feasibility",
                TextBoxInput("UtilityFeasibility", 100, projectApproval.UtilityFeasibility, value => projectApproval.UtilityFeasibility = value, () => projectApproval.UtilityFeasibility));
            // A null length means the MaxLength parameter is never added, so the text box has no
            // length limit.
            AddFormField(builder, "Feasibility Comments",
                TextBoxInput("FeasibilityComments", null, projectApproval.FeasibilityComments, value => projectApproval.FeasibilityComments = value, () => projectApproval.FeasibilityComments));
            AddFormField(builder, "Budget Estimate",
                NumericInput("BudgetEstimate", projectApproval.BudgetEstimate, value => projectApproval.BudgetEstimate = value, () => projectApproval.BudgetEstimate));
            AddFormField(builder, "Timeline Estimate",
                TextBoxInput("TimelineEstimate", 100, projectApproval.TimelineEstimate, value => projectApproval.TimelineEstimate = value, () => projectApproval.TimelineEstimate));
            AddFormField(builder, "Feasibility Status",
                TextBoxInput("FeasibilityStatus", 25, projectApproval.FeasibilityStatus, value => projectApproval.FeasibilityStatus = value, () => projectApproval.FeasibilityStatus));
            AddFormField(builder, "Dept Approved By",
                TextBoxInput("DeptApprovedBy", 100, projectApproval.DeptApprovedBy, value => projectApproval.DeptApprovedBy = value, () => projectApproval.DeptApprovedBy));
            AddFormField(builder, "Dept Approved Date",
                DatePickerInput("DeptApprovedDate", projectApproval.DeptApprovedDate, value => projectApproval.DeptApprovedDate = value, () => projectApproval.DeptApprovedDate));
            AddFormField(builder, "Eng Approved By",
                TextBoxInput("EngApprovedBy", 100, projectApproval.EngApprovedBy, value => projectApproval.EngApprovedBy = value, () => projectApproval.EngApprovedBy));
            AddFormField(builder, "Eng Approved Date",
                DatePickerInput("EngApprovedDate", projectApproval.EngApprovedDate, value => projectApproval.EngApprovedDate = value, () => projectApproval.EngApprovedDate));
            AddFormField(builder, "Qa Approved By",
                TextBoxInput("QaApprovedBy", 100, projectApproval.QaApprovedBy, value => projectApproval.QaApprovedBy = value, () => projectApproval.QaApprovedBy));
            AddFormField(builder, "Qa Approved Date",
                DatePickerInput("QaApprovedDate", projectApproval.QaApprovedDate, value => projectApproval.QaApprovedDate = value, () => projectApproval.QaApprovedDate));
            AddFormField(builder, "Safety Approved By",
                TextBoxInput("SafetyApprovedBy", 100, projectApproval.SafetyApprovedBy, value => projectApproval.SafetyApprovedBy = value, () => projectApproval.SafetyApprovedBy));
            AddFormField(builder, "Safety Approved Date",
                DatePickerInput("SafetyApprovedDate", projectApproval.SafetyApprovedDate, value => projectApproval.SafetyApprovedDate = value, () => projectApproval.SafetyApprovedDate));
            AddFormField(builder, "Finance Approved By",
                TextBoxInput("FinanceApprovedBy", 100, projectApproval.FinanceApprovedBy, value => projectApproval.FinanceApprovedBy = value, () => projectApproval.FinanceApprovedBy));
            AddFormField(builder, "Finance Approved Date",
                DatePickerInput("FinanceApprovedDate", projectApproval.FinanceApprovedDate, value => projectApproval.FinanceApprovedDate = value, () => projectApproval.FinanceApprovedDate));
            AddFormField(builder, "Mgmt Approved By",
                TextBoxInput("MgmtApprovedBy", 100, projectApproval.MgmtApprovedBy, value => projectApproval.MgmtApprovedBy = value, () => projectApproval.MgmtApprovedBy));
            AddFormField(builder, "Mgmt Approved Date",
                DatePickerInput("MgmtApprovedDate", projectApproval.MgmtApprovedDate, value => projectApproval.MgmtApprovedDate = value, () => projectApproval.MgmtApprovedDate));
            AddFormField(builder, "Approval Status",
                TextBoxInput("ApprovalStatus", 25, projectApproval.ApprovalStatus, value => projectApproval.ApprovalStatus = value, () => projectApproval.ApprovalStatus));
            AddFormField(builder, "Rejection Reason",
                TextBoxInput("RejectionReason", null, projectApproval.RejectionReason, value => projectApproval.RejectionReason = value, () => projectApproval.RejectionReason));
        }

        /// <summary>
        /// Save has no Click handler: being a submit button, it triggers the form's validation and
        /// Submit path.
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
            // Cancel is a plain button, so pressing it skips validation and only closes the
            // dialog.
            builder.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(CancelButtonClick)));
            builder.CloseComponent();
        }

        /// <summary>
        /// The optional helper is the slot where RequiredValidator is placed. When it is null, the
        /// Helper attribute is left out, and skipping sequence 4 is allowed because sequences only
        /// need to increase.
        /// </summary>
        private static void AddFormField(RenderTreeBuilder builder, string label, RenderFragment input, RenderFragment helper = null)
        {
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", label);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", input);
            if (helper != null)
            {
                builder.AddAttribute(4, "Helper", helper);
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// The value is captured when BuildFields runs, which happens on every render, so the
        /// fragment always shows the entity's latest value. The callback is created with this as
        /// receiver, so each change re-renders this component.
        /// </summary>
        private RenderFragment TextBoxInput(string name, long? maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            return builder =>
            {
                builder.OpenComponent<RadzenTextBox>(0);
                builder.AddComponentParameter(1, "Style", FieldStyle);
                builder.AddComponentParameter(2, "Name", name);
                // A length of null leaves MaxLength unset, so no limit applies.
                if (maxLength.HasValue)
                {
                    builder.AddComponentParameter(3, "MaxLength", maxLength);
                }
                builder.AddComponentParameter(4, "Value", value);
                builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                builder.AddComponentParameter(6, "ValueExpression", valueExpression);
                builder.CloseComponent();
            };
        }

        private RenderFragment NumericInput(string name, decimal? value, Action<decimal?> setValue, Expression<Func<decimal?>> valueExpression)
        {
            return builder =>
            {
                // Using the nullable decimal type lets an empty box bind as null rather than 0.
                builder.OpenComponent<RadzenNumeric<decimal?>>(0);
                builder.AddComponentParameter(1, "Style", FieldStyle);
                builder.AddComponentParameter(2, "Name", name);
                builder.AddComponentParameter(3, "Value", value);
                builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, setValue));
                builder.AddComponentParameter(5, "ValueExpression", valueExpression);
                builder.CloseComponent();
            };
        }

        private RenderFragment DatePickerInput(string name, DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
        {
            return builder =>
            {
                // Shows both date and time in the DateFormat pattern, and binds to a nullable
                // DateTime so an approval date can stay empty.
                builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
                builder.AddComponentParameter(1, "DateFormat", DateFormat);
                builder.AddComponentParameter(2, "Style", FieldStyle);
                builder.AddComponentParameter(3, "Name", name);
                builder.AddComponentParameter(4, "Value", (object)value);
                builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
                builder.AddComponentParameter(6, "ValueExpression", valueExpression);
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Static because it reads no instance state. For "ProjectTitle" the message reads
        /// "ProjectTitle is required".
        /// </summary>
        private static RenderFragment RequiredValidator(string component)
        {
            return builder =>
            {
                builder.OpenComponent<RadzenRequiredValidator>(0);
                builder.AddComponentParameter(1, "Component", component);
                builder.AddComponentParameter(2, "Text", $"{component} is required");
                builder.CloseComponent();
            };
        }
    }
}
