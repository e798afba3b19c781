/*
 * Renders a form for creating one audit action record and saves it through
 * AOL_AuditActionsService. OnInitializedAsync creates an empty model. BuildRenderTree then builds,
 * by hand, a page title and a column holding an error alert and a template form bound to that
 * model. BuildFields adds one labelled field per model property through the TextInput, DateInput
 * and NumericInput fragment factories, which write edits straight back into the shared auditAction
 * object. Submitting saves the model and closes the surrounding dialog with it as the result, a
 * failed save shows the alert instead, and Cancel closes the dialog with null.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Authorize requires an authenticated user, and Route also makes the component reachable by
    /// navigating to this path.
    /// </summary>
    [Authorize]
    [Route("/add-audit-action")]
    public class AddAuditAction : ComponentBase
    {
        /// <summary>
        /// Inline CSS given to every input so it fills the width of its form field.
        /// </summary>
        private const string FieldStyle = "display: block; width: 100%";
        /// <summary>
        /// Display and parse pattern passed to every date picker: two-digit day, then two-digit
        /// month, then four-digit year.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy";

        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Used only to close the hosting dialog and hand a result back to whoever opened it.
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
        /// Its CreateAuditAction is the only persistence call the component makes, from FormSubmit.
        /// </summary>
        [Inject]
        public AOL_AuditActionsService AOL_AuditActionsService { get; set; }
        /// <summary>
        /// FormSubmit sets this when the save throws, and BuildColumnContent reads it as the
        /// alert's visibility.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The single model instance shared by the form's Data, every field binding and the save
        /// call, so edits and the saved object are the same reference.
        /// </summary>
        protected BriviTro.Models.AOL_AuditActions.AuditAction auditAction;

        /// <summary>
        /// The body contains no await, so the model is assigned before the first render.
        /// BuildFields relies on this because it dereferences auditAction without a null check.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            auditAction = new BriviTro.Models.AOL_AuditActions.AuditAction();
        }
        [Inject]
        protected SecurityService Security { get; set; }


        /// <summary>
        /// Runs when the form raises Submit. The submitted model argument is discarded; this method
        /// reads the auditAction field, which is the same object.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // Awaited first, so the dialog closes only after the create call completes without
                // throwing.
                await AOL_AuditActionsService.CreateAuditAction(auditAction);
                // Passes the saved model as the dialog result, letting the opener tell a save
                // apart from a cancel, which returns null.
                DialogService.Close(auditAction);
            }
            catch (Exception)
            {
                // The dialog stays open with the entered values intact. Because the callback's
                // receiver is this component, it re-renders after the handler returns and the
                // alert appears.
                errorVisible = true;
            }
        }

        /// <summary>
        /// Closes without saving and returns null as the dialog result.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Sequence numbers are literal and fixed per position, which Blazor's diffing needs to
        /// match elements between renders. Each nested RenderFragment starts its own numbering at
        /// 0, so a new element needs a number not already used in the same method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add AuditAction")));
            builder.CloseComponent();
            builder.OpenComponent<RadzenColumn>(2);
            // Boxed as int? to match the column's nullable size parameter. The value 12 spans the
            // full width of Radzen's 12-column grid at medium size.
            builder.AddComponentParameter(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumnContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// The alert comes first so it sits above the form. Its Visible follows errorVisible on
        /// every render.
        /// </summary>
        private void BuildColumnContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save AuditAction")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<BriviTro.Models.AOL_AuditActions.AuditAction>>(7);
            builder.AddComponentParameter(8, "Data", auditAction);
            // This stays true in practice because OnInitializedAsync always assigns the model
            // before rendering.
            builder.AddComponentParameter(9, "Visible", auditAction != null);
            // This overload takes a parameterless Func<Task>, so the form's model argument is
            // dropped. Using this as the receiver makes the component re-render after FormSubmit
            // finishes.
            builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<BriviTro.Models.AOL_AuditActions.AuditAction>(this, FormSubmit));
            // The EditContext argument is ignored, and the lambda returns BuildFormContent as the
            // form's body.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        /// <summary>
        /// A vertical stack of fields, followed by a horizontal row of buttons aligned to the end
        /// with a 0.5rem gap.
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

        private void BuildFields(RenderTreeBuilder builder)
        {
            // Finds its input by name, so "Id" must match the Name passed to the Id NumericInput
            // below. Id is the only field given a validator here.
            RenderFragment idValidator = validator =>
            {
                validator.OpenComponent<RadzenRequiredValidator>(0);
                validator.AddComponentParameter(1, "Component", "Id");
                validator.AddComponentParameter(2, "Text", "Id is required");
                validator.CloseComponent();
            };

            // The validator goes into the field's Helper slot. NumericInput's type argument is
            // inferred from the type of the Id property.
            AddFormField(builder, 0, "Id", NumericInput("Id", auditAction.Id, value => auditAction.Id = value, () => auditAction.Id), idValidator);
            AddFormField(builder, 1, "Organization", TextInput("Organization", 200, auditAction.Organization, value => auditAction.Organization = value, () => auditAction.Organization));
            AddFormField(builder, 2, "Site", TextInput("Site", 50, auditAction.Site, value => auditAction.Site = value, () => auditAction.Site));
            AddFormField(builder, 3, "Action Date", DateInput("ActionDate", auditAction.ActionDate, value => auditAction.ActionDate = value, () => auditAction.ActionDate));
            AddFormField(builder, 4, "Responsible Person", TextInput("ResponsiblePerson", 150, auditAction.ResponsiblePerson, value => auditAction.ResponsiblePerson = value, () => auditAction.ResponsiblePerson));
            AddFormField(builder, 5, "Responsible Sso", TextInput("ResponsibleSso", 50, auditAction.ResponsibleSso, value => auditAction.ResponsibleSso = value, () => auditAction.ResponsibleSso));
            AddFormField(builder, 6, "Action Title", TextInput("ActionTitle", 300, auditAction.ActionTitle, value => auditAction.ActionTitle = value, () => auditAction.ActionTitle));
            AddFormField(builder, 7, "Audit Type", TextInput("AuditType", 100, auditAction.AuditType, value => auditAction.AuditType = value, () => auditAction.AuditType));
            AddFormField(builder, 8, "Audit Type Group", TextInput("AuditTypeGroup", 150, auditAction.AuditTypeGroup, value => auditAction.AuditTypeGroup = value, () => auditAction.AuditTypeGroup));
            AddFormField(builder, 9, "Action Type", TextInput("ActionType", 100, auditAction.ActionType, value => auditAction.ActionType = value, () => auditAction.ActionType));
            AddFormField(builder, 10, "Action Category", TextInput("ActionCategory", 100, auditAction.ActionCategory, value => auditAction.ActionCategory = value, () => auditAction.ActionCategory));
            AddFormField(builder, 11, "Action Category Group", TextInput("ActionCategoryGroup", 150, auditAction.ActionCategoryGroup, value => auditAction.ActionCategoryGroup = value, () => auditAction.ActionCategoryGroup));
            AddFormField(builder, 12, "Contractor Name", TextInput("ContractorName", 200, auditAction.ContractorName, value => auditAction.ContractorName = value, () => auditAction.ContractorName));
            AddFormField(builder, 13, "Observation Type", TextInput("ObservationType", 100, auditAction.ObservationType, value => auditAction.ObservationType = value, () => auditAction.ObservationType));
            AddFormField(builder, 14, "Potential Incident Modality", TextInput("PotentialIncidentModality", 200, auditAction.PotentialIncidentModality, value => auditAction.PotentialIncidentModality = value, () => auditAction.PotentialIncidentModality));
            AddFormField(builder, 15, "Immediate Cause", TextInput("ImmediateCause", 300, auditAction.ImmediateCause, value => auditAction.ImmediateCause = value, () => auditAction.ImmediateCause));
            AddFormField(builder, 16, "Nature Of Risk", TextInput("NatureOfRisk", 200, auditAction.NatureOfRisk, value => auditAction.NatureOfRisk = value, () => auditAction.NatureOfRisk));
            // A null maxLength means TextInput emits no MaxLength, so the box has no length limit.
            AddFormField(builder, 17, "Specifics", TextInput("Specifics", null, auditAction.Specifics, value => auditAction.Specifics = value, () => auditAction.Specifics));
            AddFormField(builder, 18, "World Region", TextInput("WorldRegion", 100, auditAction.WorldRegion, value => auditAction.WorldRegion = value, () => auditAction.WorldRegion));
            AddFormField(builder, 19, "Country", TextInput("Country", 100, auditAction.Country, value => auditAction.Country = value, () => auditAction.Country));
            AddFormField(builder, 20, "Sub Site", TextInput("SubSite", 100, auditAction.SubSite, value => auditAction.SubSite = value, () => auditAction.SubSite));
            AddFormField(builder, 21, "Zone", TextInput("Zone", 100, auditAction.Zone, value => auditAction.Zone = value, () => auditAction.Zone));
            AddFormField(builder, 22, "Area", TextInput("Area", 100, auditAction.Area, value => auditAction.Area = value, () => auditAction.Area));
            AddFormField(builder, 23, "Risk Category", TextInput("RiskCategory", 100, auditAction.RiskCategory, value => auditAction.RiskCategory = value, () => auditAction.RiskCategory));
            AddFormField(builder, 24, "Closure Category", TextInput("ClosureCategory", 100, auditAction.ClosureCategory, value => auditAction.ClosureCategory = value, () => auditAction.ClosureCategory));
            AddFormField(builder, 25, "Observation", TextInput("Observation", null, auditAction.Observation, value => auditAction.Observation = value, () => auditAction.Observation));
            AddFormField(builder, 26, "Action", TextInput("Action", null, auditAction.Action, value => auditAction.Action = value, () => auditAction.Action));
            AddFormField(builder, 27, "Multiple Email Cc", TextInput("MultipleEmailCc", null, auditAction.MultipleEmailCc, value => auditAction.MultipleEmailCc = value, () => auditAction.MultipleEmailCc));
            AddFormField(builder, 28, "Auditor", TextInput("Auditor", 150, auditAction.Auditor, value => auditAction.Auditor = value, () => auditAction.Auditor));
            AddFormField(builder, 29, "Contact Phone", TextInput("ContactPhone", 50, auditAction.ContactPhone, value => auditAction.ContactPhone = value, () => auditAction.ContactPhone));
            AddFormField(builder, 30, "Date Closed", DateInput("DateClosed", auditAction.DateClosed, value => auditAction.DateClosed = value, () => auditAction.DateClosed));
            AddFormField(builder, 31, "Work In Progress Notes", TextInput("WorkInProgressNotes", null, auditAction.WorkInProgressNotes, value => auditAction.WorkInProgressNotes = value, () => auditAction.WorkInProgressNotes));
            AddFormField(builder, 32, "Closure Comment", TextInput("ClosureComment", null, auditAction.ClosureComment, value => auditAction.ClosureComment = value, () => auditAction.ClosureComment));
            AddFormField(builder, 33, "Closed By", TextInput("ClosedBy", 150, auditAction.ClosedBy, value => auditAction.ClosedBy = value, () => auditAction.ClosedBy));
            AddFormField(builder, 34, "Action Status", TextInput("ActionStatus", 100, auditAction.ActionStatus, value => auditAction.ActionStatus = value, () => auditAction.ActionStatus));
            AddFormField(builder, 35, "Closure Due Date", DateInput("ClosureDueDate", auditAction.ClosureDueDate, value => auditAction.ClosureDueDate = value, () => auditAction.ClosureDueDate));
            AddFormField(builder, 36, "Original Closure Due Date", DateInput("OriginalClosureDueDate", auditAction.OriginalClosureDueDate, value => auditAction.OriginalClosureDueDate = value, () => auditAction.OriginalClosureDueDate));
            AddFormField(builder, 37, "Due Date Request Approver", TextInput("DueDateRequestApprover", 150, auditAction.DueDateRequestApprover, value => auditAction.DueDateRequestApprover = value, () => auditAction.DueDateRequestApprover));
            AddFormField(builder, 38, "Closure Verification Status", TextInput("ClosureVerificationStatus", 100, auditAction.ClosureVerificationStatus, value => auditAction.ClosureVerificationStatus = value, () => auditAction.ClosureVerificationStatus));
            AddFormField(builder, 39, "Closure Verification By", TextInput("ClosureVerificationBy", 150, auditAction.ClosureVerificationBy, value => auditAction.ClosureVerificationBy = value, () => auditAction.ClosureVerificationBy));
            AddFormField(builder, 40, "Closure Verified Date", DateInput("ClosureVerifiedDate", auditAction.ClosureVerifiedDate, value => auditAction.ClosureVerifiedDate = value, () => auditAction.ClosureVerifiedDate));
            AddFormField(builder, 41, "Closure Verification Comment", TextInput("ClosureVerificationComment", null, auditAction.ClosureVerificationComment, value => auditAction.ClosureVerificationComment = value, () => auditAction.ClosureVerificationComment));
            AddFormField(builder, 42, "Caparequired", TextInput("Caparequired", 50, auditAction.Caparequired, value => auditAction.Caparequired = value, () => auditAction.Caparequired));
            AddFormField(builder, 43, "Investigation Details", TextInput("InvestigationDetails", null, auditAction.InvestigationDetails, value => auditAction.InvestigationDetails = value, () => auditAction.InvestigationDetails));
            AddFormField(builder, 44, "Root Cause", TextInput("RootCause", null, auditAction.RootCause, value => auditAction.RootCause = value, () => auditAction.RootCause));
            AddFormField(builder, 45, "Effectivity Date", DateInput("EffectivityDate", auditAction.EffectivityDate, value => auditAction.EffectivityDate = value, () => auditAction.EffectivityDate));
            AddFormField(builder, 46, "Effectivity Information", TextInput("EffectivityInformation", null, auditAction.EffectivityInformation, value => auditAction.EffectivityInformation = value, () => auditAction.EffectivityInformation));
            AddFormField(builder, 47, "Reference", TextInput("Reference", 200, auditAction.Reference, value => auditAction.Reference = value, () => auditAction.Reference));
            AddFormField(builder, 48, "Reference Id", TextInput("ReferenceId", 100, auditAction.ReferenceId, value => auditAction.ReferenceId = value, () => auditAction.ReferenceId));
            AddFormField(builder, 49, "Update History", TextInput("UpdateHistory", null, auditAction.UpdateHistory, value => auditAction.UpdateHistory = value, () => auditAction.UpdateHistory));
            AddFormField(builder, 50, "Days Open", NumericInput("DaysOpen", auditAction.DaysOpen, value => auditAction.DaysOpen = value, () => auditAction.DaysOpen));
            AddFormField(builder, 51, "Days Past Closure Due", NumericInput("DaysPastClosureDue", auditAction.DaysPastClosureDue, value => auditAction.DaysPastClosureDue = value, () => auditAction.DaysPastClosureDue));
            // 52 is the last sequence number used. Because AddFormField wraps each field in its
            // own region, only these outer numbers need to be unique and ascending.
            AddFormField(builder, 52, "Created On", DateInput("CreatedOn", auditAction.CreatedOn, value => auditAction.CreatedOn = value, () => auditAction.CreatedOn));
        }

        /// <summary>
        /// Save is a submit button with no Click handler, so clicking it submits the enclosing form
        /// and reaches FormSubmit through Submit. Cancel is a plain button wired to
        /// CancelButtonClick.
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
        /// OpenRegion gives each field its own sequence scope, so the inner numbers 0 to 4 can
        /// repeat across the 53 calls without clashing. The sequence argument must be unique among
        /// its siblings.
        /// </summary>
        private static void AddFormField(RenderTreeBuilder builder, int sequence, string label, RenderFragment input, RenderFragment helper = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", label);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", input);
            // Helper is added only when supplied. In this form only the Id field passes one.
            if (helper != null)
            {
                builder.AddAttribute(4, "Helper", helper);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a closure over its arguments, so the value it shows is the one read when
        /// BuildFields ran, not a live read of the model.
        /// </summary>
        private RenderFragment TextInput(string name, long? maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => input =>
        {
            input.OpenComponent<RadzenTextBox>(0);
            input.AddComponentParameter(1, "Style", FieldStyle);
            input.AddComponentParameter(2, "Name", name);
            // For example, Organization passes 200 and gets MaxLength 200, while Specifics passes
            // null and sequence 3 is skipped. Skipping is allowed because sequence numbers only
            // need to ascend.
            if (maxLength.HasValue)
            {
                input.AddComponentParameter(3, "MaxLength", maxLength);
            }
            input.AddComponentParameter(4, "Value", value);
            // Wraps the setter as an EventCallback<string> whose receiver is this component, so
            // each change triggers a re-render with the updated value.
            input.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            // The expression identifies the model property to the form's EditContext, for example
            // for validation messages.
            input.AddComponentParameter(6, "ValueExpression", valueExpression);
            input.CloseComponent();
        };

        /// <summary>
        /// Every date property goes through this factory, and all of them use the shared DateFormat
        /// and FieldStyle.
        /// </summary>
        private RenderFragment DateInput(string name, DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression) => input =>
        {
            input.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            input.AddComponentParameter(1, "DateFormat", DateFormat);
            input.AddComponentParameter(2, "Style", FieldStyle);
            input.AddComponentParameter(3, "Name", name);
            // A null date is passed as a null parameter value, so the picker starts empty.
            input.AddComponentParameter(4, "Value", (object)value);
            input.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            input.AddComponentParameter(6, "ValueExpression", valueExpression);
            input.CloseComponent();
        };

        /// <summary>
        /// Generic so RadzenNumeric&lt;TValue&gt; matches the exact numeric type of each bound
        /// property, such as Id, DaysOpen or DaysPastClosureDue. No minimum or maximum bounds are
        /// set.
        /// </summary>
        private RenderFragment NumericInput<TValue>(string name, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression) => input =>
        {
            input.OpenComponent<RadzenNumeric<TValue>>(0);
            input.AddComponentParameter(1, "Style", FieldStyle);
            input.AddComponentParameter(2, "Name", name);
            input.AddComponentParameter(3, "Value", value);
            input.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            input.AddComponentParameter(5, "ValueExpression", valueExpression);
            input.CloseComponent();
        };
    }
}
