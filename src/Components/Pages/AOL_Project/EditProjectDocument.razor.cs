/*
 * Edits one project document inside a Radzen dialog. When the component initialises, it loads the
 * record for the Id parameter from AOL_ProjectService. It then builds the page by hand with
 * RenderTreeBuilder: a title, an error alert and a template form. The form's fields write straight
 * back into the loaded object. Saving sends that object to the service and closes the dialog with
 * it, while Cancel closes the dialog with null.
 */
using BriviTro.Models.AOL_Project;
using BriviTro.Services;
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
    [Route("/edit-project-document")]
    public class EditProjectDocument : ComponentBase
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

        [Parameter]
        public int Id { get; set; }

        protected bool errorVisible;
        /// <summary>
        /// Stays null until OnInitializedAsync finishes, so the form's Visible attribute keeps the
        /// fields from reading it before then.
        /// </summary>
        protected ProjectDocument projectDocument;

        protected override async Task OnInitializedAsync()
        {
            // Runs once when the component initialises, so a later change to Id does not reload
            // the record.
            projectDocument = await AOL_ProjectService.GetProjectDocumentById(Id);
        }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Reached through the template form's Submit callback, which the Save button triggers
        /// because it is a submit button.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_ProjectService.UpdateProjectDocument(Id, projectDocument);
                // Passing the edited object back lets the caller that opened the dialog see the
                // saved values.
                DialogService.Close(projectDocument);
            }
            catch (Exception ex)
            {
                // The exception is dropped and the dialog stays open, with the danger alert shown
                // on the next render.
                errorVisible = true;
            }
        }
        
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null tells the caller that nothing was saved, which differs from the
            // object returned after a successful save.
            DialogService.Close(null);
        }

        /// <summary>
        /// Sequence numbers are literal constants so that Blazor's diff can match each frame across
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit ProjectDocument")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddAttribute(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderColumnContent);
            builder.CloseComponent();
        }

        private void RenderColumnContent(RenderTreeBuilder column)
        {
            column.OpenComponent<RadzenAlert>(0);
            column.AddAttribute(1, "Shade", Shade.Lighter);
            column.AddAttribute(2, "Variant", Variant.Flat);
            column.AddAttribute(3, "Size", AlertSize.Small);
            column.AddAttribute(4, "AlertStyle", AlertStyle.Danger);
            // The alert stays hidden until a failed save sets errorVisible.
            column.AddAttribute(5, "Visible", errorVisible);
            column.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(7, "Cannot save ProjectDocument")));
            column.CloseComponent();

            column.OpenComponent<RadzenTemplateForm<ProjectDocument>>(8);
            column.AddAttribute(9, "Data", projectDocument);
            column.AddAttribute(10, "Visible", projectDocument != null);
            column.AddAttribute(11, "Submit", EventCallback.Factory.Create<ProjectDocument>(this, FormSubmit));
            // The EditContext argument is ignored, and the lambda returns RenderFormContent as the
            // fragment.
            column.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
            column.CloseComponent();
        }

        private void RenderFormContent(RenderTreeBuilder form)
        {
            form.OpenComponent<RadzenStack>(0);
            form.AddAttribute(1, "ChildContent", (RenderFragment)RenderFields);
            form.CloseComponent();

            form.OpenComponent<RadzenStack>(2);
            form.AddAttribute(3, "Style", "margin-top:1rem;");
            form.AddAttribute(4, "Orientation", Orientation.Horizontal);
            form.AddAttribute(5, "AlignItems", AlignItems.Center);
            form.AddAttribute(6, "JustifyContent", JustifyContent.End);
            form.AddAttribute(7, "Gap", "0.5rem");
            form.AddAttribute(8, "ChildContent", (RenderFragment)RenderButtons);
            form.CloseComponent();
        }

        private void RenderFields(RenderTreeBuilder stack)
        {
            // Each text field gets its own region sequence (0–6 and 18), so the numbers inside
            // RenderTextField can repeat. The date picker's frames use 7–17 directly and must not
            // collide with those region numbers.
            RenderTextField(stack, 0, "DOC Id", "ProjectId", 255, true,
                () => projectDocument.ProjectId, value => projectDocument.ProjectId = value,
                () => projectDocument.ProjectId, "ProjectId is required");

            RenderTextField(stack, 1, "Equipment/Instrument ID", "ProjectTitle", 255, true,
                () => projectDocument.ProjectTitle, value => projectDocument.ProjectTitle = value,
                () => projectDocument.ProjectTitle, "ProjectTitle is required");

            RenderTextField(stack, 2, "Document Type", "DocumentType", 100, true,
                () => projectDocument.DocumentType, value => projectDocument.DocumentType = value,
                () => projectDocument.DocumentType, null);

            // Passing false for visible hides this field and the next two, but their values still
            // stay bound to the object.
            RenderTextField(stack, 3, "Document Name", "DocumentName", 255, false,
                () => projectDocument.DocumentName, value => projectDocument.DocumentName = value,
                () => projectDocument.DocumentName, null);

            RenderTextField(stack, 4, "Version", "Version", 50, false,
                () => projectDocument.Version, value => projectDocument.Version = value,
                () => projectDocument.Version, null);

            RenderTextField(stack, 5, "Status", "Status", 50, false,
                () => projectDocument.Status, value => projectDocument.Status = value,
                () => projectDocument.Status, null);

            RenderTextField(stack, 6, "Uploaded By", "UploadedBy", 100, true,
                () => projectDocument.UploadedBy, value => projectDocument.UploadedBy = value,
                () => projectDocument.UploadedBy, null);

            stack.OpenComponent<RadzenFormField>(7);
            stack.AddAttribute(8, "Text", "Uploaded At");
            stack.AddAttribute(9, "Variant", Variant.Text);
            stack.AddAttribute(10, "ChildContent", (RenderFragment)(field =>
            {
                // Built inside the fragment so the date picker can identify the bound property
                // when it validates.
                Expression<Func<DateTime?>> uploadedAtExpression = () => projectDocument.UploadedAt;
                field.OpenComponent<RadzenDatePicker<DateTime?>>(11);
                // Shows day/month/year with a 24-hour time, for example 05/03/2024 14:30.
                field.AddAttribute(12, "DateFormat", "dd/MM/yyyy HH:mm");
                field.AddAttribute(13, "Style", "display: block; width: 100%");
                field.AddAttribute(14, "Name", "UploadedAt");
                field.AddAttribute(15, "Value", projectDocument.UploadedAt);
                field.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => projectDocument.UploadedAt = value));
                field.AddAttribute(17, "ValueExpression", uploadedAtExpression);
                field.CloseComponent();
            }));
            stack.CloseComponent();

            // A null maxLength means no MaxLength attribute is added, so Remarks has no length
            // cap.
            RenderTextField(stack, 18, "Remarks", "Remarks", null, true,
                () => projectDocument.Remarks, value => projectDocument.Remarks = value,
                () => projectDocument.Remarks, null);
        }

        /// <summary>
        /// Renders one labelled text box bound through the getter, setter and expression delegates.
        /// Only a non-null requiredText adds a required validator, which happens just for ProjectId
        /// and ProjectTitle. Visible is set only when hiding, so shown fields keep the component's
        /// default.
        /// </summary>
        private void RenderTextField(RenderTreeBuilder builder, int sequence, string label, string name, long? maxLength, bool visible,
            Func<string> getValue, Action<string> setValue, Expression<Func<string>> valueExpression, string requiredText)
        {
            // The region scopes sequences 0–15 below to this call, so repeated calls from
            // RenderFields reuse the same numbers safely.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", label);
            builder.AddAttribute(2, "Variant", Variant.Text);
            if (!visible)
            {
                builder.AddAttribute(3, "Visible", false);
            }
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(5);
                field.AddAttribute(6, "Style", "display: block; width: 100%");
                // The name here must equal the validator's Component value, so that
                // RadzenRequiredValidator finds this text box.
                field.AddAttribute(7, "Name", name);
                if (maxLength.HasValue)
                {
                    // MaxLength is added only when a limit is given, so sequence 8 is simply
                    // absent for uncapped fields.
                    field.AddAttribute(8, "MaxLength", maxLength);
                }
                // The getter is read on every render, so the box always shows the object's current
                // value.
                field.AddAttribute(9, "Value", getValue());
                // Each keystroke-level change writes through the setter into projectDocument, so
                // edits apply to the loaded object before saving.
                field.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                field.AddAttribute(11, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            if (requiredText != null)
            {
                builder.AddAttribute(12, "Helper", (RenderFragment)(helper =>
                {
                    helper.OpenComponent<RadzenRequiredValidator>(13);
                    // Matches the Name given to the text box at sequence 7.
                    helper.AddAttribute(14, "Component", name);
                    helper.AddAttribute(15, "Text", requiredText);
                    helper.CloseComponent();
                }));
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The Save button has no Click handler because its Submit type routes through the form's
        /// Submit callback. Cancel calls CancelButtonClick directly.
        /// </summary>
        private void RenderButtons(RenderTreeBuilder buttons)
        {
            buttons.OpenComponent<RadzenButton>(0);
            buttons.AddAttribute(1, "ButtonStyle", ButtonStyle.Primary);
            buttons.AddAttribute(2, "ButtonType", ButtonType.Submit);
            buttons.AddAttribute(3, "Icon", "save");
            buttons.AddAttribute(4, "Text", "Save");
            buttons.AddAttribute(5, "Variant", Variant.Flat);
            buttons.CloseComponent();

            buttons.OpenComponent<RadzenButton>(6);
            buttons.AddAttribute(7, "ButtonStyle", ButtonStyle.Light);
            buttons.AddAttribute(8, "Text", "Cancel");
            buttons.AddAttribute(9, "Variant", Variant.Flat);
            buttons.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
            buttons.CloseComponent();
        }
    }
}
