/*
 * Loads one project closure record by the Id parameter into a Radzen dialog form, lets the user
 * edit it, then either saves it and closes the dialog with the record or closes with null.
 * OnInitializedAsync fills the projectClosure field that all bindings read and write.
 * BuildRenderTree lays out an error alert, the form and its Save and Cancel buttons. Each of the
 * sixteen inputs comes from one of three factories, TextField, NumericField or DateField; each
 * returns a RenderFragment holding a getter, a setter and a binding expression for one property.
 * Every input is editable, and only Project Id and Project Title carry a required validator.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro;
using BriviTro.Models.AOL_Project;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/edit-project-closure")]
    public class EditProjectClosure : ComponentBase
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

        [Inject]
        public AOL_ProjectService AOL_ProjectService { get; set; }

        /// <summary>
        /// Used both to load the record and as the key for the update in FormSubmit.
        /// OnInitializedAsync runs once, so a later change of Id does not reload the record.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        /// <summary>
        /// Shown through the alert's Visible parameter. It is set only when the update throws and
        /// is never cleared here, so after one failure the alert stays visible for the life of the
        /// dialog.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Null until the load finishes. Every field's getter and setter dereferences it, and the
        /// form's Visible parameter checks it.
        /// </summary>
        protected ProjectClosure projectClosure;

        protected override async Task OnInitializedAsync()
        {
            // Only loads the record; no value is changed before the user edits, so saving without
            // edits writes back what was loaded.
            projectClosure = await AOL_ProjectService.GetProjectClosureById(Id);
        }
        [Inject]
        protected SecurityService Security { get; set; }

        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                // The update is awaited before closing, so if it throws, the dialog stays open
                // with the user's edits in the bound record.
                await AOL_ProjectService.UpdateProjectClosure(Id, projectClosure);
                // A non-null dialog result tells the caller the record was saved, while Cancel
                // closes with null.
                DialogService.Close(projectClosure);
            }
            catch (Exception)
            {
                // The exception is swallowed; the user sees only the generic alert text.
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            // The dialog closes with null. Edits already pushed into projectClosure through the
            // bindings are not reverted here.
            DialogService.Close(null);
        }

        /// <summary>
        /// Sequence numbers restart at 0 inside each nested lambda because each ChildContent
        /// fragment has its own sequence scope. Within one scope they must stay fixed constants so
        /// Blazor's diff can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Edit ProjectClosure")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            builder.AddComponentParameter(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(0);
                column.AddComponentParameter(1, "Shade", Shade.Lighter);
                column.AddComponentParameter(2, "Variant", Variant.Flat);
                column.AddComponentParameter(3, "Size", AlertSize.Small);
                column.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
                column.AddComponentParameter(5, "Visible", errorVisible);
                column.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save ProjectClosure")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<ProjectClosure>>(7);
                column.AddComponentParameter(8, "Data", projectClosure);
                // Keeps the form hidden while projectClosure is still null, before the load
                // completes.
                column.AddComponentParameter(9, "Visible", projectClosure != null);
                // FormSubmit ignores the record Radzen hands to Submit and saves the field, which
                // is the same object given as Data.
                column.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<ProjectClosure>(this, FormSubmit));
                column.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(0);
                    form.AddAttribute(1, "ChildContent", (RenderFragment)(fields =>
                    {
                        // AddContent with a fragment gives each field its own frame at sequence 0
                        // to 15, so the returned fragments can number their inner frames from 0.
                        // getValue runs when the fragment renders, so it reads the value current
                        // at that render.
                        fields.AddContent(0, TextField("Project Id", "ProjectId", 255, "ProjectId is required",
                            () => projectClosure.ProjectId, value => projectClosure.ProjectId = value, () => projectClosure.ProjectId));
                        fields.AddContent(1, TextField("Project Title", "ProjectTitle", 255, "ProjectTitle is required",
                            () => projectClosure.ProjectTitle, value => projectClosure.ProjectTitle = value, () => projectClosure.ProjectTitle));
                        // A null maxLength and a null requiredText give an unbounded, optional
                        // text box.
                        fields.AddContent(2, TextField("Closure Summary", "ClosureSummary", null, null,
                            () => projectClosure.ClosureSummary, value => projectClosure.ClosureSummary = value, () => projectClosure.ClosureSummary));
                        fields.AddContent(3, TextField("Lessons Learned", "LessonsLearned", null, null,
                            () => projectClosure.LessonsLearned, value => projectClosure.LessonsLearned = value, () => projectClosure.LessonsLearned));
                        // Bound as decimal?, so the property can hold null as well as a number.
                        fields.AddContent(4, NumericField("Final Cost", "FinalCost",
                            () => projectClosure.FinalCost, value => projectClosure.FinalCost = value, () => projectClosure.FinalCost));
                        fields.AddContent(5, NumericField("Cost Variance", "CostVariance",
                            () => projectClosure.CostVariance, value => projectClosure.CostVariance = value, () => projectClosure.CostVariance));
                        // Limits differ per field: 255 for id and title, 100 here, 50 for status
                        // and rating, and 225 for the two additional text fields. MaxLength only
                        // limits the input element; no validator on this page checks length.
                        fields.AddContent(6, TextField("Manager Approved By", "ManagerApprovedBy", 100, null,
                            () => projectClosure.ManagerApprovedBy, value => projectClosure.ManagerApprovedBy = value, () => projectClosure.ManagerApprovedBy));
                        fields.AddContent(7, DateField("Manager Approval Date", "ManagerApprovalDate",
                            () => projectClosure.ManagerApprovalDate, value => projectClosure.ManagerApprovalDate = value, () => projectClosure.ManagerApprovalDate));
                        fields.AddContent(8, TextField("Closure Status", "ClosureStatus", 50, null,
                            () => projectClosure.ClosureStatus, value => projectClosure.ClosureStatus = value, () => projectClosure.ClosureStatus));
                        fields.AddContent(9, DateField("Closure Date", "ClosureDate",
                            () => projectClosure.ClosureDate, value => projectClosure.ClosureDate = value, () => projectClosure.ClosureDate));
                        fields.AddContent(10, TextField("Project Rating", "ProjectRating", 50, null,
                            () => projectClosure.ProjectRating, value => projectClosure.ProjectRating = value, () => projectClosure.ProjectRating));
                        fields.AddContent(11, TextField("Client Feedback", "ClientFeedback", null, null,
                            () => projectClosure.ClientFeedback, value => projectClosure.ClientFeedback = value, () => projectClosure.ClientFeedback));
                        fields.AddContent(12, TextField("Additional Field2", "AdditionalField2", 225, null,
                            () => projectClosure.AdditionalField2, value => projectClosure.AdditionalField2 = value, () => projectClosure.AdditionalField2));
                        fields.AddContent(13, TextField("Additional Field3", "AdditionalField3", 225, null,
                            () => projectClosure.AdditionalField3, value => projectClosure.AdditionalField3 = value, () => projectClosure.AdditionalField3));
                        fields.AddContent(14, DateField("Additional Datetime1", "AdditionalDatetime1",
                            () => projectClosure.AdditionalDatetime1, value => projectClosure.AdditionalDatetime1 = value, () => projectClosure.AdditionalDatetime1));
                        fields.AddContent(15, DateField("Additional Datetime2", "AdditionalDatetime2",
                            () => projectClosure.AdditionalDatetime2, value => projectClosure.AdditionalDatetime2 = value, () => projectClosure.AdditionalDatetime2));
                    }));
                    form.CloseComponent();

                    form.OpenComponent<RadzenStack>(2);
                    form.AddComponentParameter(3, "Style", "margin-top:1rem;");
                    form.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
                    form.AddComponentParameter(5, "AlignItems", AlignItems.Center);
                    form.AddComponentParameter(6, "JustifyContent", JustifyContent.End);
                    form.AddComponentParameter(7, "Gap", "0.5rem");
                    form.AddAttribute(8, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(0);
                        buttons.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Primary);
                        buttons.AddComponentParameter(2, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(3, "Icon", "save");
                        buttons.AddComponentParameter(4, "Text", "Save");
                        buttons.AddComponentParameter(5, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(6);
                        buttons.AddComponentParameter(7, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(8, "Text", "Cancel");
                        buttons.AddComponentParameter(9, "Variant", Variant.Flat);
                        buttons.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a fragment instead of rendering directly, so the caller can place it with
        /// AddContent. setValue and valueExpression must target the same property that getValue
        /// reads; valueExpression is what lets the EditContext identify the field for validation.
        /// </summary>
        private RenderFragment TextField(string text, string name, long? maxLength, string requiredText,
            Func<string> getValue, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            return field =>
            {
                field.OpenComponent<RadzenFormField>(0);
                field.AddComponentParameter(1, "Text", text);
                field.AddComponentParameter(2, "Variant", Variant.Text);
                field.AddAttribute(3, "ChildContent", (RenderFragment)(input =>
                {
                    input.OpenComponent<RadzenTextBox>(0);
                    input.AddComponentParameter(1, "Style", "display: block; width: 100%");
                    input.AddComponentParameter(2, "Name", name);
                    // With maxLength null the MaxLength parameter is not added and the text box
                    // keeps its default. The later sequence numbers stay fixed either way.
                    if (maxLength.HasValue)
                    {
                        input.AddComponentParameter(3, "MaxLength", maxLength);
                    }
                    input.AddComponentParameter(4, "Value", getValue());
                    input.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                    input.AddComponentParameter(6, "ValueExpression", valueExpression);
                    input.CloseComponent();
                }));
                // The validator finds its input by name: its Component parameter is the same name
                // given to the text box, so the two must match. For Project Id this renders the
                // message "ProjectId is required" under the input when it is empty.
                if (requiredText != null)
                {
                    field.AddAttribute(4, "Helper", (RenderFragment)(helper =>
                    {
                        helper.OpenComponent<RadzenRequiredValidator>(0);
                        helper.AddComponentParameter(1, "Component", name);
                        helper.AddComponentParameter(2, "Text", requiredText);
                        helper.CloseComponent();
                    }));
                }
                field.CloseComponent();
            };
        }

        /// <summary>
        /// Follows the TextField pattern without a length limit or a required check. The numeric
        /// input is always editable and bound as decimal?.
        /// </summary>
        private RenderFragment NumericField(string text, string name,
            Func<decimal?> getValue, Action<decimal?> setValue, Expression<Func<decimal?>> valueExpression)
        {
            return field =>
            {
                field.OpenComponent<RadzenFormField>(0);
                field.AddComponentParameter(1, "Text", text);
                field.AddComponentParameter(2, "Variant", Variant.Text);
                field.AddAttribute(3, "ChildContent", (RenderFragment)(input =>
                {
                    input.OpenComponent<RadzenNumeric<decimal?>>(0);
                    input.AddComponentParameter(1, "Style", "display: block; width: 100%");
                    input.AddComponentParameter(2, "Name", name);
                    input.AddComponentParameter(3, "Value", getValue());
                    input.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, setValue));
                    input.AddComponentParameter(5, "ValueExpression", valueExpression);
                    input.CloseComponent();
                }));
                field.CloseComponent();
            };
        }

        /// <summary>
        /// Follows the TextField pattern for nullable dates. The picker displays and parses
        /// day/month/year with 24-hour hours and minutes.
        /// </summary>
        private RenderFragment DateField(string text, string name,
            Func<DateTime?> getValue, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
        {
            return field =>
            {
                field.OpenComponent<RadzenFormField>(0);
                field.AddComponentParameter(1, "Text", text);
                field.AddComponentParameter(2, "Variant", Variant.Text);
                field.AddAttribute(3, "ChildContent", (RenderFragment)(input =>
                {
                    input.OpenComponent<RadzenDatePicker<DateTime?>>(0);
                    input.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy HH:mm");
                    input.AddComponentParameter(2, "Style", "display: block; width: 100%");
                    input.AddComponentParameter(3, "Name", name);
                    input.AddComponentParameter(4, "Value", (object)getValue());
                    input.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
                    input.AddComponentParameter(6, "ValueExpression", valueExpression);
                    input.CloseComponent();
                }));
                field.CloseComponent();
            };
        }
    }
}
