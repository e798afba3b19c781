/*
 * Renders and handles a form that creates one DgDailyChecklist record inside a Radzen dialog. The
 * render tree is built by hand rather than from markup. OnInitializedAsync seeds a new record with
 * defaults, and BuildRenderTree wraps an error alert and a template form around BuildFormFields.
 * BuildFormFields emits each field through AddFormField and the TextBoxContent, DropDownContent,
 * NumericContent and DatePickerContent helpers, which all wire two-way binding through AddBinding.
 * Picking a checklist type stores it in selectedChecklistType, and that value decides which group
 * of fields the next render shows. Saving sends the record to the injected checklist service and
 * closes the dialog with it, while Cancel closes the dialog with null.
 */
using BriviTro.Models.LANRAVEX_Checklist2;
using BriviTro.Data;
using BriviTro.Models;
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
    [Authorize]
    [Route("/add-dg-daily-checklist")]
    public class AddDgDailyChecklist : ComponentBase
    {
        /// <summary>
        /// Set by FormSubmit when the service call throws, and passed to the alert's Visible
        /// attribute on each render.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The record every field binds to and that FormSubmit saves; it stays null until
        /// OnInitializedAsync runs, which is why the form's Visible attribute tests it.
        /// </summary>
        protected DgDailyChecklist dgDailyChecklist;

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
        /// Used only by FormSubmit to persist the record.
        /// </summary>
        [Inject]
        public LANRAVEX_Checklist2Service AOL_Checklist2Service { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // A fresh record per component instance means reopening the dialog starts from these
            // defaults rather than from a previous entry.
            dgDailyChecklist = new DgDailyChecklist();
            // DateTime.Today carries midnight, so the checklist date holds no time of day, whereas
            // DoneDatetime below keeps the current clock time.
            dgDailyChecklist.ChecklistDate = DateTime.Today;
            dgDailyChecklist.DoneDatetime = DateTime.Now;
            // These two values are not typed by the user. ApprovalStatus is shown read-only and
            // ChecklistNumber sits in a hidden field, so both reach the service as seeded here.
            dgDailyChecklist.ApprovalStatus = "Pending";
            dgDailyChecklist.ChecklistNumber = "0000001";
        }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Starts null, so neither the Daily nor the Critical field group renders until the user
        /// picks a type from the dropdown.
        /// </summary>
        private string selectedChecklistType;

        /// <summary>
        /// Receives the dropdown's Change payload as object. The null-conditional keeps a cleared
        /// selection as null, which hides both conditional groups. Because the callback is created
        /// with this as receiver, the component re-renders afterwards and BuildFormFields sees the
        /// new value.
        /// </summary>
        private void OnChecklistTypeChanged(object value)
        {
            selectedChecklistType = value?.ToString();
        }

        /// <summary>
        /// Wired to the template form's Submit, so it runs only after the form's validators accept
        /// the input. The dialog closes only when the service call returns; on an exception it
        /// stays open and the alert appears on the re-render that follows the callback.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_Checklist2Service.CreateDgDailyChecklist(dgDailyChecklist);
                // Closing with the record hands it back to whoever opened the dialog as its
                // result.
                DialogService.Close(dgDailyChecklist);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result tells the opener that nothing was saved; the record is simply
            // discarded.
            DialogService.Close(null);
        }

        /// <summary>
        /// Sequence numbers here are fixed literals so Blazor's diff can match frames between
        /// renders. The numbers must stay constant per call site and must not be computed from loop
        /// counters or state.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Add DgDailyChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddAttribute(4, "SizeMD", 12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(6);
                column.AddAttribute(7, "Shade", Shade.Lighter);
                column.AddAttribute(8, "Variant", Variant.Flat);
                column.AddAttribute(9, "Size", AlertSize.Small);
                column.AddAttribute(10, "AlertStyle", AlertStyle.Danger);
                column.AddAttribute(11, "Visible", errorVisible);
                column.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(13, "Cannot save DgDailyChecklist")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<DgDailyChecklist>>(14);
                column.AddAttribute(15, "Data", dgDailyChecklist);
                column.AddAttribute(16, "Visible", dgDailyChecklist != null);
                // The factory overload taking a parameterless Func<Task> lets FormSubmit ignore
                // the record argument the form passes, because it already works on the
                // dgDailyChecklist field.
                column.AddAttribute(17, "Submit", EventCallback.Factory.Create<DgDailyChecklist>(this, FormSubmit));
                // The form invokes this template with its EditContext. The context parameter is
                // unused, but the bindings created through AddBinding register with that same
                // context via their ValueExpression.
                column.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(19);
                    // Passing the method itself means the field list is rebuilt on every render
                    // from current state. This is how a new selectedChecklistType and freshly
                    // bound values show up.
                    form.AddAttribute(20, "ChildContent", (RenderFragment)BuildFormFields);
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
                        // Submit type makes this button trigger validation and then the form's
                        // Submit callback; the Cancel button below has no ButtonType and only
                        // fires its Click.
                        buttons.AddAttribute(30, "ButtonType", ButtonType.Submit);
                        buttons.AddAttribute(31, "Icon", "save");
                        buttons.AddAttribute(32, "Text", "Save");
                        buttons.AddAttribute(33, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(34);
                        buttons.AddAttribute(35, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddAttribute(36, "Text", "Cancel");
                        buttons.AddAttribute(37, "Variant", Variant.Flat);
                        buttons.AddAttribute(38, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildFormFields(RenderTreeBuilder fields)
        {
            // Hidden twice: the form field is invisible via AddFormField(visible: false), and so
            // is the text box via visible: false. The seeded number still travels with the record.
            AddFormField(fields, 0, "Checklist Number", Variant.Text, false,
                TextBoxContent(dgDailyChecklist.ChecklistNumber, value => dgDailyChecklist.ChecklistNumber = value, () => dgDailyChecklist.ChecklistNumber, "ChecklistNumber", 50, visible: false));

            AddFormField(fields, 10, "Checklist Type", Variant.Text, true, checklistType =>
            {
                checklistType.OpenComponent<RadzenDropDown<string>>(0);
                checklistType.AddAttribute(1, "Data", checklistTypes);
                // Two callbacks fire on one selection. The binding's ValueChanged writes
                // ChecklistType onto the record, and Change updates selectedChecklistType, which
                // drives the conditional groups.
                checklistType.AddAttribute(2, "Change", EventCallback.Factory.Create<object>(this, OnChecklistTypeChanged));
                checklistType.AddAttribute(3, "Style", "width:100%");
                AddBinding(checklistType, 4, dgDailyChecklist.ChecklistType, value => dgDailyChecklist.ChecklistType = value, () => dgDailyChecklist.ChecklistType);
                checklistType.CloseComponent();
            });

            // The validator goes into the form field's Helper slot. Its Component value
            // "ChecklistDate" must equal the Name given to the date picker, or the validator will
            // not find the input.
            AddFormField(fields, 20, "Checklist Date", Variant.Text, false,
                DatePickerContent<DateTime>("ChecklistDate", false, dgDailyChecklist.ChecklistDate, value => dgDailyChecklist.ChecklistDate = value, () => dgDailyChecklist.ChecklistDate),
                validator =>
                {
                    validator.OpenComponent<RadzenRequiredValidator>(0);
                    validator.AddAttribute(1, "Component", "ChecklistDate");
                    validator.AddAttribute(2, "Text", "ChecklistDate is required");
                    validator.CloseComponent();
                });

            AddFormField(fields, 30, "DG Id", Variant.Text, true, dgIdField =>
            {
                dgIdField.OpenComponent<RadzenDropDown<string>>(0);
                dgIdField.AddAttribute(1, "Data", dgid);
                dgIdField.AddAttribute(2, "Style", "display: block; width: 100%");
                dgIdField.AddAttribute(3, "Name", "DG Id");
                dgIdField.AddAttribute(4, "MaxLength", "50");
                AddBinding(dgIdField, 5, dgDailyChecklist.DgId, value => dgDailyChecklist.DgId = value, () => dgDailyChecklist.DgId);
                dgIdField.CloseComponent();
            });

            // Plain case-sensitive comparison with the dropdown's string, so the text here must
            // match the list entry exactly.
            if (selectedChecklistType == "Daily")
            {
                // Each field in this group passes null as the variant, so AddFormField leaves the
                // Variant attribute off and the Radzen default applies.
                AddFormField(fields, 40, "Battery Voltage B1", null, true,
                    NumericContent(dgDailyChecklist.BatteryVtgB1, value => dgDailyChecklist.BatteryVtgB1 = value, () => dgDailyChecklist.BatteryVtgB1));
                AddFormField(fields, 50, "Battery Voltage B2", null, true,
                    NumericContent(dgDailyChecklist.BatteryVtgB2, value => dgDailyChecklist.BatteryVtgB2 = value, () => dgDailyChecklist.BatteryVtgB2));
                AddFormField(fields, 60, "Engine Oil Level", null, true,
                    DropDownContent(oilLevels, dgDailyChecklist.EngineOilLevel, value => dgDailyChecklist.EngineOilLevel = value, () => dgDailyChecklist.EngineOilLevel));
                AddFormField(fields, 70, "Diesel Level (Liters)", null, true,
                    NumericContent(dgDailyChecklist.DieselLevelLiters, value => dgDailyChecklist.DieselLevelLiters = value, () => dgDailyChecklist.DieselLevelLiters));
                AddFormField(fields, 80, "Control Panel Mode", null, true,
                    DropDownContent(autoManual, dgDailyChecklist.ControlPanelMode, value => dgDailyChecklist.ControlPanelMode = value, () => dgDailyChecklist.ControlPanelMode));
                AddFormField(fields, 90, "Check the Output Voltage", null, true,
                    TextBoxContent(dgDailyChecklist.PanelManualMode, value => dgDailyChecklist.PanelManualMode = value, () => dgDailyChecklist.PanelManualMode));
                AddFormField(fields, 100, "Check any oil or coolant leakage", null, true,
                    TextBoxContent(dgDailyChecklist.LeakageStatus, value => dgDailyChecklist.LeakageStatus = value, () => dgDailyChecklist.LeakageStatus));
                AddFormField(fields, 110, "Battery Charger", null, true,
                    DropDownContent(workingStatus, dgDailyChecklist.BatteryChargerStatus, value => dgDailyChecklist.BatteryChargerStatus = value, () => dgDailyChecklist.BatteryChargerStatus));
                AddFormField(fields, 120, "Filter Condition", null, true,
                    DropDownContent(workingStatus, dgDailyChecklist.FilterCondition, value => dgDailyChecklist.FilterCondition = value, () => dgDailyChecklist.FilterCondition));
                AddFormField(fields, 130, "Coolant Level", null, true,
                    DropDownContent(levelStatus, dgDailyChecklist.CoolantLevel, value => dgDailyChecklist.CoolantLevel = value, () => dgDailyChecklist.CoolantLevel));
                AddFormField(fields, 140, "Engine Condition By Starting 5min", null, true,
                    DropDownContent(workingStatus, dgDailyChecklist.EngineCondition, value => dgDailyChecklist.EngineCondition = value, () => dgDailyChecklist.EngineCondition));
                AddFormField(fields, 150, "Check any Abnormal Noise & Vibration", null, true,
                    TextBoxContent(dgDailyChecklist.PanelAutoMode, value => dgDailyChecklist.PanelAutoMode = value, () => dgDailyChecklist.PanelAutoMode));
            }

            // Numbered from 160 onward so its sequence ranges never overlap the Daily group, even
            // though the two groups are mutually exclusive at runtime.
            if (selectedChecklistType == "Critical")
            {
                AddFormField(fields, 160, "Capacity", null, true,
                    NumericContent(dgDailyChecklist.Capacity, value => dgDailyChecklist.Capacity = value, () => dgDailyChecklist.Capacity));
                AddFormField(fields, 170, "Working Condition", null, true,
                    DropDownContent(autoManual, dgDailyChecklist.WorkingCondition, value => dgDailyChecklist.WorkingCondition = value, () => dgDailyChecklist.WorkingCondition));
            }

            AddFormField(fields, 180, "Remark", Variant.Text, true,
                TextBoxContent(dgDailyChecklist.Remark, value => dgDailyChecklist.Remark = value, () => dgDailyChecklist.Remark, "Remark"));

            // Read-only keeps the seeded "Pending" value as entered, and the hidden wrapper keeps
            // it off screen.
            AddFormField(fields, 190, "Approval Status", Variant.Text, false,
                TextBoxContent(dgDailyChecklist.ApprovalStatus, value => dgDailyChecklist.ApprovalStatus = value, () => dgDailyChecklist.ApprovalStatus, "ApprovalStatus", readOnly: true));

            AddFormField(fields, 200, "Done By", Variant.Text, true,
                TextBoxContent(dgDailyChecklist.DoneBy, value => dgDailyChecklist.DoneBy = value, () => dgDailyChecklist.DoneBy, "DoneBy", 100));

            // The picker itself is left visible, but AddFormField still hides the wrapping form
            // field because visible is false there.
            AddFormField(fields, 210, "Done Datetime", Variant.Text, false,
                DatePickerContent<DateTime?>("DoneDatetime", true, dgDailyChecklist.DoneDatetime, value => dgDailyChecklist.DoneDatetime = value, () => dgDailyChecklist.DoneDatetime));

            AddFormField(fields, 220, "Reviewed By", Variant.Text, false,
                TextBoxContent(dgDailyChecklist.ReviewedBy, value => dgDailyChecklist.ReviewedBy = value, () => dgDailyChecklist.ReviewedBy, "ReviewedBy", 100, visible: false));

            AddFormField(fields, 230, "Reviewed Datetime", Variant.Text, false,
                DatePickerContent<DateTime?>("ReviewedDatetime", false, dgDailyChecklist.ReviewedDatetime, value => dgDailyChecklist.ReviewedDatetime = value, () => dgDailyChecklist.ReviewedDatetime));
        }

        /// <summary>
        /// Writes attributes at fixed offsets from the caller's sequence: +1 Text, +2 Variant, +3
        /// Visible, +4 ChildContent, +5 Helper. For example, a field at 40 uses 40 through 45, so
        /// callers space fields at least six apart; BuildFormFields uses steps of ten. Optional
        /// attributes keep their offset even when skipped, so the diff stays aligned whichever
        /// branches run.
        /// </summary>
        private void AddFormField(RenderTreeBuilder builder, int sequence, string text, Variant? variant, bool visible, RenderFragment content, RenderFragment helper = null)
        {
            builder.OpenComponent<RadzenFormField>(sequence);
            builder.AddAttribute(sequence + 1, "Text", text);
            if (variant.HasValue)
            {
                builder.AddAttribute(sequence + 2, "Variant", variant.Value);
            }
            // Visible is emitted only to hide; when it is omitted the Radzen component's own
            // default of visible applies.
            if (!visible)
            {
                builder.AddAttribute(sequence + 3, "Visible", false);
            }
            builder.AddAttribute(sequence + 4, "ChildContent", content);
            if (helper != null)
            {
                builder.AddAttribute(sequence + 5, "Helper", helper);
            }
            builder.CloseComponent();
        }

        private void AddBinding<TValue>(RenderTreeBuilder builder, int sequence, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.AddAttribute(sequence, "Value", value);
            // Creating the callback with this as receiver makes the component re-render after each
            // edit, so the next render sees the value setValue just stored.
            builder.AddAttribute(sequence + 1, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddAttribute(sequence + 2, "ValueExpression", valueExpression);
        }

        /// <summary>
        /// Returns a fragment that captures its arguments. Since BuildFormFields runs on each
        /// render, the captured value is always the record's current value. Each optional attribute
        /// is added only when requested, and the width style is tied to a name being given. The
        /// binding starts at 6, after the five optional slots, so it occupies 6 to 8.
        /// </summary>
        private RenderFragment TextBoxContent(string value, Action<string> setValue, Expression<Func<string>> valueExpression, string name = null, long? maxLength = null, bool visible = true, bool readOnly = false)
        {
            return builder =>
            {
                builder.OpenComponent<RadzenTextBox>(0);
                if (name != null)
                {
                    builder.AddAttribute(1, "Style", "display: block; width: 100%");
                    builder.AddAttribute(2, "Name", name);
                }
                if (maxLength.HasValue)
                {
                    builder.AddAttribute(3, "MaxLength", maxLength);
                }
                if (!visible)
                {
                    builder.AddAttribute(4, "Visible", false);
                }
                if (readOnly)
                {
                    builder.AddAttribute(5, "ReadOnly", true);
                }
                AddBinding(builder, 6, value, setValue, valueExpression);
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// A single-select dropdown of plain strings, so the chosen list entry itself is what gets
        /// stored on the record.
        /// </summary>
        private RenderFragment DropDownContent(List<string> data, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            return builder =>
            {
                builder.OpenComponent<RadzenDropDown<string>>(0);
                builder.AddAttribute(1, "Data", data);
                AddBinding(builder, 2, value, setValue, valueExpression);
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Uses decimal? so an emptied numeric box binds back as null instead of forcing zero.
        /// </summary>
        private RenderFragment NumericContent(decimal? value, Action<decimal?> setValue, Expression<Func<decimal?>> valueExpression)
        {
            return builder =>
            {
                builder.OpenComponent<RadzenNumeric<decimal?>>(0);
                AddBinding(builder, 1, value, setValue, valueExpression);
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Generic so that one helper serves both the non-nullable ChecklistDate and the nullable
        /// DoneDatetime and ReviewedDatetime. TValue must match the bound property's type for the
        /// binding expression to compile.
        /// </summary>
        private RenderFragment DatePickerContent<TValue>(string name, bool visible, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            return builder =>
            {
                builder.OpenComponent<RadzenDatePicker<TValue>>(0);
                builder.AddAttribute(1, "DateFormat", "dd/MM/yyyy ");
                builder.AddAttribute(2, "Style", "display: block; width: 100%");
                builder.AddAttribute(3, "Name", name);
                if (!visible)
                {
                    builder.AddAttribute(4, "Visible", false);
                }
                AddBinding(builder, 5, value, setValue, valueExpression);
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// These option lists feed the dropdowns' Data attribute. Since the selected text is stored
        /// verbatim, renaming an entry changes what new records contain, and for checklistTypes it
        /// must also match the literals BuildFormFields compares against.
        /// </summary>
        private List<string> checklistTypes = new List<string> { "Daily" };
        private List<string> yesNo = new List<string> { "Yes", "No" };
        private List<string> autoManual = new List<string> { "Auto", "Manual" };
        private List<string> workingStatus = new List<string> { "Working fine", "Not Working" };
        private List<string> oilLevels = new List<string> { "Low", "Medium", "High" };
        private List<string> levelStatus = new List<string> { "Low", "Normal", "High" };
        private List<string> dgid = new List<string> { "AUR/ENG/DGS/01-1500 KVA", "AUR/ENG/DGS/02-1010 KVA", "AUR/ENG/DGS/03-750 KVA", "AUR/ENG/DGS/04-500 KVA" };
        private List<string> slot = new List<string> { "1 Hr", "2 Hr", "4 Hr", "8 Hr", "12 Hr", "24 Hr" };
    }
}
