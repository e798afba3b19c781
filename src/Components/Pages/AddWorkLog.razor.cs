using BriviTro.Models.LANRAVEX_WORK;
using BriviTro.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Requires an authenticated user and is reachable at /add-work-log. The markup is built by
    /// hand in BuildRenderTree instead of Razor, so every element and parameter must carry a
    /// sequence number that stays the same between renders.
    /// </summary>
    [Authorize]
    [Route("/add-work-log")]
    public class AddWorkLog : ComponentBase
    {
        /// <summary>
        /// Shared full-width style for the text area, date pickers, drop-downs and text boxes; the
        /// read-only file name boxes use a fixed 350px width instead.
        /// </summary>
        private const string FieldStyle = "display: block; width: 100%";

        /// <summary>
        /// Drives the Visible parameter of the danger alert. It is set to true only when creating
        /// or auditing the record throws in FormSubmit.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The single model bound to every field, the two file handlers and the Submit callback.
        /// All lambdas in BuildFields read and write this field directly at render or change time.
        /// </summary>
        protected WorkLog workLog;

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
        public AOL_WORKService AOL_WORKService { get; set; }

        [Inject]
        public Audit_TrailService Audit_TrailService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        protected override async Task OnInitializedAsync()
        {

            // A fresh record is created on every initialization, so reopening the component never
            // shows values from an earlier entry.
            workLog = new WorkLog();
            // Both dates default to the local time at which the component is opened. Updated Date
            // is never shown, so this default is what gets saved for it.
            workLog.WorkDoneDate = DateTime.Now;
            workLog.UpdatedDate = DateTime.Now;
            // Null-conditional, so UpdatedBy stays null when there is no current user; the user
            // can still edit it in the visible Updated By box.
            workLog.UpdatedBy = Security.User?.Name;
        }
        /// <summary>
        /// Called through the form's Submit callback; the form instance passed by the callback is
        /// ignored and the workLog field is saved instead.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // The record is created before the audit entry, so workLog.Id is read on the next
                // line only after CreateWorkLog has returned.
                await AOL_WORKService.CreateWorkLog(workLog);
                // Logged as a CREATE with no previous state. The argument expression also assigns
                // the current user's name to workLog.UpdatedBy, so the value typed into Updated By
                // is replaced in memory by that name. This happens after the record has been
                // created.
                await Audit_TrailService.TrackAuditAsync(null, workLog, "CREATE", workLog.UpdatedBy = Security.User?.Name, "Admin", "WorkLog Module", workLog.Id.ToString());

                // Closes the dialog and hands back the saved record as its result.
                DialogService.Close(workLog);
            }
            catch (Exception ex)
            {
                // The dialog stays open with the user's input intact, and the alert reading
                // "Cannot save WorkLog" appears on the next render.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {

            // A null result lets whoever opened the dialog tell a cancel apart from a save, which
            // returns the record.
            DialogService.Close(null);
        }
        /// <summary>
        /// Buffers the chosen "before" file into workLog. The bytes and the name are stored only
        /// after a full read succeeds, so a failed read leaves the previous file untouched.
        /// </summary>
        private async Task OnBeforeFileChange(InputFileChangeEventArgs e)
        {
            var file = e.File;
            if (file != null)
            {
                using var memoryStream = new MemoryStream();

                try
                {
                    // OpenReadStream caps the read at 512000 bytes and throws IOException if the
                    // file is larger. For example, a 600 KB file is 614400 bytes, which is over
                    // the limit, so it takes the catch branch. Exceptions of other types are not
                    // caught here.
                    await file.OpenReadStream(512000).CopyToAsync(memoryStream);
                }
                catch (IOException)
                {
                    NotificationService.Notify(NotificationSeverity.Error, "Upload", "Cannot read file");
                    return;
                }

                // ToArray copies the whole buffer into the model. The file name is set afterwards
                // and then shows in the read-only File Name box.
                workLog.BeforeFileData = memoryStream.ToArray();
                workLog.BeforeFileName = file.Name;
            }
        }

        /// <summary>
        /// Same flow as OnBeforeFileChange, with the same 512000-byte cap, but it fills the "after"
        /// pair of properties.
        /// </summary>
        private async Task OnAfterFileChange(InputFileChangeEventArgs f)
        {
            var file = f.File;
            if (file != null)
            {
                using var memoryStream = new MemoryStream();
                try
                {
                    // Files over 512000 bytes throw IOException here. The user gets a notification
                    // and the after-file fields are left as they were.
                    await file.OpenReadStream(512000).CopyToAsync(memoryStream);
                }
                catch (IOException)
                {
                    NotificationService.Notify(NotificationSeverity.Error, "Upload", "Cannot read file");
                    return;
                }
                workLog.AfterFileData = memoryStream.ToArray();
                workLog.AfterFileName= file.Name;
            }
        }

        /// <summary>
        /// Builds the page title, then a column holding the error alert and the template form, then
        /// the inline style that hides the native file inputs.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Add WorkLog")));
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
                // The alert is always rendered; only its visibility follows errorVisible, so
                // re-rendering after a failed save is enough to reveal it.
                column.AddComponentParameter(11, "Visible", errorVisible);
                column.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(13, "Cannot save WorkLog")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<WorkLog>>(14);
                column.AddComponentParameter(15, "Data", workLog);
                column.AddComponentParameter(16, "Visible", workLog != null);
                // The form raises Submit only when its edit context validates. The callback
                // discards the WorkLog argument and calls FormSubmit, which works on the field.
                column.AddComponentParameter(17, "Submit", EventCallback.Factory.Create<WorkLog>(this, new Func<Task>(FormSubmit)));
                // The EditContext is provided by the form. The field rows come from BuildFields
                // and are followed by a right-aligned row with the Save and Cancel buttons.
                column.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(19);
                    form.AddAttribute(20, "ChildContent", (RenderFragment)BuildFields);
                    form.CloseComponent();

                    form.OpenComponent<RadzenStack>(21);
                    form.AddComponentParameter(22, "Style", "margin-top:1rem;");
                    form.AddComponentParameter(23, "Orientation", Orientation.Horizontal);
                    form.AddComponentParameter(24, "AlignItems", AlignItems.Center);
                    form.AddComponentParameter(25, "JustifyContent", JustifyContent.End);
                    form.AddComponentParameter(26, "Gap", "0.5rem");
                    form.AddAttribute(27, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(28);
                        buttons.AddComponentParameter(29, "ButtonStyle", ButtonStyle.Primary);
                        // A Submit-type button, so clicking it goes through the form's validation
                        // and Submit path rather than through a Click handler.
                        buttons.AddComponentParameter(30, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(31, "Icon", "save");
                        buttons.AddComponentParameter(32, "Text", "Save");
                        buttons.AddComponentParameter(33, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(34);
                        buttons.AddComponentParameter(35, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(36, "Text", "Cancel");
                        buttons.AddComponentParameter(37, "Variant", Variant.Flat);
                        buttons.AddComponentParameter(38, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(CancelButtonClick)));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();

            // Hides every element with the file-input class inside custom-file-upload and styles
            // the dashed label. The label then acts as the visible trigger for the hidden
            // InputFile.
            builder.AddMarkupContent(39, "<style>.custom-file-upload .file-input { display: none; } .upload-label { display: inline-block; padding: 8px 12px; border: 1px dashed #94a3b8; border-radius: 6px; cursor: pointer; }</style>");
        }

        /// <summary>
        /// Sequence bases step by 10 because AddFormField uses sequence to sequence+4 and
        /// AddFileUpload uses sequence to sequence+7. For example, the upload at 70 takes 70–77 and
        /// the next field starts at 80, so no numbers overlap.
        /// </summary>
        private void BuildFields(RenderTreeBuilder fields)
        {
            // Each content fragment is rendered by the RadzenFormField that receives it, so the
            // builders inside it start their own sequence numbers at 0.
            AddFormField(fields, 0, "Work Done Date", true, true, field =>
                AddDatePicker(field, "WorkDoneDate", true, workLog.WorkDoneDate, value => workLog.WorkDoneDate = value, () => workLog.WorkDoneDate));

            AddFormField(fields, 10, "Work Type", true, true, field =>
                AddDropDown(field, WorkTypes, "WorkType", workLog.WorkType, value => workLog.WorkType = value, () => workLog.WorkType));

            AddFormField(fields, 20, "Work Category", true, true, field =>
                AddDropDown(field, Categories, "WorkCategory", workLog.WorkCategory, value => workLog.WorkCategory = value, () => workLog.WorkCategory));

            AddFormField(fields, 30, "Work Description", true, true, field =>
            {
                field.OpenComponent<RadzenTextArea>(0);
                field.AddComponentParameter(1, "Style", FieldStyle);
                field.AddComponentParameter(2, "Name", "WorkDescription");
                field.AddComponentParameter(3, "Value", workLog.WorkDescription);
                // Assigns the edited text straight into the model; ValueExpression tells the form
                // which model property this input represents.
                field.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, value => workLog.WorkDescription = value));
                field.AddComponentParameter(5, "ValueExpression", (Expression<Func<string>>)(() => workLog.WorkDescription));
                field.CloseComponent();
            });

            AddFormField(fields, 40, "Work Status", true, true, field =>
                AddDropDown(field, WorkStatuses, "WorkStatus", workLog.WorkStatus, value => workLog.WorkStatus = value, () => workLog.WorkStatus));

            // Visible and limited to 100 characters. Whatever is typed here is overwritten in
            // memory with the current user's name during FormSubmit.
            AddFormField(fields, 50, "Updated By", true, true, field =>
                AddTextBox(field, "UpdatedBy", 100, true, workLog.UpdatedBy, value => workLog.UpdatedBy = value, () => workLog.UpdatedBy));

            // Hidden at both the form-field and date-picker level. It still binds and keeps the
            // DateTime.Now default set at initialization.
            AddFormField(fields, 60, "Updated Date", true, false, field =>
                AddDatePicker(field, "UpdatedDate", false, workLog.UpdatedDate, value => workLog.UpdatedDate = value, () => workLog.UpdatedDate));

            AddFileUpload(fields, 70, "before-file-upload", "Before Choose File", OnBeforeFileChange);

            // Read-only display of the name set by OnBeforeFileChange; the user cannot type into
            // it.
            AddFormField(fields, 80, "File Name", false, true, field =>
                AddFileNameBox(field, workLog.BeforeFileName, value => workLog.BeforeFileName = value, () => workLog.BeforeFileName));

            AddFileUpload(fields, 90, "after-file-upload", "After Choose File", OnAfterFileChange);

            AddFormField(fields, 100, "File Name", false, true, field =>
                AddFileNameBox(field, workLog.AfterFileName, value => workLog.AfterFileName = value, () => workLog.AfterFileName));

            // The three extra inputs are hidden at both levels and capped at 255 characters. They
            // stay null unless something else sets them.
            AddFormField(fields, 110, "Extra Input1", true, false, field =>
                AddTextBox(field, "ExtraInput1", 255, false, workLog.ExtraInput1, value => workLog.ExtraInput1 = value, () => workLog.ExtraInput1));

            AddFormField(fields, 120, "Extra Input2", true, false, field =>
                AddTextBox(field, "ExtraInput2", 255, false, workLog.ExtraInput2, value => workLog.ExtraInput2 = value, () => workLog.ExtraInput2));

            AddFormField(fields, 130, "Extra Input3", true, false, field =>
                AddTextBox(field, "ExtraInput3", 255, false, workLog.ExtraInput3, value => workLog.ExtraInput3 = value, () => workLog.ExtraInput3));
        }

        /// <summary>
        /// Adds the Variant and Visible parameters only when needed. Sequence numbers may be
        /// skipped when a branch is not taken, because they only have to be fixed per code
        /// position.
        /// </summary>
        private static void AddFormField(RenderTreeBuilder builder, int sequence, string text, bool withVariant, bool visible, RenderFragment content)
        {
            builder.OpenComponent<RadzenFormField>(sequence);
            builder.AddComponentParameter(sequence + 1, "Text", text);
            if (withVariant)
            {
                builder.AddComponentParameter(sequence + 2, "Variant", Variant.Text);
            }
            if (!visible)
            {
                builder.AddComponentParameter(sequence + 3, "Visible", false);
            }
            builder.AddAttribute(sequence + 4, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows dates as dd/MM/yyyy, so 5 March 2024 appears as 05/03/2024. The nullable value is
        /// passed boxed, so an empty date arrives as null.
        /// </summary>
        private void AddDatePicker(RenderTreeBuilder builder, string name, bool visible, DateTime? value, Action<DateTime?> onChange, Expression<Func<DateTime?>> valueExpression)
        {
            builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            builder.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy");
            builder.AddComponentParameter(2, "Style", FieldStyle);
            builder.AddComponentParameter(3, "Name", name);
            if (!visible)
            {
                builder.AddComponentParameter(4, "Visible", false);
            }
            builder.AddComponentParameter(5, "Value", (object)value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, onChange));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// The options and the selected value are plain strings, so the chosen text itself is what
        /// gets stored in the model.
        /// </summary>
        private void AddDropDown(RenderTreeBuilder builder, IEnumerable<string> data, string name, string value, Action<string> onChange, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "Style", FieldStyle);
            builder.AddComponentParameter(3, "Name", name);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, onChange));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// The length limit is passed as long? because that is the type the MaxLength parameter is
        /// given here. Visible is added only when the box must be hidden.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, string name, long maxLength, bool visible, string value, Action<string> onChange, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "Style", FieldStyle);
            builder.AddComponentParameter(2, "Name", name);
            builder.AddComponentParameter(3, "MaxLength", (long?)maxLength);
            if (!visible)
            {
                builder.AddComponentParameter(4, "Visible", false);
            }
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, onChange));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// The box is read-only and sized to 350px, so it only displays the file name set by the
        /// upload handlers.
        /// </summary>
        private void AddFileNameBox(RenderTreeBuilder builder, string value, Action<string> onChange, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "Style", "width:350px");
            builder.AddComponentParameter(2, "ReadOnly", true);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, onChange));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// The label's for attribute matches the InputFile id, so clicking the visible label opens
        /// the hidden input. Each call therefore needs its own distinct inputId, as the before and
        /// after uploads have.
        /// </summary>
        private void AddFileUpload(RenderTreeBuilder builder, int sequence, string inputId, string caption, Func<InputFileChangeEventArgs, Task> onChange)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "Style", "margin-bottom: 10px; width: 100%");
            builder.AddAttribute(sequence + 2, "class", "custom-file-upload");
            // The caption is inserted into raw markup, so it is rendered as HTML rather than as
            // plain text.
            builder.AddMarkupContent(sequence + 3, $"<label for=\"{inputId}\" class=\"upload-label\" style=\"width: 500px\">\r\n                                📁 {caption}\r\n                            </label>");
            builder.OpenComponent<InputFile>(sequence + 4);
            builder.AddComponentParameter(sequence + 5, "id", inputId);
            builder.AddComponentParameter(sequence + 6, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, onChange));
            builder.AddComponentParameter(sequence + 7, "class", "file-input");
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Choices for Work Type; the selected string is stored as-is in workLog.WorkType.
        /// </summary>
        private List<string> WorkTypes = new()
        {
            "Major",
            "Minor"
            
        };
        /// <summary>
        /// Choices for Work Category; the list order is the order shown in the drop-down.
        /// </summary>
        private List<string> Categories = new()
        {
            "Calibration",
            "PM",
            "R&M"
            ,"QMS"
            ,"Project"
            ,"Kaizen"
            ,"Safety"
            ,"Cost Savings"
            ,"Improvement"
            ,"Commissioning Report"
            ,"Breakdown"
            ,"Audit"
            ,"Training"
            ,"Others"
           

        };
        /// <summary>
        /// Choices for Work Status; a new record starts with no status selected.
        /// </summary>
        private List<string> WorkStatuses = new()
        {
            "In Progress",
            "Completed",
           

        };
    }
}
