/*
 * Shows an editable form for one audit action record, loads it by Id when the component
 * initializes, and saves it back through the audit-action service. The markup is built by hand in
 * BuildRenderTree: a page title, a danger alert tied to errorVisible, and a template form over the
 * loaded auditAction whose fields come from three helpers for text, date and numeric properties.
 * Each helper gets a getter, a setter and an expression for the same property. The input therefore
 * shows the current value, writes edits straight into auditAction, and lets form validation
 * identify the field. Saving calls the service and closes the hosting dialog with the edited
 * object; cancelling closes it with null; a failed save keeps the dialog open and shows the alert.
 */
using BriviTro.Models.AOL_AuditActions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// With no policy named, the attribute only lets authenticated users reach the page. The route
    /// makes it reachable by URL as well as from a dialog, which the DialogService.Close calls
    /// below rely on.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.Route("/edit-audit-action")]
    public class EditAuditAction : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Inject]
        protected Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        protected Microsoft.AspNetCore.Components.NavigationManager NavigationManager { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.DialogService DialogService { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.TooltipService TooltipService { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.ContextMenuService ContextMenuService { get; set; }

        [Microsoft.AspNetCore.Components.Inject]
        protected Radzen.NotificationService NotificationService { get; set; }

        /// <summary>
        /// Used both to load the record in OnInitializedAsync and to write it back in FormSubmit.
        /// </summary>
        [Microsoft.AspNetCore.Components.Inject]
        public AOL_AuditActionsService AOL_AuditActionsService { get; set; }

        /// <summary>
        /// The route template has no segment for this value, so it is set by whoever renders the
        /// component with parameters. It is the key for both the load and the update.
        /// </summary>
        [Microsoft.AspNetCore.Components.Parameter]
        public int Id { get; set; }

        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            // The first render can happen while this await is pending, so auditAction is still
            // null then. The form's Visible guard covers that, and ComponentBase renders again
            // once the task completes.
            auditAction = await AOL_AuditActionsService.GetAuditActionById(Id);
        }
        /// <summary>
        /// Feeds the alert's Visible parameter. It starts false, so the alert stays hidden until a
        /// save throws.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The record being edited. Every field setter writes into this same instance, and
        /// FormSubmit sends and returns it as is rather than a copy.
        /// </summary>
        protected AuditAction auditAction;

        [Microsoft.AspNetCore.Components.Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Wired to the form's Submit callback, so it only runs after the template form accepts a
        /// submission, including the required check on Id.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                // The key passed is the Id parameter, not auditAction.Id. If the user changes the
                // Id field, the service gets the original key together with an entity carrying the
                // edited value.
                await AOL_AuditActionsService.UpdateAuditAction(Id, auditAction);
                // Only reached when the update did not throw. The caller awaiting the dialog
                // receives the edited object as the dialog result.
                DialogService.Close(auditAction);
            }
            catch (System.Exception)
            {
                // Every exception type is caught and discarded. The dialog stays open with the
                // user's edits intact, and the next render shows the alert.
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            // A null result lets the code that opened the dialog tell a cancel apart from a save,
            // which returns the object.
            DialogService.Close(null);
        }

        /// <summary>
        /// Renders by hand with RenderTreeBuilder, so the literal sequence numbers must stay fixed
        /// and increasing within each builder. The renderer diffs frames by these numbers, and
        /// reordering or reusing them inside one builder breaks efficient updates.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the document title while this component is rendered.
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Edit AuditAction")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            // Twelve of Radzen's twelve grid columns, so the content spans the full width from
            // medium screens up.
            builder.AddComponentParameter(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<RadzenAlert>(6);
                columnBuilder.AddComponentParameter(7, "Shade", Shade.Lighter);
                columnBuilder.AddComponentParameter(8, "Variant", Variant.Flat);
                columnBuilder.AddComponentParameter(9, "Size", AlertSize.Small);
                columnBuilder.AddComponentParameter(10, "AlertStyle", AlertStyle.Danger);
                // Read afresh on every render, so setting errorVisible in FormSubmit's catch is
                // enough to reveal the alert.
                columnBuilder.AddComponentParameter(11, "Visible", errorVisible);
                columnBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(alertBuilder => alertBuilder.AddContent(13, "Cannot save AuditAction")));
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<RadzenTemplateForm<AuditAction>>(14);
                columnBuilder.AddComponentParameter(15, "Data", auditAction);
                // Hiding the form while auditAction is null also keeps the field getters from
                // running, since each getter dereferences auditAction.
                columnBuilder.AddComponentParameter(16, "Visible", auditAction != null);
                // FormSubmit takes no arguments, so this overload ignores the AuditAction the form
                // passes and uses the field directly.
                columnBuilder.AddComponentParameter(17, "Submit", EventCallback.Factory.Create<AuditAction>(this, FormSubmit));
                // The form hands its EditContext to this template. The fields reach the data
                // through auditAction and through their value expressions instead.
                columnBuilder.AddAttribute(18, "ChildContent", (RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<RadzenStack>(19);
                    formBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(stackBuilder =>
                    {
                        // Each helper call gets its own literal sequence, 21 to 73, and opens a
                        // region with it. The helpers can then reuse inner numbers 0 to 13 without
                        // clashing with one another. Id is the only field given required text, so
                        // it alone gets a validator.
                        AddNumericField(stackBuilder, 21, "Id", "Id", () => auditAction.Id, value => auditAction.Id = value, () => auditAction.Id, "Id is required");
                        // The number is passed as MaxLength to the text box. For Organization, 200
                        // means typing stops at 200 characters.
                        AddTextField(stackBuilder, 22, "Organization", "Organization", 200L, () => auditAction.Organization, value => auditAction.Organization = value, () => auditAction.Organization);
                        AddTextField(stackBuilder, 23, "Site", "Site", 50L, () => auditAction.Site, value => auditAction.Site = value, () => auditAction.Site);
                        // Date properties go through the nullable date picker helper, so a record
                        // with no date shows an empty picker.
                        AddDateField(stackBuilder, 24, "Action Date", "ActionDate", () => auditAction.ActionDate, value => auditAction.ActionDate = value, () => auditAction.ActionDate);
                        AddTextField(stackBuilder, 25, "Responsible Person", "ResponsiblePerson", 150L, () => auditAction.ResponsiblePerson, value => auditAction.ResponsiblePerson = value, () => auditAction.ResponsiblePerson);
                        AddTextField(stackBuilder, 26, "Responsible Sso", "ResponsibleSso", 50L, () => auditAction.ResponsibleSso, value => auditAction.ResponsibleSso = value, () => auditAction.ResponsibleSso);
                        AddTextField(stackBuilder, 27, "Action Title", "ActionTitle", 300L, () => auditAction.ActionTitle, value => auditAction.ActionTitle = value, () => auditAction.ActionTitle);
                        AddTextField(stackBuilder, 28, "Audit Type", "AuditType", 100L, () => auditAction.AuditType, value => auditAction.AuditType = value, () => auditAction.AuditType);
                        AddTextField(stackBuilder, 29, "Audit Type Group", "AuditTypeGroup", 150L, () => auditAction.AuditTypeGroup, value => auditAction.AuditTypeGroup = value, () => auditAction.AuditTypeGroup);
                        AddTextField(stackBuilder, 30, "Action Type", "ActionType", 100L, () => auditAction.ActionType, value => auditAction.ActionType = value, () => auditAction.ActionType);
                        AddTextField(stackBuilder, 31, "Action Category", "ActionCategory", 100L, () => auditAction.ActionCategory, value => auditAction.ActionCategory = value, () => auditAction.ActionCategory);
                        AddTextField(stackBuilder, 32, "Action Category Group", "ActionCategoryGroup", 150L, () => auditAction.ActionCategoryGroup, value => auditAction.ActionCategoryGroup = value, () => auditAction.ActionCategoryGroup);
                        AddTextField(stackBuilder, 33, "Contractor Name", "ContractorName", 200L, () => auditAction.ContractorName, value => auditAction.ContractorName = value, () => auditAction.ContractorName);
                        AddTextField(stackBuilder, 34, "Observation Type", "ObservationType", 100L, () => auditAction.ObservationType, value => auditAction.ObservationType = value, () => auditAction.ObservationType);
                        AddTextField(stackBuilder, 35, "Potential Incident Modality", "PotentialIncidentModality", 200L, () => auditAction.PotentialIncidentModality, value => auditAction.PotentialIncidentModality = value, () => auditAction.PotentialIncidentModality);
                        AddTextField(stackBuilder, 36, "Immediate Cause", "ImmediateCause", 300L, () => auditAction.ImmediateCause, value => auditAction.ImmediateCause = value, () => auditAction.ImmediateCause);
                        AddTextField(stackBuilder, 37, "Nature Of Risk", "NatureOfRisk", 200L, () => auditAction.NatureOfRisk, value => auditAction.NatureOfRisk = value, () => auditAction.NatureOfRisk);
                        // A null limit makes the helper skip the MaxLength parameter, so the text
                        // box accepts text of any length.
                        AddTextField(stackBuilder, 38, "Specifics", "Specifics", null, () => auditAction.Specifics, value => auditAction.Specifics = value, () => auditAction.Specifics);
                        AddTextField(stackBuilder, 39, "World Region", "WorldRegion", 100L, () => auditAction.WorldRegion, value => auditAction.WorldRegion = value, () => auditAction.WorldRegion);
                        AddTextField(stackBuilder, 40, "Country", "Country", 100L, () => auditAction.Country, value => auditAction.Country = value, () => auditAction.Country);
                        AddTextField(stackBuilder, 41, "Sub Site", "SubSite", 100L, () => auditAction.SubSite, value => auditAction.SubSite = value, () => auditAction.SubSite);
                        AddTextField(stackBuilder, 42, "Zone", "Zone", 100L, () => auditAction.Zone, value => auditAction.Zone = value, () => auditAction.Zone);
                        AddTextField(stackBuilder, 43, "Area", "Area", 100L, () => auditAction.Area, value => auditAction.Area = value, () => auditAction.Area);
                        AddTextField(stackBuilder, 44, "Risk Category", "RiskCategory", 100L, () => auditAction.RiskCategory, value => auditAction.RiskCategory = value, () => auditAction.RiskCategory);
                        AddTextField(stackBuilder, 45, "Closure Category", "ClosureCategory", 100L, () => auditAction.ClosureCategory, value => auditAction.ClosureCategory = value, () => auditAction.ClosureCategory);
                        AddTextField(stackBuilder, 46, "Observation", "Observation", null, () => auditAction.Observation, value => auditAction.Observation = value, () => auditAction.Observation);
                        AddTextField(stackBuilder, 47, "Action", "Action", null, () => auditAction.Action, value => auditAction.Action = value, () => auditAction.Action);
                        AddTextField(stackBuilder, 48, "Multiple Email Cc", "MultipleEmailCc", null, () => auditAction.MultipleEmailCc, value => auditAction.MultipleEmailCc = value, () => auditAction.MultipleEmailCc);
                        AddTextField(stackBuilder, 49, "Auditor", "Auditor", 150L, () => auditAction.Auditor, value => auditAction.Auditor = value, () => auditAction.Auditor);
                        AddTextField(stackBuilder, 50, "Contact Phone", "ContactPhone", 50L, () => auditAction.ContactPhone, value => auditAction.ContactPhone = value, () => auditAction.ContactPhone);
                        AddDateField(stackBuilder, 51, "Date Closed", "DateClosed", () => auditAction.DateClosed, value => auditAction.DateClosed = value, () => auditAction.DateClosed);
                        AddTextField(stackBuilder, 52, "Work In Progress Notes", "WorkInProgressNotes", null, () => auditAction.WorkInProgressNotes, value => auditAction.WorkInProgressNotes = value, () => auditAction.WorkInProgressNotes);
                        AddTextField(stackBuilder, 53, "Closure Comment", "ClosureComment", null, () => auditAction.ClosureComment, value => auditAction.ClosureComment = value, () => auditAction.ClosureComment);
                        AddTextField(stackBuilder, 54, "Closed By", "ClosedBy", 150L, () => auditAction.ClosedBy, value => auditAction.ClosedBy = value, () => auditAction.ClosedBy);
                        AddTextField(stackBuilder, 55, "Action Status", "ActionStatus", 100L, () => auditAction.ActionStatus, value => auditAction.ActionStatus = value, () => auditAction.ActionStatus);
                        AddDateField(stackBuilder, 56, "Closure Due Date", "ClosureDueDate", () => auditAction.ClosureDueDate, value => auditAction.ClosureDueDate = value, () => auditAction.ClosureDueDate);
                        AddDateField(stackBuilder, 57, "Original Closure Due Date", "OriginalClosureDueDate", () => auditAction.OriginalClosureDueDate, value => auditAction.OriginalClosureDueDate = value, () => auditAction.OriginalClosureDueDate);
                        AddTextField(stackBuilder, 58, "Due Date Request Approver", "DueDateRequestApprover", 150L, () => auditAction.DueDateRequestApprover, value => auditAction.DueDateRequestApprover = value, () => auditAction.DueDateRequestApprover);
                        AddTextField(stackBuilder, 59, "Closure Verification Status", "ClosureVerificationStatus", 100L, () => auditAction.ClosureVerificationStatus, value => auditAction.ClosureVerificationStatus = value, () => auditAction.ClosureVerificationStatus);
                        AddTextField(stackBuilder, 60, "Closure Verification By", "ClosureVerificationBy", 150L, () => auditAction.ClosureVerificationBy, value => auditAction.ClosureVerificationBy = value, () => auditAction.ClosureVerificationBy);
                        AddDateField(stackBuilder, 61, "Closure Verified Date", "ClosureVerifiedDate", () => auditAction.ClosureVerifiedDate, value => auditAction.ClosureVerifiedDate = value, () => auditAction.ClosureVerifiedDate);
                        AddTextField(stackBuilder, 62, "Closure Verification Comment", "ClosureVerificationComment", null, () => auditAction.ClosureVerificationComment, value => auditAction.ClosureVerificationComment = value, () => auditAction.ClosureVerificationComment);
                        AddTextField(stackBuilder, 63, "Caparequired", "Caparequired", 50L, () => auditAction.Caparequired, value => auditAction.Caparequired = value, () => auditAction.Caparequired);
                        AddTextField(stackBuilder, 64, "Investigation Details", "InvestigationDetails", null, () => auditAction.InvestigationDetails, value => auditAction.InvestigationDetails = value, () => auditAction.InvestigationDetails);
                        AddTextField(stackBuilder, 65, "Root Cause", "RootCause", null, () => auditAction.RootCause, value => auditAction.RootCause = value, () => auditAction.RootCause);
                        AddDateField(stackBuilder, 66, "Effectivity Date", "EffectivityDate", () => auditAction.EffectivityDate, value => auditAction.EffectivityDate = value, () => auditAction.EffectivityDate);
                        AddTextField(stackBuilder, 67, "Effectivity Information", "EffectivityInformation", null, () => auditAction.EffectivityInformation, value => auditAction.EffectivityInformation = value, () => auditAction.EffectivityInformation);
                        AddTextField(stackBuilder, 68, "Reference", "Reference", 200L, () => auditAction.Reference, value => auditAction.Reference = value, () => auditAction.Reference);
                        AddTextField(stackBuilder, 69, "Reference Id", "ReferenceId", 100L, () => auditAction.ReferenceId, value => auditAction.ReferenceId = value, () => auditAction.ReferenceId);
                        AddTextField(stackBuilder, 70, "Update History", "UpdateHistory", null, () => auditAction.UpdateHistory, value => auditAction.UpdateHistory = value, () => auditAction.UpdateHistory);
                        // No required text is passed here, so the helper renders no validator for
                        // this field. TValue is inferred from the property type in the lambdas.
                        AddNumericField(stackBuilder, 71, "Days Open", "DaysOpen", () => auditAction.DaysOpen, value => auditAction.DaysOpen = value, () => auditAction.DaysOpen);
                        AddNumericField(stackBuilder, 72, "Days Past Closure Due", "DaysPastClosureDue", () => auditAction.DaysPastClosureDue, value => auditAction.DaysPastClosureDue = value, () => auditAction.DaysPastClosureDue);
                        AddDateField(stackBuilder, 73, "Created On", "CreatedOn", () => auditAction.CreatedOn, value => auditAction.CreatedOn = value, () => auditAction.CreatedOn);
                    }));
                    formBuilder.CloseComponent();

                    // A horizontal row, aligned to the end, that holds the Save and Cancel buttons
                    // below the fields.
                    formBuilder.OpenComponent<RadzenStack>(74);
                    formBuilder.AddComponentParameter(75, "Style", "margin-top:1rem;");
                    formBuilder.AddComponentParameter(76, "Orientation", Orientation.Horizontal);
                    formBuilder.AddComponentParameter(77, "AlignItems", AlignItems.Center);
                    formBuilder.AddComponentParameter(78, "JustifyContent", JustifyContent.End);
                    formBuilder.AddComponentParameter(79, "Gap", "0.5rem");
                    formBuilder.AddAttribute(80, "ChildContent", (RenderFragment)(buttonsBuilder =>
                    {
                        buttonsBuilder.OpenComponent<RadzenButton>(81);
                        buttonsBuilder.AddComponentParameter(82, "ButtonStyle", ButtonStyle.Primary);
                        // As a submit button it triggers the form's validation, and FormSubmit
                        // runs only if validation passes. No Click handler is attached.
                        buttonsBuilder.AddComponentParameter(83, "ButtonType", ButtonType.Submit);
                        buttonsBuilder.AddComponentParameter(84, "Icon", "save");
                        buttonsBuilder.AddComponentParameter(85, "Text", "Save");
                        buttonsBuilder.AddComponentParameter(86, "Variant", Variant.Flat);
                        buttonsBuilder.CloseComponent();

                        buttonsBuilder.OpenComponent<RadzenButton>(87);
                        buttonsBuilder.AddComponentParameter(88, "ButtonStyle", ButtonStyle.Light);
                        buttonsBuilder.AddComponentParameter(89, "Text", "Cancel");
                        buttonsBuilder.AddComponentParameter(90, "Variant", Variant.Flat);
                        // Cancel is a plain button with a Click callback, so it closes the dialog
                        // without validating or saving.
                        buttonsBuilder.AddComponentParameter(91, "Click", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CancelButtonClick));
                        buttonsBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                columnBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a labelled text box bound to one string property of auditAction. The caller
        /// supplies three lambdas over the same property: a getter for the shown value, a setter
        /// for edits, and an expression for validation.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string name, long? maxLength, System.Func<string> getValue, System.Action<string> setValue, System.Linq.Expressions.Expression<System.Func<string>> valueExpression)
        {
            // The region resets sequence numbering. The literals below start at 0 for every call,
            // nested under the caller's sequence.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", label);
            builder.AddComponentParameter(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<RadzenTextBox>(4);
                fieldBuilder.AddComponentParameter(5, "Style", "display: block; width: 100%");
                fieldBuilder.AddComponentParameter(6, "Name", name);
                // With no value, sequence 7 is left out of this render. Gaps are allowed as long
                // as the remaining numbers still increase.
                if (maxLength.HasValue)
                {
                    fieldBuilder.AddComponentParameter(7, "MaxLength", maxLength);
                }
                // The getter is called at render time, so the box always shows the current
                // property value.
                fieldBuilder.AddComponentParameter(8, "Value", getValue());
                // Because the receiver is this component, the component re-renders after each
                // change, after the setter has written the new value into auditAction.
                fieldBuilder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                // Blazor forms use this expression to find the model and property for validation
                // messages. It must name the same property as the getter and setter.
                fieldBuilder.AddComponentParameter(10, "ValueExpression", valueExpression);
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Same pattern as AddTextField, but it binds a nullable DateTime property to a date picker
        /// and has no length limit.
        /// </summary>
        private void AddDateField(RenderTreeBuilder builder, int sequence, string label, string name, System.Func<System.DateTime?> getValue, System.Action<System.DateTime?> setValue, System.Linq.Expressions.Expression<System.Func<System.DateTime?>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", label);
            builder.AddComponentParameter(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<RadzenDatePicker<System.DateTime?>>(4);
                // Dates show day first. For example, the fifth of March shows as 05/03 followed by
                // the four-digit year.
                fieldBuilder.AddComponentParameter(5, "DateFormat", "dd/MM/yyyy");
                fieldBuilder.AddComponentParameter(6, "Style", "display: block; width: 100%");
                fieldBuilder.AddComponentParameter(7, "Name", name);
                // Boxing a DateTime? with no value produces a null reference, so an unset date
                // reaches the picker as null.
                fieldBuilder.AddComponentParameter(8, "Value", (object)getValue());
                fieldBuilder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<System.DateTime?>(this, setValue));
                fieldBuilder.AddComponentParameter(10, "ValueExpression", valueExpression);
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Binds a numeric property of any type to a RadzenNumeric of the same TValue. It adds a
        /// required validator only when requiredText is given.
        /// </summary>
        private void AddNumericField<TValue>(RenderTreeBuilder builder, int sequence, string label, string name, System.Func<TValue> getValue, System.Action<TValue> setValue, System.Linq.Expressions.Expression<System.Func<TValue>> valueExpression, string requiredText = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", label);
            builder.AddComponentParameter(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                // The component type is closed over TValue, so the getter, setter and expression
                // types must all agree with the property.
                fieldBuilder.OpenComponent<RadzenNumeric<TValue>>(4);
                fieldBuilder.AddComponentParameter(5, "Style", "display: block; width: 100%");
                fieldBuilder.AddComponentParameter(6, "Name", name);
                fieldBuilder.AddComponentParameter(7, "Value", getValue());
                fieldBuilder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
                fieldBuilder.AddComponentParameter(9, "ValueExpression", valueExpression);
                fieldBuilder.CloseComponent();
            }));
            // The default null means no validator. Passing any text, even an empty string, adds
            // one.
            if (requiredText != null)
            {
                // Helper is a parameter of the form field and is added after ChildContent, so its
                // sequence 10 follows 3 in the same builder.
                builder.AddAttribute(10, "Helper", (RenderFragment)(helperBuilder =>
                {
                    helperBuilder.OpenComponent<RadzenRequiredValidator>(11);
                    // The validator finds its input by name, so this must equal the Name given to
                    // the numeric input above; for the Id field both are "Id".
                    helperBuilder.AddComponentParameter(12, "Component", name);
                    helperBuilder.AddComponentParameter(13, "Text", requiredText);
                    helperBuilder.CloseComponent();
                }));
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
