/*
 * Edits one stored work log in a routed, sign-in-only page whose markup is built by hand in C#.
 * OnInitializedAsync loads the record for Id and stamps UpdatedDate, and the render methods bind
 * every form field straight to that same workLog object. The two file pickers read a file of up to
 * 512000 bytes into memory and put its bytes and name on workLog, which is written only when the
 * form is submitted. FormSubmit reads the stored record, saves the edited one, writes an audit
 * entry with both, and closes the dialog with the result. Any failure there sets errorVisible,
 * which shows the danger alert.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using Radzen;
using Radzen.Blazor;
using BriviTro.Models.LANRAVEX_WORK;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Requires an authenticated user before the route below can render this component.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.Route("/edit-work-log")]
    public class EditWorkLog : ComponentBase
    {
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            // Blazor renders once while this await is pending, so workLog is still null on that
            // render; the form's Visible attribute relies on that check.
            workLog = await AOL_WORKService.GetWorkLogById(Id);
            // Stamped when the page opens, not when it saves, so the hidden Updated Date field and
            // the saved record carry the time the editor was loaded.
            workLog.UpdatedDate = DateTime.Now;  // ✅ Set update timestamp
        }


        [Inject]
        protected Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }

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
        /// Supplies the read and update calls for work logs used in both initialization and submit.
        /// </summary>
        [Inject]
        public AOL_WORKService AOL_WORKService { get; set; }

        /// <summary>
        /// Receives the before and after copies of the record on each successful save.
        /// </summary>
        [Inject]
        public Audit_TrailService Audit_TrailService { get; set; }

        /// <summary>
        /// The route template has no placeholder for this value, so a plain navigation to
        /// /edit-work-log leaves it at 0 unless the renderer passes it in.
        /// </summary>
        [Parameter]
        public int Id { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Read by the alert on every render; once set, nothing in this component clears it.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Shared by every binding, both file handlers and FormSubmit, so edits from any of them
        /// land on this one object.
        /// </summary>
        protected BriviTro.Models.LANRAVEX_WORK.WorkLog workLog;

        /// <summary>
        /// The steps run in order: read the stored record, save, then audit; reading after the save
        /// would give the audit the new values twice.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            // One catch covers all three awaits, so an audit failure after a successful update
            // still shows the error and keeps the dialog open.
            try
            {
                // ✅ Save original data before update
                var oldData = await AOL_WORKService.GetWorkLogById(workLog.Id);

                // ✅ Update the record
                workLog.UpdatedBy = Security.User?.Name;
                // Uses the Id parameter as the key, while the read above uses workLog.Id.
                await AOL_WORKService.UpdateWorkLog(Id, workLog);

                // ✅ Track audit with old and new values
                await Audit_TrailService.TrackAuditAsync(
                    oldValues: oldData,           // old record from database
                    newValues: workLog,           // updated record from form
                    operationType: "UPDATE",
                    performedByEmail: workLog.UpdatedBy = Security.User?.Name,
                    performedByRole: "Admin",
                    moduleName: "WorkLog Module",
                    recordId: workLog.Id.ToString()
                );

                // Hands the edited record back as the dialog result; Cancel passes null, so the
                // opener can tell a save from a cancel.
                DialogService.Close(workLog);
            }
            catch (System.Exception)
            {
                // Nothing is rethrown; the exception is dropped and only the alert tells the user.
                errorVisible = true;
            }
        }
        /// <summary>
        /// Closes without saving; edits already bound onto workLog are not written back.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            // Null is the dialog result for a cancel.
            DialogService.Close(null);
        }
        /// <summary>
        /// Takes the file picked for the before slot and stores its contents on the record in
        /// memory only; the database sees them on the next submit.
        /// </summary>
        private async Task OnBeforeFileChange(InputFileChangeEventArgs e)
        {
            var file = e.File;
            // A null file leaves the record untouched.
            if (file != null)
            {
                using var ms = new MemoryStream();
                try
                {
                    // 512000 is 500 × 1024 bytes; a larger file, e.g. 614400 bytes for 600 KB,
                    // makes the read throw IOException instead of being cut short.
                    await file.OpenReadStream(512000).CopyToAsync(ms); // 500KB max
                }
                catch (System.IO.IOException)
                {
                    // Returning here skips both assignments below, so a rejected file keeps any
                    // earlier file data and name.
                    NotificationService.Notify(NotificationSeverity.Error, "Error", "File must be 500 KB or smaller");
                    return;
                }
                // Bytes and name are set together, so the read-only File Name box always matches
                // the stored bytes.
                workLog.BeforeFileData = ms.ToArray();
                workLog.BeforeFileName = file.Name; // filename save
            }
        }
        /// <summary>
        /// Same flow as OnBeforeFileChange, but it fills the after slot of the record.
        /// </summary>
        private async Task OnAfterFileChange(InputFileChangeEventArgs f)
        {
            var file = f.File;
            if (file != null)
            {
                using var ms = new MemoryStream();
                try
                {
                    // The same 512000-byte cap applies, with the same rejection path.
                    await file.OpenReadStream(512000).CopyToAsync(ms); // 500KB max
                }
                catch (System.IO.IOException)
                {
                    NotificationService.Notify(NotificationSeverity.Error, "Error", "File must be 500 KB or smaller");
                    return;
                }
                // Only reached when the whole file was read within the limit.
                workLog.AfterFileData = ms.ToArray();
                workLog.AfterFileName = file.Name; // filename save
            }
        }

        /// <summary>
        /// Sequence numbers are fixed literals because Blazor's diff matches frames by them between
        /// renders; change them only as a set.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit WorkLog")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddAttribute(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(6);
                column.AddAttribute(7, "Shade", Shade.Lighter);
                column.AddAttribute(8, "Variant", Variant.Flat);
                column.AddAttribute(9, "Size", AlertSize.Small);
                column.AddAttribute(10, "AlertStyle", AlertStyle.Danger);
                // Bound to errorVisible, so the alert appears on the render after a failed submit.
                column.AddAttribute(11, "Visible", errorVisible);
                column.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(13, "Cannot save WorkLog")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<BriviTro.Models.LANRAVEX_WORK.WorkLog>>(14);
                column.AddAttribute(15, "Data", workLog);
                // Hides the form while workLog is null during the first render.
                column.AddAttribute(16, "Visible", workLog != null);
                // Fires only after the form accepts the submit; the callback ignores the record it
                // is given and works on workLog.
                column.AddAttribute(17, "Submit", EventCallback.Factory.Create<BriviTro.Models.LANRAVEX_WORK.WorkLog>(this, FormSubmit));
                // The EditContext argument is unused; the field markup comes from BuildFields.
                column.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(19);
                    // BuildFields runs as its own fragment, which lets its sequence numbers
                    // restart at 0.
                    form.AddAttribute(20, "ChildContent", (RenderFragment)BuildFields);
                    form.CloseComponent();

                    form.OpenComponent<RadzenStack>(21);
                    form.AddAttribute(22, "Style", "margin-top:1rem;");
                    form.AddAttribute(23, "Orientation", Orientation.Horizontal);
                    form.AddAttribute(24, "AlignItems", AlignItems.Center);
                    form.AddAttribute(25, "JustifyContent", JustifyContent.End);
                    form.AddAttribute(26, "Gap", "0.5rem");
                    form.AddAttribute(27, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(28);
                        buttons.AddAttribute(29, "ButtonStyle", ButtonStyle.Primary);
                        // A submit-type button triggers the form's Submit callback rather than a
                        // Click handler.
                        buttons.AddAttribute(30, "ButtonType", ButtonType.Submit);
                        buttons.AddAttribute(31, "Icon", "save");
                        buttons.AddAttribute(32, "Text", "Save");
                        buttons.AddAttribute(33, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(34);
                        buttons.AddAttribute(35, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddAttribute(36, "Text", "Cancel");
                        buttons.AddAttribute(37, "Variant", Variant.Flat);
                        // The cancel button is not a submit button, so it closes the dialog
                        // without going through FormSubmit.
                        buttons.AddAttribute(38, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();

            // Hides the native file inputs and styles the labels; clicking a label opens the
            // picker because its for attribute names the input's id.
            builder.AddMarkupContent(39, "<style>.custom-file-upload .file-input { display: none; } .upload-label { display: inline-block; padding: 8px 12px; border: 1px dashed #94a3b8; border-radius: 6px; cursor: pointer; }</style>");
        }

        private void BuildFields(RenderTreeBuilder fields)
        {
            fields.OpenComponent<RadzenFormField>(0);
            fields.AddAttribute(1, "Text", "Work Done Date");
            fields.AddAttribute(2, "Variant", Variant.Text);
            fields.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDatePicker<DateTime?>>(4);
                field.AddAttribute(5, "DateFormat", "dd/MM/yyyy");
                field.AddAttribute(6, "Style", "display: block; width: 100%");
                field.AddAttribute(7, "Name", "WorkDoneDate");
                // The cast to object keeps the nullable date as the attribute value instead of
                // picking another AddAttribute overload.
                field.AddAttribute(8, "Value", (object)workLog.WorkDoneDate);
                field.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => workLog.WorkDoneDate = value));
                field.AddAttribute(10, "ValueExpression", (Expression<Func<DateTime?>>)(() => workLog.WorkDoneDate));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(11);
            fields.AddAttribute(12, "Text", "Work Type");
            fields.AddAttribute(13, "Variant", Variant.Text);
            fields.AddAttribute(14, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(15);
                field.AddAttribute(16, "Style", "display: block; width: 100%");
                field.AddAttribute(17, "Name", "WorkType");
                // The text box caps input at 20 characters.
                field.AddAttribute(18, "MaxLength", (long?)20);
                field.AddAttribute(19, "Value", workLog.WorkType);
                field.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => workLog.WorkType = value));
                field.AddAttribute(21, "ValueExpression", (Expression<Func<string>>)(() => workLog.WorkType));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(22);
            fields.AddAttribute(23, "Text", "Work Category");
            fields.AddAttribute(24, "Variant", Variant.Text);
            fields.AddAttribute(25, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(26);
                field.AddAttribute(27, "Style", "display: block; width: 100%");
                field.AddAttribute(28, "Name", "WorkCategory");
                field.AddAttribute(29, "MaxLength", (long?)50);
                field.AddAttribute(30, "Value", workLog.WorkCategory);
                field.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => workLog.WorkCategory = value));
                field.AddAttribute(32, "ValueExpression", (Expression<Func<string>>)(() => workLog.WorkCategory));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(33);
            fields.AddAttribute(34, "Text", "Work Description");
            fields.AddAttribute(35, "Variant", Variant.Text);
            fields.AddAttribute(36, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextArea>(37);
                field.AddAttribute(38, "Style", "display: block; width: 100%");
                field.AddAttribute(39, "Name", "WorkDescription");
                field.AddAttribute(40, "Value", workLog.WorkDescription);
                field.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => workLog.WorkDescription = value));
                field.AddAttribute(42, "ValueExpression", (Expression<Func<string>>)(() => workLog.WorkDescription));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(43);
            fields.AddAttribute(44, "Text", "Work Status");
            fields.AddAttribute(45, "Variant", Variant.Text);
            fields.AddAttribute(46, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDropDown<string>>(47);
                // The dropdown's choices are the two strings in WorkStatuses, and the chosen
                // string itself is stored.
                field.AddAttribute(48, "Data", WorkStatuses);
                field.AddAttribute(49, "Style", "display: block; width: 100%");
                field.AddAttribute(50, "Name", "WorkStatus");
                field.AddAttribute(51, "MaxLength", "30");
                field.AddAttribute(52, "Value", workLog.WorkStatus);
                field.AddAttribute(53, "ValueChanged", EventCallback.Factory.Create<string>(this, value => workLog.WorkStatus = value));
                field.AddAttribute(54, "ValueExpression", (Expression<Func<string>>)(() => workLog.WorkStatus));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            // This box is editable, but FormSubmit overwrites UpdatedBy with the signed-in user's
            // name before saving.
            fields.OpenComponent<RadzenFormField>(55);
            fields.AddAttribute(56, "Text", "Updated By");
            fields.AddAttribute(57, "Variant", Variant.Text);
            fields.AddAttribute(58, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(59);
                field.AddAttribute(60, "Style", "display: block; width: 100%");
                field.AddAttribute(61, "Name", "UpdatedBy");
                field.AddAttribute(62, "MaxLength", (long?)100);
                field.AddAttribute(63, "Value", workLog.UpdatedBy);
                field.AddAttribute(64, "ValueChanged", EventCallback.Factory.Create<string>(this, value => workLog.UpdatedBy = value));
                field.AddAttribute(65, "ValueExpression", (Expression<Func<string>>)(() => workLog.UpdatedBy));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(66);
            fields.AddAttribute(67, "Text", "Updated Date");
            fields.AddAttribute(68, "Variant", Variant.Text);
            // The field is hidden but still bound, so the timestamp set at initialization travels
            // with the record.
            fields.AddAttribute(69, "Visible", false);
            fields.AddAttribute(70, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDatePicker<DateTime?>>(71);
                field.AddAttribute(72, "DateFormat", "dd/MM/yyyy");
                field.AddAttribute(73, "Style", "display: block; width: 100%");
                field.AddAttribute(74, "Name", "UpdatedDate");
                field.AddAttribute(75, "Visible", false);
                field.AddAttribute(76, "Value", (object)workLog.UpdatedDate);
                field.AddAttribute(77, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => workLog.UpdatedDate = value));
                field.AddAttribute(78, "ValueExpression", (Expression<Func<DateTime?>>)(() => workLog.UpdatedDate));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenElement(79, "div");
            fields.AddAttribute(80, "Style", "margin-bottom: 10px");
            fields.AddAttribute(81, "class", "custom-file-upload");
            fields.AddMarkupContent(82, "<label for=\"before-file-upload\" class=\"upload-label\">\r\n    📁 Before Choose File\r\n</label>\r\n");
            fields.OpenComponent<InputFile>(83);
            // This id must match the label's for attribute above, or clicking the label opens
            // nothing.
            fields.AddAttribute(84, "id", "before-file-upload");
            // Picking a file calls OnBeforeFileChange, which fills BeforeFileData and
            // BeforeFileName.
            fields.AddAttribute(85, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnBeforeFileChange));
            fields.AddAttribute(86, "class", "file-input");
            fields.CloseComponent();
            fields.CloseElement();

            fields.OpenComponent<RadzenFormField>(87);
            fields.AddAttribute(88, "Text", "File Name");
            fields.AddAttribute(89, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(90);
                field.AddAttribute(91, "Style", "width:350px");
                // Read-only, so the name changes only through OnBeforeFileChange.
                field.AddAttribute(92, "ReadOnly", true);
                field.AddAttribute(93, "Value", workLog.BeforeFileName);
                field.AddAttribute(94, "ValueChanged", EventCallback.Factory.Create<string>(this, value => workLog.BeforeFileName = value));
                field.AddAttribute(95, "ValueExpression", (Expression<Func<string>>)(() => workLog.BeforeFileName));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenElement(96, "div");
            fields.AddAttribute(97, "Style", "margin-bottom: 10px");
            fields.AddAttribute(98, "class", "custom-file-upload");
            fields.AddMarkupContent(99, "<label for=\"after-file-upload\" class=\"upload-label\">\r\n    📁 After Choose File\r\n</label>\r\n");
            fields.OpenComponent<InputFile>(100);
            // Pairs with the after label's for attribute in the same way as the before input.
            fields.AddAttribute(101, "id", "after-file-upload");
            fields.AddAttribute(102, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnAfterFileChange));
            fields.AddAttribute(103, "class", "file-input");
            fields.CloseComponent();
            fields.CloseElement();

            fields.OpenComponent<RadzenFormField>(104);
            fields.AddAttribute(105, "Text", "File Name");
            fields.AddAttribute(106, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(107);
                field.AddAttribute(108, "Style", "width:350px");
                field.AddAttribute(109, "ReadOnly", true);
                // Shows the name set by OnAfterFileChange; like the before box it is read-only.
                field.AddAttribute(110, "Value", workLog.AfterFileName);
                field.AddAttribute(111, "ValueChanged", EventCallback.Factory.Create<string>(this, value => workLog.AfterFileName = value));
                field.AddAttribute(112, "ValueExpression", (Expression<Func<string>>)(() => workLog.AfterFileName));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(113);
            fields.AddAttribute(114, "Text", "Extra Input1");
            fields.AddAttribute(115, "Variant", Variant.Text);
            // Hidden with its inner box, but still bound, so an existing value is kept on save.
            fields.AddAttribute(116, "Visible", false);
            fields.AddAttribute(117, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(118);
                field.AddAttribute(119, "Style", "display: block; width: 100%");
                field.AddAttribute(120, "Name", "ExtraInput1");
                field.AddAttribute(121, "MaxLength", (long?)255);
                field.AddAttribute(122, "Visible", false);
                field.AddAttribute(123, "Value", workLog.ExtraInput1);
                field.AddAttribute(124, "ValueChanged", EventCallback.Factory.Create<string>(this, value => workLog.ExtraInput1 = value));
                field.AddAttribute(125, "ValueExpression", (Expression<Func<string>>)(() => workLog.ExtraInput1));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(126);
            fields.AddAttribute(127, "Text", "Extra Input2");
            fields.AddAttribute(128, "Variant", Variant.Text);
            // Hidden and bound like Extra Input1.
            fields.AddAttribute(129, "Visible", false);
            fields.AddAttribute(130, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(131);
                field.AddAttribute(132, "Style", "display: block; width: 100%");
                field.AddAttribute(133, "Name", "ExtraInput2");
                field.AddAttribute(134, "MaxLength", (long?)255);
                field.AddAttribute(135, "Visible", false);
                field.AddAttribute(136, "Value", workLog.ExtraInput2);
                field.AddAttribute(137, "ValueChanged", EventCallback.Factory.Create<string>(this, value => workLog.ExtraInput2 = value));
                field.AddAttribute(138, "ValueExpression", (Expression<Func<string>>)(() => workLog.ExtraInput2));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(139);
            fields.AddAttribute(140, "Text", "Extra Input3");
            fields.AddAttribute(141, "Variant", Variant.Text);
            // Hidden and bound like the other two extra inputs.
            fields.AddAttribute(142, "Visible", false);
            fields.AddAttribute(143, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(144);
                field.AddAttribute(145, "Style", "display: block; width: 100%");
                field.AddAttribute(146, "Name", "ExtraInput3");
                field.AddAttribute(147, "MaxLength", (long?)255);
                field.AddAttribute(148, "Visible", false);
                field.AddAttribute(149, "Value", workLog.ExtraInput3);
                field.AddAttribute(150, "ValueChanged", EventCallback.Factory.Create<string>(this, value => workLog.ExtraInput3 = value));
                field.AddAttribute(151, "ValueExpression", (Expression<Func<string>>)(() => workLog.ExtraInput3));
                field.CloseComponent();
            }));
            fields.CloseComponent();
        }

        private List<string> WorkTypes = new List<string> { "Major", "Minor" };

        private List<string> Categories = new List<string>
{
    "Calibration", "PM", "R&M", "QMS", "Project", "Others"
};
        /// <summary>
        /// Fixed option list bound to the Work Status dropdown.
        /// </summary>
        private List<string> WorkStatuses = new List<string> { "In Progress", "Completed" };
    }
}
