/*
 * Edits one utility daily checklist record inside a Radzen dialog. On initialization the record is
 * fetched by Id through the checklist service, and its ModifiedDate is stamped with the current
 * local time. The hand-written render tree then binds each property to a text box, date picker or
 * dropdown, and every ValueChanged callback writes straight into the loaded object, so that one
 * object is the state shared by rendering, validation and submit. Save runs the form's validation,
 * then FormSubmit sends the object back to the service and closes the dialog with it as the
 * result; a failure leaves the dialog open and reveals an error alert. Cancel closes the dialog
 * with null instead.
 */
#pragma warning disable 1591

namespace BriviTro.Components.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Radzen;
    using Radzen.Blazor;
    using BriviTro;

    /// <summary>
    /// Only authenticated users reach this page. The route template has no Id segment, so Id
    /// arrives only through component parameters and stays 0 when none is given.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Route("/edit-utility-daily-checklist")]
    public class EditUtilityDailyChecklist : Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// The page reads the record with GetUtilityDailyChecklistById and writes it with
        /// UpdateUtilityDailyChecklist, passing the same Id to both.
        /// </summary>
        [Inject]
        public BriviTro.LANRAVEX_Checklist3Service LANRAVEX_Checklist3Service { get; set; }

        /// <summary>
        /// This is the key of the record to load and later update. It is read once during
        /// initialization, so changing it afterwards does not reload the record.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        /// <summary>
        /// Only a failed save sets this, and it is never reset here, so once the alert appears it
        /// stays until the component is gone.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The record being edited is null until the load finishes, which is why the form's Visible
        /// parameter checks it. Every input's setter mutates this same instance, and FormSubmit
        /// sends that instance to the service.
        /// </summary>
        protected BriviTro.Models.LANRAVEX_Checklist3.UtilityDailyChecklist utilityDailyChecklist;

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
        /// This runs once per component instance. Because the method awaits, Blazor may render
        /// before the record arrives, and the form stays hidden until then.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            utilityDailyChecklist = await LANRAVEX_Checklist3Service.GetUtilityDailyChecklistById(Id);

            // Stamping the time before the first visible render makes the Modified Date picker
            // open showing now. The user can still change it, and whatever it holds at submit is
            // what gets saved. DateTime.Now is local server time, not UTC.
            utilityDailyChecklist.ModifiedDate = DateTime.Now;

        }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// This is wired to the template form's Submit, which Radzen raises only after the
        /// validators pass. The callback's argument is dropped, and the method uses the field that
        /// was bound as the form's Data.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                // Close runs only after the update completes, so the caller receives the record
                // only when the service call did not throw.
                await LANRAVEX_Checklist3Service.UpdateUtilityDailyChecklist(Id, utilityDailyChecklist);
                DialogService.Close(utilityDailyChecklist);
            }
            catch (System.Exception)
            {
                // An exception of any type is swallowed here. The dialog stays open with the
                // user's edits intact, and the alert becomes visible when the component re-renders
                // after this event handler returns.
                errorVisible = true;
            }
        }

        /// <summary>
        /// These are the fixed choices for the Status dropdown. The dropdown binds strings
        /// directly, so a saved Status is one of these two texts unless the loaded record already
        /// held another value and the user left it alone.
        /// </summary>
        List<string> status = new List<string>()
        {
            "Approved"
            ,
            "Rejected"
        };
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null rather than the record lets whoever opened the dialog tell a
            // cancel from a save. Edits already written into the record object stay in memory but
            // are not sent to the service.
            DialogService.Close(null);
        }

        /// <summary>
        /// Builds the page by hand: a title, an alert and a form inside a full-width column.
        /// Sequence numbers must stay constant per call site for Blazor's diffing, so each helper
        /// call reserves a block. AddTextBox and AddDatePicker use sequence through sequence+6, and
        /// AddRequiredValidator uses sequence through sequence+2. For example, the Shift Name text
        /// box at 54 occupies 54–60, and the next field opens at 62.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit UtilityDailyChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(4);
            builder.AddComponentParameter(5, "SizeMD", 12);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(7);
                column.AddComponentParameter(8, "Shade", Shade.Lighter);
                column.AddComponentParameter(9, "Variant", Variant.Flat);
                column.AddComponentParameter(10, "Size", AlertSize.Small);
                column.AddComponentParameter(11, "AlertStyle", AlertStyle.Danger);
                // Bound to errorVisible, so the alert shows only after a failed save.
                column.AddComponentParameter(12, "Visible", errorVisible);
                column.AddAttribute(13, "ChildContent", (RenderFragment)(alert => alert.AddContent(14, "Cannot save UtilityDailyChecklist")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<BriviTro.Models.LANRAVEX_Checklist3.UtilityDailyChecklist>>(16);
                column.AddComponentParameter(17, "Data", utilityDailyChecklist);
                // Hides the form while the record is still loading. The field lambdas below
                // dereference utilityDailyChecklist, so they must not run while it is null.
                column.AddComponentParameter(18, "Visible", utilityDailyChecklist != null);
                column.AddComponentParameter(19, "Submit", EventCallback.Factory.Create<BriviTro.Models.LANRAVEX_Checklist3.UtilityDailyChecklist>(this, FormSubmit));
                column.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(21);
                    form.AddAttribute(22, "ChildContent", (RenderFragment)(fields =>
                    {
                        fields.OpenComponent<RadzenFormField>(23);
                        fields.AddComponentParameter(24, "Text", "Entry Date");
                        fields.AddComponentParameter(25, "Variant", Variant.Text);
                        // Entry Date, Entry Date Time and Shift Name are hidden but still built
                        // with bindings, so their loaded values travel back unchanged in the same
                        // object on save.
                        fields.AddComponentParameter(26, "Visible", false);
                        fields.AddAttribute(27, "ChildContent", (RenderFragment)(field =>
                            AddDatePicker(field, 28, "dd/MM/yyyy", "EntryDate", utilityDailyChecklist.EntryDate,
                                value => utilityDailyChecklist.EntryDate = value, () => utilityDailyChecklist.EntryDate)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(36);
                        fields.AddComponentParameter(37, "Text", "Entry Date Time");
                        fields.AddComponentParameter(38, "Variant", Variant.Text);
                        fields.AddComponentParameter(39, "Visible", false);
                        fields.AddAttribute(40, "ChildContent", (RenderFragment)(field =>
                            AddDatePicker(field, 41, "dd/MM/yyyy", "EntryDateTime", utilityDailyChecklist.EntryDateTime,
                                value => utilityDailyChecklist.EntryDateTime = value, () => utilityDailyChecklist.EntryDateTime)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(49);
                        fields.AddComponentParameter(50, "Text", "Shift Name");
                        fields.AddComponentParameter(51, "Variant", Variant.Text);
                        fields.AddComponentParameter(52, "Visible", false);
                        fields.AddAttribute(53, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 54, "ShiftName", 50L, utilityDailyChecklist.ShiftName,
                                value => utilityDailyChecklist.ShiftName = value, () => utilityDailyChecklist.ShiftName)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(62);
                        fields.AddComponentParameter(63, "Text", "Section Name");
                        fields.AddComponentParameter(64, "Variant", Variant.Text);
                        fields.AddAttribute(65, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 66, "SectionName", 200L, utilityDailyChecklist.SectionName,
                                value => utilityDailyChecklist.SectionName = value, () => utilityDailyChecklist.SectionName)));
                        // The validator's Component string must equal the Name given to the text
                        // box, here SectionName, because that is how Radzen pairs them. Renaming
                        // one requires renaming the other.
                        fields.AddAttribute(73, "Helper", (RenderFragment)(helper =>
                            AddRequiredValidator(helper, 74, "SectionName", "SectionName is required")));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(78);
                        fields.AddComponentParameter(79, "Text", "Equipment Name");
                        fields.AddComponentParameter(80, "Variant", Variant.Text);
                        fields.AddAttribute(81, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 82, "EquipmentName", 300L, utilityDailyChecklist.EquipmentName,
                                value => utilityDailyChecklist.EquipmentName = value, () => utilityDailyChecklist.EquipmentName)));
                        // EquipmentName uses the same pairing. These two fields are the only
                        // required ones; beyond that, the only input limits set here are the max
                        // lengths passed to AddTextBox, which range from 50 to 500 characters.
                        fields.AddAttribute(89, "Helper", (RenderFragment)(helper =>
                            AddRequiredValidator(helper, 90, "EquipmentName", "EquipmentName is required")));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(94);
                        fields.AddComponentParameter(95, "Text", "Parameter1");
                        fields.AddComponentParameter(96, "Variant", Variant.Text);
                        fields.AddAttribute(97, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 98, "Parameter1", 150L, utilityDailyChecklist.Parameter1,
                                value => utilityDailyChecklist.Parameter1 = value, () => utilityDailyChecklist.Parameter1)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(106);
                        fields.AddComponentParameter(107, "Text", "Value1");
                        fields.AddComponentParameter(108, "Variant", Variant.Text);
                        fields.AddAttribute(109, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 110, "Value1", 150L, utilityDailyChecklist.Value1,
                                value => utilityDailyChecklist.Value1 = value, () => utilityDailyChecklist.Value1)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(118);
                        fields.AddComponentParameter(119, "Text", "Parameter2");
                        fields.AddComponentParameter(120, "Variant", Variant.Text);
                        fields.AddAttribute(121, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 122, "Parameter2", 150L, utilityDailyChecklist.Parameter2,
                                value => utilityDailyChecklist.Parameter2 = value, () => utilityDailyChecklist.Parameter2)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(130);
                        fields.AddComponentParameter(131, "Text", "Value2");
                        fields.AddComponentParameter(132, "Variant", Variant.Text);
                        fields.AddAttribute(133, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 134, "Value2", 150L, utilityDailyChecklist.Value2,
                                value => utilityDailyChecklist.Value2 = value, () => utilityDailyChecklist.Value2)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(142);
                        fields.AddComponentParameter(143, "Text", "Parameter3");
                        fields.AddComponentParameter(144, "Variant", Variant.Text);
                        fields.AddAttribute(145, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 146, "Parameter3", 150L, utilityDailyChecklist.Parameter3,
                                value => utilityDailyChecklist.Parameter3 = value, () => utilityDailyChecklist.Parameter3)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(154);
                        fields.AddComponentParameter(155, "Text", "Value3");
                        fields.AddComponentParameter(156, "Variant", Variant.Text);
                        fields.AddAttribute(157, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 158, "Value3", 150L, utilityDailyChecklist.Value3,
                                value => utilityDailyChecklist.Value3 = value, () => utilityDailyChecklist.Value3)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(166);
                        fields.AddComponentParameter(167, "Text", "Status");
                        fields.AddComponentParameter(168, "Variant", Variant.Text);
                        fields.AddAttribute(169, "ChildContent", (RenderFragment)(field =>
                        {
                            // Status uses a dropdown rather than AddTextBox, so its bindings are
                            // written inline. It offers only the entries of status.
                            field.OpenComponent<RadzenDropDown<string>>(170);
                            field.AddComponentParameter(171, "Data", status);
                            field.AddComponentParameter(172, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(173, "Name", "Status");
                            field.AddComponentParameter(174, "MaxLength", "50");
                            field.AddComponentParameter(175, "Value", utilityDailyChecklist.Status);
                            field.AddComponentParameter(176, "ValueChanged", EventCallback.Factory.Create<string>(this, value => utilityDailyChecklist.Status = value));
                            field.AddComponentParameter(177, "ValueExpression", (Expression<Func<string>>)(() => utilityDailyChecklist.Status));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(179);
                        fields.AddComponentParameter(180, "Text", "Remarks");
                        fields.AddComponentParameter(181, "Variant", Variant.Text);
                        fields.AddAttribute(182, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 183, "Remarks", 500L, utilityDailyChecklist.Remarks,
                                value => utilityDailyChecklist.Remarks = value, () => utilityDailyChecklist.Remarks)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(191);
                        fields.AddComponentParameter(192, "Text", "Checked By");
                        fields.AddComponentParameter(193, "Variant", Variant.Text);
                        fields.AddAttribute(194, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 195, "CheckedBy", 100L, utilityDailyChecklist.CheckedBy,
                                value => utilityDailyChecklist.CheckedBy = value, () => utilityDailyChecklist.CheckedBy)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(203);
                        fields.AddComponentParameter(204, "Text", "Approved By");
                        fields.AddComponentParameter(205, "Variant", Variant.Text);
                        fields.AddAttribute(206, "ChildContent", (RenderFragment)(field =>
                            AddTextBox(field, 207, "ApprovedBy", 100L, utilityDailyChecklist.ApprovedBy,
                                value => utilityDailyChecklist.ApprovedBy = value, () => utilityDailyChecklist.ApprovedBy)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(215);
                        fields.AddComponentParameter(216, "Text", "Created Date");
                        fields.AddComponentParameter(217, "Variant", Variant.Text);
                        // Created Date and Modified Date use a format with hours and minutes,
                        // unlike the date-only format given to the hidden entry dates.
                        fields.AddAttribute(218, "ChildContent", (RenderFragment)(field =>
                            AddDatePicker(field, 219, "dd/MM/yyyy HH:mm", "CreatedDate", utilityDailyChecklist.CreatedDate,
                                value => utilityDailyChecklist.CreatedDate = value, () => utilityDailyChecklist.CreatedDate)));
                        fields.CloseComponent();

                        fields.OpenComponent<RadzenFormField>(227);
                        fields.AddComponentParameter(228, "Text", "Modified Date");
                        fields.AddComponentParameter(229, "Variant", Variant.Text);
                        // Shows the timestamp stamped in OnInitializedAsync unless the user edits
                        // it.
                        fields.AddAttribute(230, "ChildContent", (RenderFragment)(field =>
                            AddDatePicker(field, 231, "dd/MM/yyyy HH:mm", "ModifiedDate", utilityDailyChecklist.ModifiedDate,
                                value => utilityDailyChecklist.ModifiedDate = value, () => utilityDailyChecklist.ModifiedDate)));
                        fields.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<RadzenStack>(239);
                    form.AddComponentParameter(240, "Style", "margin-top:1rem;");
                    form.AddComponentParameter(241, "Orientation", Orientation.Horizontal);
                    form.AddComponentParameter(242, "AlignItems", AlignItems.Center);
                    form.AddComponentParameter(243, "JustifyContent", JustifyContent.End);
                    form.AddComponentParameter(244, "Gap", "0.5rem");
                    form.AddAttribute(245, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(246);
                        buttons.AddComponentParameter(247, "ButtonStyle", ButtonStyle.Primary);
                        // As a submit-type button inside the template form, Save triggers
                        // validation and, when that passes, FormSubmit. It has no Click handler of
                        // its own.
                        buttons.AddComponentParameter(248, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(249, "Icon", "save");
                        buttons.AddComponentParameter(250, "Text", "Save");
                        buttons.AddComponentParameter(251, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(253);
                        buttons.AddComponentParameter(254, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(255, "Text", "Cancel");
                        buttons.AddComponentParameter(256, "Variant", Variant.Flat);
                        // Cancel is a plain button, not a submit button, so it skips validation
                        // and closes the dialog even when required fields are empty.
                        buttons.AddComponentParameter(257, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one RadzenTextBox using seven consecutive sequence numbers starting at sequence.
        /// The setter is wrapped in an EventCallback tied to this component, so each committed
        /// change writes into the record and re-renders the page. The expression identifies the
        /// bound property to the form's EditContext for validation.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, int sequence, string name, long maxLength, string value, Action<string> setter, Expression<Func<string>> expression)
        {
            builder.OpenComponent<RadzenTextBox>(sequence);
            builder.AddComponentParameter(sequence + 1, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(sequence + 2, "Name", name);
            builder.AddComponentParameter(sequence + 3, "MaxLength", (long?)maxLength);
            builder.AddComponentParameter(sequence + 4, "Value", value);
            builder.AddComponentParameter(sequence + 5, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddComponentParameter(sequence + 6, "ValueExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Generic so that one helper serves whatever date type each property has. TValue is
        /// inferred from the value, setter and expression arguments and also fixes the
        /// RadzenDatePicker type. It uses the same seven-number block as AddTextBox, with the date
        /// format first.
        /// </summary>
        private void AddDatePicker<TValue>(RenderTreeBuilder builder, int sequence, string dateFormat, string name, TValue value, Action<TValue> setter, Expression<Func<TValue>> expression)
        {
            builder.OpenComponent<RadzenDatePicker<TValue>>(sequence);
            builder.AddComponentParameter(sequence + 1, "DateFormat", dateFormat);
            builder.AddComponentParameter(sequence + 2, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(sequence + 3, "Name", name);
            builder.AddComponentParameter(sequence + 4, "Value", value);
            builder.AddComponentParameter(sequence + 5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
            builder.AddComponentParameter(sequence + 6, "ValueExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Static because it reads no component state. It uses three sequence numbers, and
        /// component must match the Name of the input it checks.
        /// </summary>
        private static void AddRequiredValidator(RenderTreeBuilder builder, int sequence, string component, string text)
        {
            builder.OpenComponent<RadzenRequiredValidator>(sequence);
            builder.AddComponentParameter(sequence + 1, "Component", component);
            builder.AddComponentParameter(sequence + 2, "Text", text);
            builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
