/*
 * Renders a form for creating one air compressor checklist record, and can be shown as a dialog
 * body or reached by its route. OnInitializedAsync fills a new model with defaults.
 * BuildRenderTree then builds the markup in code through nested render fragments: column, form,
 * fields and buttons. Each input is two-way bound to a property of that same model instance. The
 * checklist-type dropdown stores its choice in selectedChecklistType, which decides which
 * inspection fields BuildFields adds on the next render. Submit sends the model to
 * LANRAVEX_Checklist2Service and closes the dialog with it; a failure only sets errorVisible,
 * which shows the alert.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BriviTro.Models.LANRAVEX_Checklist2;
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
    [Authorize]
    [Route("/add-air-compressor-checklist")]
    public class AddAirCompressorChecklist : ComponentBase
    {
        /// <summary>
        /// Read by BuildColumn as the alert's Visible value. It is set only in FormSubmit's catch
        /// block and is never cleared here.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The single model instance that every input binds to, that submit sends and that the
        /// dialog returns.
        /// </summary>
        protected AirCompressorChecklist airCompressorChecklist;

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
        public LANRAVEX_Checklist2Service LANRAVEX_Checklist2Service { get; set; }
        /// <summary>
        /// The defaults set here still reach the saved record for fields the form keeps hidden,
        /// such as ChecklistNumber, ChecklistDate and DoneDatetime, because hidden inputs stay
        /// bound. ChecklistDate gets midnight of today, and DoneDatetime gets the full current
        /// time.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            airCompressorChecklist = new AirCompressorChecklist();
            airCompressorChecklist.ChecklistDate = DateTime.Today;
            airCompressorChecklist.DoneDatetime = DateTime.Now;
            airCompressorChecklist.ChecklistNumber = "0000001";
            airCompressorChecklist.FrequencyInterval = "1 Hr";
            airCompressorChecklist.AprovalStatus = "Pending";

        }
        /// <summary>
        /// Called through the form's Submit callback, so it runs only after the template form
        /// accepts the data. The dialog closes only if the create call completes without throwing.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await LANRAVEX_Checklist2Service.CreateAirCompressorChecklist(airCompressorChecklist);
                // Passing the model to Close hands the created record back to whoever awaited the
                // dialog.
                DialogService.Close(airCompressorChecklist);
            }
            catch (Exception)
            {
                // The exception itself is dropped. Setting the flag inside the event handler means
                // the re-render that follows the handler shows the danger alert.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null lets the caller tell a cancel apart from a save, which returns the
            // model.
            DialogService.Close(null);
        }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Kept apart from airCompressorChecklist.ChecklistType and starts as null. The
        /// type-specific fields therefore stay hidden until the user changes the dropdown, even if
        /// the model already holds a type.
        /// </summary>
        private string selectedChecklistType;

        private List<String> yesNo = new List<String> { "Yes", "No" };
        private List<String> yesNoNA = new List<String> { "Yes", "No", "NA" };
        private List<String> workingStatus = new List<String> { "Working fine", "Not Working" };
        /// <summary>
        /// Each entry holds an equipment code plus horsepower, and the whole selected string is
        /// stored in CompressorId.
        /// </summary>
        private List<String> IDNO = new List<String> { "AUR/ENG/CAG/01 - 25HP", "AUR/ENG/CAG/02 - 10HP", "AUR/ENG/CAG/03 - 10HP", "AUR/ENG/CAG/04 - 20HP", "AUR/ENG/CAG/05 - 15HP", "AUR/ENG/CAG/06 - 15HP", "AUR/ENG/CAG/07 - 30HP" };
         private List<String> onOff = new List<String> { "On", "Off" };
        
        private List<String> checklistTypes = new List<String> { "Daily" };

        // Event callback for when the dropdown value changes
        private void OnChecklistTypeChanged(object value)
        {
            // When the dropdown is cleared this becomes null, which matches neither type branch in
            // BuildFields, so the type-specific fields disappear again.
            selectedChecklistType = value?.ToString();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The inner fragment is rendered by PageTitle with its own builder, so its sequence
            // numbering starts again at 0.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add AirCompressorChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            builder.AddComponentParameter(3, "SizeMD", (int?)12);
            // The column content is handed over as a method group, so BuildColumn runs when
            // RadzenColumn renders its child content.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumn);
            builder.CloseComponent();
        }

        private void BuildColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            // The value is read on every render, so the alert appears as soon as FormSubmit sets
            // the flag.
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save AirCompressorChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<AirCompressorChecklist>>(7);
            builder.AddComponentParameter(8, "Data", airCompressorChecklist);
            // This keeps the form hidden while the model is null.
            builder.AddComponentParameter(9, "Visible", airCompressorChecklist != null);
            builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<AirCompressorChecklist>(this, new Func<Task>(FormSubmit)));
            // The EditContext the form supplies is ignored. Every field binds through the
            // component's own model instead.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => new RenderFragment(BuildFormContent)));
            builder.CloseComponent();
        }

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

        /// <summary>
        /// Each field gets a fixed region number, from 0 to 22, so fields that are left out leave
        /// gaps rather than shifting the sequence numbers of later fields. That keeps Blazor's diff
        /// stable when the Daily block appears or vanishes.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            // The number is bound but its form field is hidden, so the "0000001" default from
            // initialization is submitted unchanged.
            AddFormField(builder, 0, "Checklist Number", true, false,
                field => AddTextBox(field, airCompressorChecklist.ChecklistNumber, v => airCompressorChecklist.ChecklistNumber = v, () => airCompressorChecklist.ChecklistNumber, "ChecklistNumber", 50, visible: false));

            // The change callback updates selectedChecklistType. The binding writes the same value
            // into the model, so both the visible sections and the saved type follow the choice.
            AddFormField(builder, 1, "Checklist Type", true, true,
                field => AddDropDown(field, checklistTypes, airCompressorChecklist.ChecklistType, v => airCompressorChecklist.ChecklistType = v, () => airCompressorChecklist.ChecklistType, style: "width:100%", change: OnChecklistTypeChanged));

            // The required validator refers to the input by the name "ChecklistDate", which has to
            // match the name AddDatePicker gives the picker.
            AddFormField(builder, 2, "Checklist Date", true, false,
                field => AddDatePicker(field, airCompressorChecklist.ChecklistDate, v => airCompressorChecklist.ChecklistDate = v, () => airCompressorChecklist.ChecklistDate, "ChecklistDate", false),
                helper =>
                {
                    helper.OpenComponent<RadzenRequiredValidator>(0);
                    helper.AddComponentParameter(1, "Component", "ChecklistDate");
                    helper.AddComponentParameter(2, "Text", "ChecklistDate is required");
                    helper.CloseComponent();
                });

            AddFormField(builder, 3, "Compressor Id", true, true,
                field => AddDropDown(field, IDNO, airCompressorChecklist.CompressorId, v => airCompressorChecklist.CompressorId = v, () => airCompressorChecklist.CompressorId, style: "display: block; width: 100%", name: "CompressorId", maxLength: "50"));

            // Exact, case-sensitive string match against the only entry in checklistTypes.
            if (selectedChecklistType == "Daily")
            {
                AddFormField(builder, 4, "Verify Main Supply ON/OFF", false, true,
                    field => AddDropDown(field, onOff, airCompressorChecklist.MainSupply, v => airCompressorChecklist.MainSupply = v, () => airCompressorChecklist.MainSupply));
                AddFormField(builder, 5, "Operating Pressure", false, true,
                    field => AddNumeric(field, airCompressorChecklist.PressurePsi, v => airCompressorChecklist.PressurePsi = v, () => airCompressorChecklist.PressurePsi));
                AddFormField(builder, 6, "Oil Leakage", false, true,
                    field => AddDropDown(field, yesNoNA, airCompressorChecklist.OilLeakage, v => airCompressorChecklist.OilLeakage = v, () => airCompressorChecklist.OilLeakage));
                AddFormField(builder, 7, "Air Leakage", false, true,
                    field => AddDropDown(field, yesNoNA, airCompressorChecklist.AirLeakage, v => airCompressorChecklist.AirLeakage = v, () => airCompressorChecklist.AirLeakage));
                AddFormField(builder, 8, "Coolant Pump", false, true,
                    field => AddDropDown(field, workingStatus, airCompressorChecklist.CoolantPumpCondition, v => airCompressorChecklist.CoolantPumpCondition = v, () => airCompressorChecklist.CoolantPumpCondition));
                AddFormField(builder, 9, "Coolant Leakage", false, true,
                    field => AddDropDown(field, yesNoNA, airCompressorChecklist.CoolantLeakage, v => airCompressorChecklist.CoolantLeakage = v, () => airCompressorChecklist.CoolantLeakage));
                AddFormField(builder, 10, "Running Hours", false, true,
                    field => AddTextBox(field, airCompressorChecklist.RunningHours, v => airCompressorChecklist.RunningHours = v, () => airCompressorChecklist.RunningHours));
                AddFormField(builder, 11, "Drain accumulated water", false, true,
                    field => AddDropDown(field, yesNoNA, airCompressorChecklist.DrainWaterSystem, v => airCompressorChecklist.DrainWaterSystem = v, () => airCompressorChecklist.DrainWaterSystem));
                AddFormField(builder, 12, "Check air dryer ON/OFF condition", false, true,
                    field => AddDropDown(field, onOff, airCompressorChecklist.CondenserFanCondition, v => airCompressorChecklist.CondenserFanCondition = v, () => airCompressorChecklist.CondenserFanCondition));
                AddFormField(builder, 13, "Check air dryer Dew points ( 2 to 10°C)", false, true,
                    field => AddNumeric(field, airCompressorChecklist.AirDryerSetTemp, v => airCompressorChecklist.AirDryerSetTemp = v, () => airCompressorChecklist.AirDryerSetTemp));
                // Unlike the fields above, these two pass visible false, so they are bound but not
                // shown even for a Daily checklist.
                AddFormField(builder, 14, "Motor Condition", false, false,
                    field => AddDropDown(field, workingStatus, airCompressorChecklist.CompressorMotorCondition, v => airCompressorChecklist.CompressorMotorCondition = v, () => airCompressorChecklist.CompressorMotorCondition));
                AddFormField(builder, 15, "Air Dryer Current Temp", false, false,
                    field => AddNumeric(field, airCompressorChecklist.AirDryerCurrentTemp, v => airCompressorChecklist.AirDryerCurrentTemp = v, () => airCompressorChecklist.AirDryerCurrentTemp));
            }

            if (selectedChecklistType == "Critical")
            {
                AddFormField(builder, 16, "Pressure PSI", false, true,
                    field => AddNumeric(field, airCompressorChecklist.PressurePsi, v => airCompressorChecklist.PressurePsi = v, () => airCompressorChecklist.PressurePsi));
            }

            AddFormField(builder, 17, "Remark", true, true,
                field => AddTextBox(field, airCompressorChecklist.Remark, v => airCompressorChecklist.Remark = v, () => airCompressorChecklist.Remark, "Remark"));

            // Read-only, so the status shown and submitted is the "Pending" default unless code
            // changes it.
            AddFormField(builder, 18, "Aproval Status", true, true,
                field => AddTextBox(field, airCompressorChecklist.AprovalStatus, v => airCompressorChecklist.AprovalStatus = v, () => airCompressorChecklist.AprovalStatus, "AprovalStatus", readOnly: true));

            AddFormField(builder, 19, "Done By", true, true,
                field => AddTextBox(field, airCompressorChecklist.DoneBy, v => airCompressorChecklist.DoneBy = v, () => airCompressorChecklist.DoneBy, "DoneBy", 100));

            // Hidden field: the save keeps the time taken in OnInitializedAsync, not the time of
            // submit.
            AddFormField(builder, 20, "Done Datetime", true, false,
                field => AddDatePicker(field, airCompressorChecklist.DoneDatetime, v => airCompressorChecklist.DoneDatetime = v, () => airCompressorChecklist.DoneDatetime, "DoneDatetime"));

            AddFormField(builder, 21, "Reviewed By", true, false,
                field => AddTextBox(field, airCompressorChecklist.ReviewedBy, v => airCompressorChecklist.ReviewedBy = v, () => airCompressorChecklist.ReviewedBy, "ReviewedBy", 100, visible: false));

            AddFormField(builder, 22, "Reviewed Datetime", true, false,
                field => AddDatePicker(field, airCompressorChecklist.ReviewedDatetime, v => airCompressorChecklist.ReviewedDatetime = v, () => airCompressorChecklist.ReviewedDatetime, "ReviewedDatetime", false));
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenButton>(0);
            builder.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Primary);
            builder.AddComponentParameter(2, "ButtonType", ButtonType.Submit);
            // A Submit button type makes a click trigger the enclosing template form's submit,
            // which in turn calls FormSubmit.
            builder.AddComponentParameter(3, "Icon", "save");
            builder.AddComponentParameter(4, "Text", "Save");
            builder.AddComponentParameter(5, "Variant", Variant.Flat);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(6);
            builder.AddComponentParameter(7, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(8, "Text", "Cancel");
            builder.AddComponentParameter(9, "Variant", Variant.Flat);
            // The cancel button is not a submit button, so it closes the dialog without sending
            // anything.
            builder.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<MouseEventArgs, Task>(CancelButtonClick)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps one input in a RadzenFormField. The Variant and Visible parameters are added only
        /// when they differ from the plain case, so a visible, non-outlined field passes just Text
        /// and content. The helper fragment is optional and is used here for validators.
        /// </summary>
        private static void AddFormField(RenderTreeBuilder builder, int sequence, string text, bool outlined, bool visible, RenderFragment content, RenderFragment helper = null)
        {
            // Opening a region gives the fixed inner numbers 0 to 5 their own scope, so every
            // field can reuse them without colliding with its neighbours.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            if (outlined)
            {
                builder.AddComponentParameter(2, "Variant", Variant.Outlined);
            }
            if (!visible)
            {
                builder.AddComponentParameter(3, "Visible", false);
            }
            builder.AddAttribute(4, "ChildContent", content);
            if (helper != null)
            {
                builder.AddAttribute(5, "Helper", helper);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds the Value, ValueChanged and ValueExpression trio that Blazor input components use
        /// for two-way binding. It takes three consecutive sequence numbers starting at sequence.
        /// For example, AddTextBox passes 6, giving 6, 7 and 8, and AddNumeric passes 1, giving 1,
        /// 2 and 3.
        /// </summary>
        private void AddBinding<TValue>(RenderTreeBuilder builder, int sequence, TValue value, Action<TValue> setter, Expression<Func<TValue>> expression)
        {
            builder.AddComponentParameter(sequence, "Value", value);
            // The setter writes straight into the model property. Creating the callback with this
            // as receiver re-renders this component after each change.
            builder.AddComponentParameter(sequence + 1, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
            // The expression tells the form and its validators which model property the input
            // stands for.
            builder.AddComponentParameter(sequence + 2, "ValueExpression", expression);
        }

        /// <summary>
        /// Each optional parameter is added only when set, under a sequence number of its own, so
        /// the binding numbers 6 to 8 stay fixed. Passing a name also switches on the full-width
        /// style, so an unnamed text box keeps its default width.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, string value, Action<string> setter, Expression<Func<string>> expression, string name = null, long? maxLength = null, bool visible = true, bool readOnly = false)
        {
            builder.OpenComponent<RadzenTextBox>(0);
            if (name != null)
            {
                builder.AddComponentParameter(1, "Style", "display: block; width: 100%");
                builder.AddComponentParameter(2, "Name", name);
            }
            if (maxLength != null)
            {
                builder.AddComponentParameter(3, "MaxLength", maxLength);
            }
            if (!visible)
            {
                builder.AddComponentParameter(4, "Visible", false);
            }
            if (readOnly)
            {
                builder.AddComponentParameter(5, "ReadOnly", true);
            }
            AddBinding(builder, 6, value, setter, expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Unlike AddTextBox, the style here is independent of the name. The max length is passed
        /// as a plain string attribute, not as a typed component parameter.
        /// </summary>
        private void AddDropDown(RenderTreeBuilder builder, List<string> data, string value, Action<string> setter, Expression<Func<string>> expression, string style = null, string name = null, string maxLength = null, Action<object> change = null)
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddComponentParameter(1, "Data", data);
            if (change != null)
            {
                // The handler is wrapped with this as the receiver, so changing the selection
                // re-renders this component and BuildFields runs again with the new
                // selectedChecklistType.
                builder.AddComponentParameter(2, "Change", EventCallback.Factory.Create<object>(this, change));
            }
            if (style != null)
            {
                builder.AddComponentParameter(3, "Style", style);
            }
            if (name != null)
            {
                builder.AddComponentParameter(4, "Name", name);
            }
            if (maxLength != null)
            {
                builder.AddAttribute(5, "MaxLength", maxLength);
            }
            AddBinding(builder, 6, value, setter, expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Always binds a nullable decimal. An empty input therefore leaves the model property null
        /// instead of zero.
        /// </summary>
        private void AddNumeric(RenderTreeBuilder builder, decimal? value, Action<decimal?> setter, Expression<Func<decimal?>> expression)
        {
            builder.OpenComponent<RadzenNumeric<decimal?>>(0);
            AddBinding(builder, 1, value, setter, expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Generic, so the picker's value type follows the bound model property's type. The name is
        /// always set because the required validator in BuildFields finds the picker by it.
        /// </summary>
        private void AddDatePicker<TValue>(RenderTreeBuilder builder, TValue value, Action<TValue> setter, Expression<Func<TValue>> expression, string name, bool visible = true)
        {
            builder.OpenComponent<RadzenDatePicker<TValue>>(0);
            // The display format shows day, month and year only. A DoneDatetime at 14:30 on the
            // 5th of March therefore appears as 05/03/ and the year, with the time hidden but
            // still stored.
            builder.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy ");
            builder.AddComponentParameter(2, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(3, "Name", name);
            if (!visible)
            {
                builder.AddComponentParameter(4, "Visible", false);
            }
            AddBinding(builder, 5, value, setter, expression);
            builder.CloseComponent();
        }
    }
}
