/*
 * Renders an authorized page for creating a certificate record with one attached document, and
 * closes the current dialog when done. OnInitializedAsync builds a fresh Certificate from the
 * EquipmentId and Type parameters and the current user. The render tree, built by hand, binds each
 * input straight to that object's properties. Choosing a file copies its bytes onto the
 * certificate. A valid submit saves the certificate through the certificate service, writes an
 * audit entry and closes the dialog with the certificate; Cancel closes it with null.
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
    /// Only authenticated users can reach the page, and it is also routed at /add-certificate. The
    /// route has no segments, so EquipmentId and Type come only from parameters passed by whoever
    /// renders it.
    /// </summary>
    [Authorize]
    [Route("/add-certificate")]
    public class AddCertificate : ComponentBase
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

        [Inject]
        public Audit_TrailService Audit_TrailService { get; set; }

        /// <summary>
        /// Set when saving throws, and passed to the alert's Visible parameter on the next render,
        /// so the "Cannot save Certificate" message appears while the dialog stays open.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The single object every input reads from and writes to. It is null until
        /// OnInitializedAsync runs, which is why the form's Visible parameter checks it.
        /// </summary>
        protected Certificate certificate;
        /// <summary>
        /// Copied into the certificate once, during initialization. A later change to this
        /// parameter does not reach the form.
        /// </summary>
        [Parameter]
        public string EquipmentId {get;set;}
        /// <summary>
        /// Becomes the initial Title. A value not found in the title list is still stored as the
        /// Title.
        /// </summary>
        [Parameter]
        public string Type {get;set;}
        
        /// <summary>
        /// Choices for the Title dropdown.
        /// </summary>
        List<string> title= new(){"Calibration","PM","Warranty","Extended Warranty","AMC"};
        List<string> Categories=new (){"Calibration","PM","R&M","QMS","Project","Kaizen","Safety","Cost Savings","Improvement","Innovation","Breakdown","Audit","Training","Others"};
        /// <summary>
        /// Choices for the Document Type dropdown, stored as plain strings in
        /// certificate.DocumentType.
        /// </summary>
        List<string> types=new (){"Weekly","Fortnightly","Monthly","Bi-Monthly","Quarterly","Half-Yearly","Yearly"};

        protected override async Task OnInitializedAsync()
        {
            // Parameters are already assigned when OnInitializedAsync runs, so EquipmentId and
            // Type can be copied here.
            certificate = new Models.LANRAVEX_Certificate.Certificate();
            // A fixed value in the hidden CertificateId field, which lets that field's required
            // validator pass without user input.
            certificate.CertificateId="AOL";
            certificate.UploadedAt = DateTime.Now;
            // Null when there is no current user, which leaves UploadedBy empty.
            certificate.UploadedBy = Security.User?.Name;
            certificate.EquipmentId=EquipmentId;
            certificate.Title=Type;
        }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Runs only after RadzenTemplateForm has validated the fields, so Title is non-empty at
        /// this point.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // Creation comes before the audit call, so an audit entry is written only for a
                // certificate that was saved without an exception.
                await AOL_CertificateService.CreateCertificate(certificate);
                // Passes null as the previous state and the certificate as the new state. The user
                // name is also assigned to UploadedBy inside this argument list, so the stored
                // certificate object is updated at the same moment.
                await Audit_TrailService.TrackAuditAsync<Models.LANRAVEX_Certificate.Certificate>(null, certificate, "Updated", certificate.UploadedBy = Security.User?.Name, "Admin", "PM/Calibration Certficate", certificate.Id.ToString());
                // Hands the certificate back to the code that opened the dialog, as the dialog's
                // result.
                DialogService.Close(certificate);
            }
            catch (Exception)
            {
                // An exception from either the create call or the audit call ends up here. The
                // dialog is not closed, so the user can retry.
                errorVisible = true;
            }
        }
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the caller tell a cancel apart from a save.
            DialogService.Close(null);
        }
        /// <summary>
        /// Only the first selected file is used, because the upload is configured with Multiple
        /// false.
        /// </summary>
        async Task OnFileChange(UploadChangeEventArgs args)
        {
            var file = args.Files.FirstOrDefault();
            // When the selection is cleared, no file is present and any Document and DocumentName
            // already set are kept.
            if (file != null)
            {
                using (var memoryStream = new MemoryStream())
                {
                    // The limit is 52428800 bytes, which is 50 × 1024 × 1024 (50 MiB).
                    // OpenReadStream throws on a larger file; the exception is not caught here.
                    // The whole file is buffered in memory before the bytes are stored.
                    await file.OpenReadStream(maxAllowedSize: 52428800).CopyToAsync(memoryStream);
                    certificate.Document = memoryStream.ToArray();
                    certificate.DocumentName = file.Name;
                }
            }
        }
        void OnProgress(UploadProgressArgs args)
        { 
        }

        /// <summary>
        /// Emits one bound RadzenTextBox. The Value, ValueChanged and ValueExpression parameters
        /// give two-way binding plus the field identity that validators and the edit context rely
        /// on.
        /// </summary>
        void AddTextBox(RenderTreeBuilder builder, string name, long? maxLength, bool visible, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(2, "Name", name);
            // A null maxLength omits the parameter, so the component default applies. Remarks uses
            // this path.
            if (maxLength != null)
            {
                // The sequence numbers stay fixed even when a parameter is skipped, so Blazor's
                // diff can still match frames between renders.
                builder.AddComponentParameter(3, "MaxLength", maxLength);
            }
            // Visible is added only for false; otherwise the component's default visibility stays.
            if (!visible)
            {
                builder.AddComponentParameter(4, "Visible", false);
            }
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// The component argument has to equal the Name given to the input it checks, for example
        /// "Title".
        /// </summary>
        void AddRequiredValidator(RenderTreeBuilder builder, string component, string text)
        {
            builder.OpenComponent<RadzenRequiredValidator>(0);
            builder.AddComponentParameter(1, "Component", component);
            builder.AddComponentParameter(2, "Text", text);
            builder.CloseComponent();
        }

        /// <summary>
        /// Sequence numbers run from 0 to 115 in source order. Each RenderFragment lambda builds
        /// its own frames with the same numbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(page => page.AddContent(2, "Add Certificate")));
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
                // Reads errorVisible at render time. After FormSubmit sets it, the handler's
                // completion triggers a re-render that shows the alert.
                column.AddComponentParameter(11, "Visible", errorVisible);
                column.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(13, "Cannot save Certificate")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<Certificate>>(14);
                column.AddComponentParameter(15, "Data", certificate);
                column.AddComponentParameter(16, "Visible", certificate != null);
                // Submit is raised only for a form that passes validation, so FormSubmit never
                // runs with required fields empty.
                column.AddComponentParameter(17, "Submit", EventCallback.Factory.Create<Certificate>(this, FormSubmit));
                column.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(19);
                    form.AddAttribute(20, "ChildContent", (RenderFragment)(fields =>
                    {
                        fields.OpenComponent<RadzenFormField>(21);
                        fields.AddComponentParameter(22, "Text", "Certificate Id");
                        fields.AddComponentParameter(23, "Variant", Variant.Text);
                        // The field wrapper is hidden, but it still renders its text box and
                        // required validator, which the preset "AOL" satisfies.
                        fields.AddComponentParameter(24, "Visible", false);
                        fields.AddAttribute(25, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, "CertificateId", 255L, true, certificate.CertificateId, value => certificate.CertificateId = value, () => certificate.CertificateId)));
                        fields.AddAttribute(26, "Helper", (RenderFragment)(helper =>
                            AddRequiredValidator(helper, "CertificateId", "CertificateId is required")));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(27);
                        fields.AddComponentParameter(28, "Text", "Equipment Id");
                        fields.AddComponentParameter(29, "Variant", Variant.Text);
                        fields.AddAttribute(30, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, "EquipmentId", 255L, true, certificate.EquipmentId, value => certificate.EquipmentId = value, () => certificate.EquipmentId)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(31);
                        fields.AddComponentParameter(32, "Text", "Instrument Id");
                        fields.AddComponentParameter(33, "Variant", Variant.Text);
                        // InstrumentId is never set here, so it stays at whatever the new
                        // Certificate holds.
                        fields.AddComponentParameter(34, "Visible", false);
                        fields.AddAttribute(35, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, "InstrumentId", 255L, true, certificate.InstrumentId, value => certificate.InstrumentId = value, () => certificate.InstrumentId)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(36);
                        fields.AddComponentParameter(37, "Text", "Title");
                        fields.AddComponentParameter(38, "Variant", Variant.Text);
                        fields.AddAttribute(39, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(40);
                            field.AddComponentParameter(41, "Data", title);
                            field.AddComponentParameter(42, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(43, "Name", "Title");
                            // Added as a plain attribute instead of a component parameter.
                            field.AddAttribute(44, "MaxLength", "255");
                            field.AddComponentParameter(45, "Value", certificate.Title);
                            // Writes the chosen option straight into certificate.Title. The Title
                            // validator then checks that value on submit.
                            field.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => certificate.Title = value));
                            field.AddComponentParameter(47, "ValueExpression", (Expression<Func<string>>)(() => certificate.Title));
                            field.CloseComponent();
                        }));
                        fields.AddAttribute(48, "Helper", (RenderFragment)(helper =>
                            AddRequiredValidator(helper, "Title", "Title is required")));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(49);
                        fields.AddComponentParameter(50, "Text", "Document Type");
                        fields.AddComponentParameter(51, "Variant", Variant.Text);
                        fields.AddAttribute(52, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(53);
                            field.AddComponentParameter(54, "Data", types);
                            field.AddComponentParameter(55, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(56, "Name", "DocumentType");
                            field.AddAttribute(57, "MaxLength", "100");
                            field.AddComponentParameter(58, "Value", certificate.DocumentType);
                            field.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<string>(this, value => certificate.DocumentType = value));
                            field.AddComponentParameter(60, "ValueExpression", (Expression<Func<string>>)(() => certificate.DocumentType));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(61);
                        fields.AddComponentParameter(62, "Text", "Upload Document");
                        fields.AddComponentParameter(63, "Variant", Variant.Text);
                        fields.AddAttribute(64, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenUpload>(65);
                            field.AddComponentParameter(66, "ChooseText", "Choose File");
                            // Auto false stops the component from posting the file itself. The
                            // Change callback reads the chosen file instead.
                            field.AddComponentParameter(67, "Auto", false);
                            field.AddComponentParameter(68, "Multiple", false);
                            // OnProgress has an empty body, so progress events are received and do
                            // nothing.
                            field.AddComponentParameter(69, "Progress", EventCallback.Factory.Create<UploadProgressArgs>(this, OnProgress));
                            field.AddComponentParameter(70, "Change", EventCallback.Factory.Create<UploadChangeEventArgs>(this, OnFileChange));
                            field.AddComponentParameter(71, "Style", "width:100%");
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(72);
                        fields.AddComponentParameter(73, "Text", "Status");
                        fields.AddComponentParameter(74, "Variant", Variant.Text);
                        fields.AddComponentParameter(75, "Visible", false);
                        fields.AddAttribute(76, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, "Status", 50L, false, certificate.Status, value => certificate.Status = value, () => certificate.Status)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(77);
                        fields.AddComponentParameter(78, "Text", "Uploaded By");
                        fields.AddComponentParameter(79, "Variant", Variant.Text);
                        fields.AddComponentParameter(80, "Visible", false);
                        // Hidden, yet bound to the user name set during initialization. FormSubmit
                        // assigns it again.
                        fields.AddAttribute(81, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, "UploadedBy", 100L, true, certificate.UploadedBy, value => certificate.UploadedBy = value, () => certificate.UploadedBy)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(82);
                        fields.AddComponentParameter(83, "Text", "Uploaded At");
                        fields.AddComponentParameter(84, "Variant", Variant.Text);
                        fields.AddComponentParameter(85, "Visible", false);
                        fields.AddAttribute(86, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDatePicker<DateTime?>>(87);
                            field.AddComponentParameter(88, "DateFormat", "dd/MM/yyyy");
                            field.AddComponentParameter(89, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(90, "Name", "UploadedAt");
                            // Cast to object so that the nullable DateTime set from DateTime.Now
                            // in initialization is passed as the parameter value.
                            field.AddComponentParameter(91, "Value", (object)certificate.UploadedAt);
                            field.AddComponentParameter(92, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => certificate.UploadedAt = value));
                            field.AddComponentParameter(93, "ValueExpression", (Expression<Func<DateTime?>>)(() => certificate.UploadedAt));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(94);
                        fields.AddComponentParameter(95, "Text", "Remarks");
                        fields.AddComponentParameter(96, "Variant", Variant.Text);
                        fields.AddAttribute(97, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, "Remarks", null, true, certificate.Remarks, value => certificate.Remarks = value, () => certificate.Remarks)));
                        fields.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<RadzenStack>(98);
                    form.AddComponentParameter(99, "Style", "margin-top:1rem;");
                    form.AddComponentParameter(100, "Orientation", Orientation.Horizontal);
                    form.AddComponentParameter(101, "AlignItems", AlignItems.Center);
                    form.AddComponentParameter(102, "JustifyContent", JustifyContent.End);
                    form.AddComponentParameter(103, "Gap", "0.5rem");
                    form.AddAttribute(104, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(105);
                        buttons.AddComponentParameter(106, "ButtonStyle", ButtonStyle.Primary);
                        // ButtonType.Submit makes a click submit the enclosing form, which goes
                        // through validation and then FormSubmit.
                        buttons.AddComponentParameter(107, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(108, "Icon", "cloud_upload");
                        buttons.AddComponentParameter(109, "Text", "Upload");
                        buttons.AddComponentParameter(110, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(111);
                        buttons.AddComponentParameter(112, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(113, "Text", "Cancel");
                        buttons.AddComponentParameter(114, "Variant", Variant.Flat);
                        // Not a submit button, so clicking it skips validation and calls
                        // CancelButtonClick directly.
                        buttons.AddComponentParameter(115, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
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
