/*
 * Edits one certificate record inside a Radzen dialog, with the markup built in code through
 * RenderTreeBuilder. OnInitializedAsync fetches the record for Id into the certificate field. The
 * form fields bind straight to that object's properties, and OnFileChange copies an uploaded
 * file's bytes onto the same object. FormSubmit sends that object to UpdateCertificate and closes
 * the dialog with it, while a failure sets errorVisible so the next render shows the danger alert.
 * Cancel closes the dialog with null, so the caller can tell a save from a dismissal.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.LANRAVEX_Certificate;
using Microsoft.AspNetCore.Authorization;

namespace BriviTro.Components.Pages{
    /// <summary>
    /// Only authenticated users reach the page, and with no policy or roles given, any signed-in
    /// user passes.
    /// </summary>
    [Authorize]
    [Route("/edit-certificate")]
    public class EditCertificate : ComponentBase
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
        public LANRAVEX_CertificateService AOL_CertificateService { get; set; }

        /// <summary>
        /// Id is not in the route template and has no query-string attribute, so it must be passed
        /// as a component parameter; navigating to the route alone leaves it at 0.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        protected bool errorVisible;
        /// <summary>
        /// The single object shared by the fields, the upload handler and FormSubmit; it stays null
        /// until OnInitializedAsync finishes.
        /// </summary>
        protected Certificate certificate;

        /// <summary>
        /// Fixed choices for the Title dropdown, which is the only field with a required validator.
        /// </summary>
        List<string> title= new(){"Calibration","PM","Warranty","Extended Warranty","AMC"};
        /// <summary>
        /// Fixed choices for the DocumentType dropdown.
        /// </summary>
        List<string> types=new (){"Weekly","Fortnightly","Monthly","Bi-Monthly","Quarterly","Half-Yearly","Yearly"};

        /// <summary>
        /// Runs once per component instance, so the record is fetched for the Id present at first
        /// initialization. Blazor renders once while this await is pending, which is why the form
        /// is hidden while certificate is null.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            certificate = await AOL_CertificateService.GetCertificateById(Id);
        }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Called by the form's Submit event, which Radzen raises only after its validators pass.
        /// The dialog closes with the updated object only if UpdateCertificate completes; any
        /// exception keeps the dialog open and makes the alert visible on the re-render that
        /// follows the handler.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_CertificateService.UpdateCertificate(Id, certificate);
                DialogService.Close(certificate);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }
        /// <summary>
        /// Closing with null tells the caller that nothing was saved; edits already made to
        /// certificate are not sent to the service.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }
        /// <summary>
        /// Only the first chosen file is used, and an empty selection changes nothing. The bytes
        /// and name go onto certificate in memory and reach storage only when the form is later
        /// submitted. Exceptions thrown here are not caught by FormSubmit's handler.
        /// </summary>
        async Task OnFileChange(UploadChangeEventArgs args)
        {
            var file = args.Files.FirstOrDefault();
            if (file != null)
            {
                using (var memoryStream = new MemoryStream())
                {
                    // The read is capped at 52428800 bytes, which is 50 × 1024 × 1024, or 50 MiB.
                    await file.OpenReadStream(maxAllowedSize: 52428800).CopyToAsync(memoryStream);
                    certificate.Document = memoryStream.ToArray();
                    certificate.DocumentName = file.Name;
                }
            }
        }

        /// <summary>
        /// Writes a full-width RadzenTextBox into the builder it is given. Sequence numbers must
        /// stay constant per call site so Blazor can diff renders; skipping 3 when maxLength is
        /// null is fine because the numbers still rise in order.
        /// </summary>
        void AddTextBox(RenderTreeBuilder builder, string name, long? maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(2, "Name", name);
            if (maxLength != null)
            {
                builder.AddComponentParameter(3, "MaxLength", maxLength);
            }
            builder.AddComponentParameter(5, "Value", value);
            // setValue writes the edited text back into certificate, and creating the callback
            // with this as receiver re-renders the component after each change.
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            // ValueExpression lets the form's EditContext identify which model property the input
            // edits, which field-level validation depends on.
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// component must equal the Name of the input being checked. The Title validator works
        /// because the dropdown is named "Title", so renaming one means renaming the other.
        /// </summary>
        void AddRequiredValidator(RenderTreeBuilder builder, string component, string text)
        {
            builder.OpenComponent<RadzenRequiredValidator>(0);
            builder.AddComponentParameter(1, "Component", component);
            builder.AddComponentParameter(2, "Text", text);
            builder.CloseComponent();
        }

        /// <summary>
        /// Dropdown counterpart of AddTextBox, offering only the strings in data and binding the
        /// chosen one through setValue and valueExpression.
        /// </summary>
        void AddDropDown(RenderTreeBuilder builder, List<string> data, string name, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(3, "Name", name);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the page title, the error alert and the form, with fields shown in the order of
        /// the blocks below.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(page => page.AddContent(2, "Edit Certificate")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddComponentParameter(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(6);
                column.AddComponentParameter(7, "Shade", Shade.Lighter);
                column.AddComponentParameter(8, "Variant", Variant.Flat);
                column.AddComponentParameter(9, "Size", AlertSize.Small);
                column.AddComponentParameter(10, "AlertStyle", AlertStyle.Danger);
                // Bound to errorVisible, so the alert appears only after a failed save.
                column.AddComponentParameter(11, "Visible", errorVisible);
                column.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(13, "Cannot save Certificate")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<Certificate>>(14);
                column.AddComponentParameter(15, "Data", certificate);
                // Hides the form while certificate is still null, as on the first render before
                // loading completes.
                column.AddComponentParameter(16, "Visible", certificate != null);
                // FormSubmit ignores the Certificate argument the form passes and uses the field,
                // which is the same object given as Data.
                column.AddComponentParameter(17, "Submit", EventCallback.Factory.Create<Certificate>(this, FormSubmit));
                // The EditContext argument is not used; the fields read and write certificate
                // directly.
                column.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(19);
                    form.AddAttribute(20, "ChildContent", (RenderFragment)(fields =>
                    {
                        fields.OpenComponent<RadzenFormField>(21);
                        fields.AddComponentParameter(22, "Text", "Equipment Id");
                        fields.AddComponentParameter(23, "Variant", Variant.Text);
                        // The text box limits Equipment Id to 255 characters.
                        fields.AddAttribute(24, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, "EquipmentId", 255L, certificate.EquipmentId, value => certificate.EquipmentId = value, () => certificate.EquipmentId)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(25);
                        fields.AddComponentParameter(26, "Text", "Title");
                        fields.AddComponentParameter(27, "Variant", Variant.Text);
                        fields.AddAttribute(28, "ChildContent", (RenderFragment)(field =>
                            AddDropDown(field, title, "Title", certificate.Title, value => certificate.Title = value, () => certificate.Title)));
                        fields.AddAttribute(29, "Helper", (RenderFragment)(helper =>
                            AddRequiredValidator(helper, "Title", "Title is required")));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(30);
                        fields.AddComponentParameter(31, "Text", "Document Type");
                        fields.AddComponentParameter(32, "Variant", Variant.Text);
                        fields.AddAttribute(33, "ChildContent", (RenderFragment)(field =>
                            AddDropDown(field, types, "DocumentType", certificate.DocumentType, value => certificate.DocumentType = value, () => certificate.DocumentType)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(34);
                        fields.AddComponentParameter(35, "Text", "Upload Document");
                        fields.AddComponentParameter(36, "Variant", Variant.Text);
                        // Auto is false and no Url is set, so the component does not upload on its
                        // own; the Change event hands the selected file to OnFileChange, which
                        // reads it in the component.
                        fields.AddAttribute(37, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenUpload>(38);
                            field.AddComponentParameter(39, "ChooseText", "Choose File");
                            field.AddComponentParameter(40, "Auto", false);
                            field.AddComponentParameter(41, "Multiple", false);
                            field.AddComponentParameter(42, "Change", EventCallback.Factory.Create<UploadChangeEventArgs>(this, OnFileChange));
                            field.AddComponentParameter(43, "Style", "width:100%");
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(44);
                        fields.AddComponentParameter(45, "Text", "Remarks");
                        fields.AddComponentParameter(46, "Variant", Variant.Text);
                        fields.AddAttribute(47, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, "Remarks", null, certificate.Remarks, value => certificate.Remarks = value, () => certificate.Remarks)));
                        fields.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<RadzenStack>(48);
                    form.AddComponentParameter(49, "Style", "margin-top:1rem;");
                    form.AddComponentParameter(50, "Orientation", Orientation.Horizontal);
                    form.AddComponentParameter(51, "AlignItems", AlignItems.Center);
                    form.AddComponentParameter(52, "JustifyContent", JustifyContent.End);
                    form.AddComponentParameter(53, "Gap", "0.5rem");
                    form.AddAttribute(54, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(55);
                        buttons.AddComponentParameter(56, "ButtonStyle", ButtonStyle.Primary);
                        // Submit type makes this button submit the form, which runs validation and
                        // then FormSubmit.
                        buttons.AddComponentParameter(57, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(58, "Icon", "save");
                        buttons.AddComponentParameter(59, "Text", "Save");
                        buttons.AddComponentParameter(60, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        // Cancel uses a Click handler instead of submitting, so it closes the
                        // dialog without validating.
                        buttons.OpenComponent<RadzenButton>(61);
                        buttons.AddComponentParameter(62, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(63, "Text", "Cancel");
                        buttons.AddComponentParameter(64, "Variant", Variant.Flat);
                        buttons.AddComponentParameter(65, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
