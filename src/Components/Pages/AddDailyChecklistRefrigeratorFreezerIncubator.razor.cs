/*
 * Renders a Radzen form that creates one refrigerator, freezer or incubator checklist record,
 * building its UI in code in BuildRenderTree. OnInitializedAsync creates a fresh model and
 * prefills its dates, time slot, remark, id and interval. Every field then reads from and writes
 * back to that single model instance through Value, ValueChanged and ValueExpression triples.
 * Picking an equipment name clears the equipment id and reloads the id dropdown from the equipment
 * master service, and the chosen name and condition decide whether the temperature and CO2 inputs
 * are rendered. Submitting passes the model to the checklist service and closes the dialog with
 * it; if the save throws, the error alert is shown instead, and Cancel closes the dialog with
 * null.
 */
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Checklist;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{	
    /// <summary>
    /// Only authenticated users can reach the page. The route lets it open by URL, while the
    /// DialogService.Close calls return a result when it is hosted in a Radzen dialog.
    /// </summary>
    [Authorize]
    [Route("/add-daily-checklist-refrigerator-freezer-incubator")]
    public class AddDailyChecklistRefrigeratorFreezerIncubator : ComponentBase

    {
        /// <summary>
        /// The only assignment is true, in the catch block of FormSubmit. Once a save fails, the
        /// alert stays visible for the life of this component instance, even after a later save
        /// attempt.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// This is the one model object that every binding, every ValueExpression, the create call
        /// and the dialog result share. It is null until OnInitializedAsync runs, which is why the
        /// form's Visible parameter checks it.
        /// </summary>
        protected BriviTro.Models.LANRAVEX_Checklist.DailyChecklistRefrigeratorFreezerIncubator dailyChecklistRefrigeratorFreezerIncubator;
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
        /// This service persists the record in FormSubmit. It is the only injected member declared
        /// public.
        /// </summary>
        [Inject]
        
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }

        /// <summary>
        /// This service is used only in EquipmentNameChanged, to look up the ids that belong to a
        /// chosen equipment name.
        /// </summary>
        [Inject]
        protected LANRAVEX_EQUIPMENT_MASTERService EquipmentMasterService { get; set; }

        /// <summary>
        /// The method contains no await, so it finishes synchronously, and the model exists before
        /// the first BuildRenderTree dereferences its properties.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // A new model object is created each time the component initializes, so reopening the
            // dialog starts from a blank record rather than from a previous entry.
            dailyChecklistRefrigeratorFreezerIncubator = new BriviTro.Models.LANRAVEX_Checklist.DailyChecklistRefrigeratorFreezerIncubator();
           
                // ChecklistDate and DoneByTimestamp both take the local clock of the machine
                // running the component. They are read separately, so they can differ by a few
                // ticks.
                dailyChecklistRefrigeratorFreezerIncubator.ChecklistDate = DateTime.Now;

            dailyChecklistRefrigeratorFreezerIncubator.DoneByTimestamp = DateTime.Now;

                // The slot is the current time formatted as 24-hour hours and minutes. For
                // example, 2:05 PM becomes "14:05".
                dailyChecklistRefrigeratorFreezerIncubator.TimeSlot = DateTime.Now.ToString("HH:mm");

            // Remark is the property bound to the hidden field labelled "Status", so every new
            // record starts as "Pending" unless other code changes it.
            dailyChecklistRefrigeratorFreezerIncubator.Remark = "Pending";

            // ChecklistId gets a fixed value because its field is hidden and carries a required
            // validator. Without a value here, the user could not supply one.
            dailyChecklistRefrigeratorFreezerIncubator.ChecklistId = "00001";

            // FrequencyInterval is also set here because its field is hidden and marked required,
            // so the user cannot choose it.
            dailyChecklistRefrigeratorFreezerIncubator.FrequencyInterval = "1Hr";

            dailyChecklistRefrigeratorFreezerIncubator.TimeSlot ??= "01:00";

        }

        /// <summary>
        /// RadzenTemplateForm raises Submit only after its validators pass, so this runs with a
        /// model that has already been validated.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // The dialog is closed only after the create call completes. A failed save
                // therefore leaves the form open with the user's input intact.
                await AOL_ChecklistService.CreateDailyChecklistRefrigeratorFreezerIncubator(dailyChecklistRefrigeratorFreezerIncubator);
                // The saved model is returned as the dialog result, so the opener can tell a save
                // apart from Cancel, which returns null.
                DialogService.Close(dailyChecklistRefrigeratorFreezerIncubator);
            }
            catch (Exception)
            {
                // Blazor re-renders after an event handler finishes, so setting the flag is enough
                // to show the "Cannot save" alert.
                errorVisible = true;
            }
        }
        /// <summary>
        /// This handler is wired to the name dropdown's Change event and receives the value as
        /// object, so ToString turns it into the name string. It writes EquipmentName as
        /// ValueChanged does, then clears EquipmentId so an id from a different name cannot stay
        /// selected. Finally it rebuilds the options of the id dropdown.
        /// </summary>
        private async Task EquipmentNameChanged(object value)
        {
            // A null value, for example from clearing the selection, becomes a null name instead
            // of throwing.
            var selectedName = value?.ToString();
            dailyChecklistRefrigeratorFreezerIncubator.EquipmentName = selectedName;

            // Clear previously selected EquipmentId if name changed
            dailyChecklistRefrigeratorFreezerIncubator.EquipmentId = null;

            // A blank or whitespace name skips the service query. The id list is emptied so the id
            // dropdown offers nothing.
            if (string.IsNullOrWhiteSpace(selectedName))
            {
                // Clear empties the same list instance the id dropdown already holds as Data. The
                // non-empty branch below replaces the reference instead.
                filteredEquipmentIds.Clear();
                return;
            }

            // Query DB for equipment IDs matching this name
            filteredEquipmentIds = await EquipmentMasterService.GetEquipmentIdsByNameAsync(selectedName);
        }

        /// <summary>
        /// The dialog closes with a null result and no save. Nothing on the model is reset, but the
        /// model is recreated the next time the component initializes.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// The markup is built by hand. The sequence numbers are fixed literals that must stay
        /// unique and stable, because Blazor diffs render frames by them. The blocks under
        /// IsEquipmentOn and IsIncubator keep their own numbers, so toggling them adds or removes
        /// frames without disturbing the others. The whole tree is rebuilt on every render, which
        /// is how changes to the name and condition show or hide the reading inputs.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Add DailyChecklistRefrigeratorFreezerIncubator")));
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
                // The alert follows errorVisible on each render, so it appears after the catch in
                // FormSubmit sets the flag.
                column.AddComponentParameter(11, "Visible", errorVisible);
                column.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(13, "Cannot save DailyChecklistRefrigeratorFreezerIncubator")));
                column.CloseComponent();

                // The template form is typed to the checklist model. Its Data is the same instance
                // the inner fields bind to, so the validators and the submitted object see the
                // same values.
                column.OpenComponent<RadzenTemplateForm<BriviTro.Models.LANRAVEX_Checklist.DailyChecklistRefrigeratorFreezerIncubator>>(14);
                column.AddComponentParameter(15, "Data", dailyChecklistRefrigeratorFreezerIncubator);
                // The form is hidden while the model is null. Setting it does not stop the field
                // lambdas below from being built.
                column.AddComponentParameter(16, "Visible", dailyChecklistRefrigeratorFreezerIncubator != null);
                // The Submit callback ignores the model argument the form passes, because
                // FormSubmit works on the field directly.
                column.AddComponentParameter(17, "Submit", EventCallback.Factory.Create<BriviTro.Models.LANRAVEX_Checklist.DailyChecklistRefrigeratorFreezerIncubator>(this, FormSubmit));
                // The EditContext parameter is not used. Every field binds to the model field
                // itself.
                column.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(19);
                    form.AddAttribute(20, "ChildContent", (RenderFragment)(fields =>
                    {
                        // Checklist Id
                        fields.OpenComponent<RadzenFormField>(21);
                        fields.AddComponentParameter(22, "Text", "Checklist Id");
                        fields.AddComponentParameter(23, "Variant", Variant.Text);
                        // The form field is hidden, and so is the text box inside it. The value
                        // comes only from OnInitializedAsync.
                        fields.AddComponentParameter(24, "Visible", false);
                        fields.AddAttribute(25, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenTextBox>(26);
                            field.AddComponentParameter(27, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(28, "Name", "ChecklistId");
                            field.AddComponentParameter(29, "MaxLength", (long?)50);
                            field.AddComponentParameter(30, "Visible", false);
                            // Value, ValueChanged and ValueExpression together mirror what
                            // @bind-Value would generate. ValueExpression tells validation which
                            // model property the input represents.
                            field.AddComponentParameter(31, "Value", dailyChecklistRefrigeratorFreezerIncubator.ChecklistId);
                            field.AddComponentParameter(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dailyChecklistRefrigeratorFreezerIncubator.ChecklistId = value));
                            field.AddComponentParameter(33, "ValueExpression", (Expression<Func<string>>)(() => dailyChecklistRefrigeratorFreezerIncubator.ChecklistId));
                            field.CloseComponent();
                        }));
                        fields.AddAttribute(34, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(35);
                            // The validator finds its input by the Name string, so "ChecklistId"
                            // must match the text box's Name above.
                            helper.AddComponentParameter(36, "Component", "ChecklistId");
                            helper.AddComponentParameter(37, "Text", "ChecklistId is required");
                            helper.CloseComponent();
                        }));
                        fields.CloseComponent();

                        // Equipment Name
                        fields.OpenComponent<RadzenFormField>(38);
                        fields.AddComponentParameter(39, "Text", "Equipment Name");
                        fields.AddComponentParameter(40, "Variant", Variant.Text);
                        fields.AddAttribute(41, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(42);
                            // Change triggers the id reload and the id reset in
                            // EquipmentNameChanged. ValueChanged below stores the name on its own.
                            field.AddComponentParameter(43, "Change", EventCallback.Factory.Create<object>(this, EquipmentNameChanged));
                            // The name options are the fixed five entries in the type list.
                            // IsIncubator compares EquipmentName against two of those exact
                            // strings, so editing that list affects which inputs appear.
                            field.AddComponentParameter(44, "Data", type);
                            field.AddComponentParameter(45, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(46, "Name", "EquipmentName");
                            field.AddAttribute(47, "MaxLength", "50");
                            field.AddComponentParameter(48, "Value", dailyChecklistRefrigeratorFreezerIncubator.EquipmentName);
                            field.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dailyChecklistRefrigeratorFreezerIncubator.EquipmentName = value));
                            field.AddComponentParameter(50, "ValueExpression", (Expression<Func<string>>)(() => dailyChecklistRefrigeratorFreezerIncubator.EquipmentName));
                            field.CloseComponent();
                        }));
                        fields.AddAttribute(51, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(52);
                            // The validator targets the dropdown by its Name, "EquipmentName", and
                            // blocks submit until a name is chosen.
                            helper.AddComponentParameter(53, "Component", "EquipmentName");
                            helper.AddComponentParameter(54, "Text", "EquipmentName is required");
                            helper.CloseComponent();
                        }));
                        fields.CloseComponent();

                        // Equipment Id
                        fields.OpenComponent<RadzenFormField>(55);
                        fields.AddComponentParameter(56, "Text", "Equipment Id");
                        fields.AddComponentParameter(57, "Variant", Variant.Text);
                        fields.AddAttribute(58, "ChildContent", (RenderFragment)(field =>
                        {
                            // The id options come only from filteredEquipmentIds, so the list is
                            // empty until a name has been picked.
                            field.OpenComponent<RadzenDropDown<string>>(59);
                            field.AddComponentParameter(60, "AllowFiltering", true);
                            // Filtering is a case-insensitive substring match. For example, typing
                            // "ab" keeps an id "XAB1" but drops "XYZ1".
                            field.AddComponentParameter(61, "FilterCaseSensitivity", FilterCaseSensitivity.CaseInsensitive);
                            field.AddComponentParameter(62, "FilterOperator", StringFilterOperator.Contains);
                            // AllowClear lets the user reset EquipmentId to null through
                            // ValueChanged. No required validator is attached to this field.
                            field.AddComponentParameter(63, "AllowClear", true);
                            field.AddComponentParameter(64, "Data", filteredEquipmentIds);
                            field.AddComponentParameter(65, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(66, "Name", "EquipmentId");
                            field.AddAttribute(67, "MaxLength", "50");
                            field.AddComponentParameter(68, "Value", dailyChecklistRefrigeratorFreezerIncubator.EquipmentId);
                            field.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dailyChecklistRefrigeratorFreezerIncubator.EquipmentId = value));
                            field.AddComponentParameter(70, "ValueExpression", (Expression<Func<string>>)(() => dailyChecklistRefrigeratorFreezerIncubator.EquipmentId));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        // Equipment Condition
                        fields.OpenComponent<RadzenFormField>(71);
                        fields.AddComponentParameter(72, "Text", "Equipment Condition");
                        fields.AddComponentParameter(73, "Variant", Variant.Text);
                        fields.AddAttribute(74, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(75);
                            // The condition dropdown offers only "ON" and "OFF". IsEquipmentOn
                            // tests for the exact string "ON", so only that choice reveals the
                            // temperature inputs.
                            field.AddComponentParameter(76, "Data", yesNo);
                            field.AddComponentParameter(77, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(78, "Name", "EquipmentCondition");
                            field.AddAttribute(79, "MaxLength", "50");
                            field.AddComponentParameter(80, "Value", dailyChecklistRefrigeratorFreezerIncubator.EquipmentCondition);
                            field.AddComponentParameter(81, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dailyChecklistRefrigeratorFreezerIncubator.EquipmentCondition = value));
                            field.AddComponentParameter(82, "ValueExpression", (Expression<Func<string>>)(() => dailyChecklistRefrigeratorFreezerIncubator.EquipmentCondition));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        // Checklist Date
                        fields.OpenComponent<RadzenFormField>(83);
                        fields.AddComponentParameter(84, "Text", "Checklist Date");
                        fields.AddComponentParameter(85, "Variant", Variant.Text);
                        // The date field is hidden, so ChecklistDate keeps the value set in
                        // OnInitializedAsync. Its required validator has that value to check.
                        fields.AddComponentParameter(86, "Visible", false);
                        fields.AddAttribute(87, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDatePicker<DateTime>>(88);
                            // The format includes hours and minutes, but ShowTime is false, so the
                            // picker offers no time selection.
                            field.AddComponentParameter(89, "DateFormat", "dd/MM/yyyy HH:mm");
                            field.AddComponentParameter(90, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(91, "Name", "ChecklistDate");
                            field.AddComponentParameter(92, "ShowTime", false);
                            field.AddComponentParameter(93, "Value", (object)dailyChecklistRefrigeratorFreezerIncubator.ChecklistDate);
                            // The binding is non-nullable DateTime, unlike the nullable pickers
                            // for the Done By and Reviewed By timestamps further down.
                            field.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, (DateTime value) => dailyChecklistRefrigeratorFreezerIncubator.ChecklistDate = value));
                            field.AddComponentParameter(95, "ValueExpression", (Expression<Func<DateTime>>)(() => dailyChecklistRefrigeratorFreezerIncubator.ChecklistDate));
                            field.CloseComponent();
                        }));
                        fields.AddAttribute(96, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(97);
                            helper.AddComponentParameter(98, "Component", "ChecklistDate");
                            helper.AddComponentParameter(99, "Text", "ChecklistDate is required");
                            helper.CloseComponent();
                        }));
                        fields.CloseComponent();

                        // Frequency Interval
                        fields.OpenComponent<RadzenFormField>(100);
                        fields.AddComponentParameter(101, "Text", "Frequency Interval");
                        fields.AddComponentParameter(102, "Variant", Variant.Text);
                        fields.AddComponentParameter(103, "Visible", false);
                        fields.AddAttribute(104, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(105);
                            // The interval options come from the freq list. Since the field is
                            // hidden, only the value set in OnInitializedAsync reaches the save.
                            field.AddComponentParameter(106, "Data", freq);
                            field.AddComponentParameter(107, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(108, "Name", "FrequencyInterval");
                            field.AddAttribute(109, "MaxLength", "50");
                            field.AddComponentParameter(110, "Value", dailyChecklistRefrigeratorFreezerIncubator.FrequencyInterval);
                            field.AddComponentParameter(111, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dailyChecklistRefrigeratorFreezerIncubator.FrequencyInterval = value));
                            field.AddComponentParameter(112, "ValueExpression", (Expression<Func<string>>)(() => dailyChecklistRefrigeratorFreezerIncubator.FrequencyInterval));
                            field.CloseComponent();
                        }));
                        fields.AddAttribute(113, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(114);
                            helper.AddComponentParameter(115, "Component", "FrequencyInterval");
                            helper.AddComponentParameter(116, "Text", "FrequencyInterval is required");
                            helper.CloseComponent();
                        }));
                        fields.CloseComponent();

                        // Time Slot
                        fields.OpenComponent<RadzenFormField>(117);
                        fields.AddComponentParameter(118, "Text", "Time Slot");
                        fields.AddComponentParameter(119, "Variant", Variant.Text);
                        fields.AddComponentParameter(120, "Visible", false);
                        fields.AddAttribute(121, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(122);
                            // The time slot options come from the slot list. The field is hidden,
                            // so the HH:mm string set in OnInitializedAsync is what gets saved.
                            field.AddComponentParameter(123, "Data", slot);
                            field.AddComponentParameter(124, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(125, "Name", "TimeSlot");
                            field.AddAttribute(126, "MaxLength", "50");
                            field.AddComponentParameter(127, "Value", dailyChecklistRefrigeratorFreezerIncubator.TimeSlot);
                            field.AddComponentParameter(128, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dailyChecklistRefrigeratorFreezerIncubator.TimeSlot = value));
                            field.AddComponentParameter(129, "ValueExpression", (Expression<Func<string>>)(() => dailyChecklistRefrigeratorFreezerIncubator.TimeSlot));
                            field.CloseComponent();
                        }));
                        fields.AddAttribute(130, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(131);
                            helper.AddComponentParameter(132, "Component", "TimeSlot");
                            helper.AddComponentParameter(133, "Text", "TimeSlot is required");
                            helper.CloseComponent();
                        }));
                        fields.CloseComponent();

                        // The room and temperature inputs render only while the condition is "ON".
                        // Switching back to "OFF" hides them but does not clear values already
                        // typed, so those values are still sent on save.
                        if (IsEquipmentOn)
                        {
                            // Room Temperature
                            fields.OpenComponent<RadzenFormField>(134);
                            fields.AddComponentParameter(135, "Text", "Room Temperature");
                            fields.AddComponentParameter(136, "Variant", Variant.Text);
                            fields.AddAttribute(137, "ChildContent", (RenderFragment)(field =>
                            {
                                // A nullable decimal is used, so an empty numeric box leaves
                                // RoomTemperature null. No validator is attached.
                                field.OpenComponent<RadzenNumeric<decimal?>>(138);
                                field.AddComponentParameter(139, "Style", "display:block;width:100%");
                                field.AddComponentParameter(140, "Name", "RoomTemperature");
                                field.AddComponentParameter(141, "Value", dailyChecklistRefrigeratorFreezerIncubator.RoomTemperature);
                                field.AddComponentParameter(142, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => dailyChecklistRefrigeratorFreezerIncubator.RoomTemperature = value));
                                field.AddComponentParameter(143, "ValueExpression", (Expression<Func<decimal?>>)(() => dailyChecklistRefrigeratorFreezerIncubator.RoomTemperature));
                                field.CloseComponent();
                            }));
                            fields.CloseComponent();

                            // Temp Reading
                            fields.OpenComponent<RadzenFormField>(144);
                            fields.AddComponentParameter(145, "Text", "Temp Reading");
                            fields.AddComponentParameter(146, "Variant", Variant.Text);
                            fields.AddAttribute(147, "ChildContent", (RenderFragment)(field =>
                            {
                                // TempReading follows the same nullable pattern, so an unfilled
                                // reading is saved as null.
                                field.OpenComponent<RadzenNumeric<decimal?>>(148);
                                field.AddComponentParameter(149, "Style", "display:block;width:100%");
                                field.AddComponentParameter(150, "Name", "TempReading");
                                field.AddComponentParameter(151, "Value", dailyChecklistRefrigeratorFreezerIncubator.TempReading);
                                field.AddComponentParameter(152, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => dailyChecklistRefrigeratorFreezerIncubator.TempReading = value));
                                field.AddComponentParameter(153, "ValueExpression", (Expression<Func<decimal?>>)(() => dailyChecklistRefrigeratorFreezerIncubator.TempReading));
                                field.CloseComponent();
                            }));
                            fields.CloseComponent();
                        }

                        // The CO2 input depends only on the equipment name, not on the condition.
                        // For example, "CO2 Incubator" with "OFF" shows the CO2 box but neither
                        // temperature box.
                        if (IsIncubator)
                        {
                            // Co2 Reading
                            fields.OpenComponent<RadzenFormField>(154);
                            fields.AddComponentParameter(155, "Text", "Co2 Reading");
                            fields.AddComponentParameter(156, "Variant", Variant.Text);
                            fields.AddAttribute(157, "ChildContent", (RenderFragment)(field =>
                            {
                                // Co2Reading stays null unless the user enters a number, and the
                                // input is not rendered for non-incubator names.
                                field.OpenComponent<RadzenNumeric<decimal?>>(158);
                                field.AddComponentParameter(159, "Style", "display:block;width:100%");
                                field.AddComponentParameter(160, "Name", "Co2Reading");
                                field.AddComponentParameter(161, "Value", dailyChecklistRefrigeratorFreezerIncubator.Co2Reading);
                                field.AddComponentParameter(162, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (decimal? value) => dailyChecklistRefrigeratorFreezerIncubator.Co2Reading = value));
                                field.AddComponentParameter(163, "ValueExpression", (Expression<Func<decimal?>>)(() => dailyChecklistRefrigeratorFreezerIncubator.Co2Reading));
                                field.CloseComponent();
                            }));
                            fields.CloseComponent();
                        }

                        // Status
                        fields.OpenComponent<RadzenFormField>(164);
                        fields.AddComponentParameter(165, "Text", "Status");
                        fields.AddComponentParameter(166, "Variant", Variant.Text);
                        fields.AddComponentParameter(167, "Visible", false);
                        fields.AddAttribute(168, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenTextBox>(169);
                            field.AddComponentParameter(170, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(171, "Name", "Status");
                            field.AddComponentParameter(172, "Value", dailyChecklistRefrigeratorFreezerIncubator.Remark);
                            field.AddComponentParameter(173, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dailyChecklistRefrigeratorFreezerIncubator.Remark = value));
                            field.AddComponentParameter(174, "ValueExpression", (Expression<Func<string>>)(() => dailyChecklistRefrigeratorFreezerIncubator.Remark));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        // Done By Name
                        fields.OpenComponent<RadzenFormField>(175);
                        fields.AddComponentParameter(176, "Text", "Done By Name");
                        fields.AddComponentParameter(177, "Variant", Variant.Text);
                        fields.AddAttribute(178, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenTextBox>(179);
                            field.AddComponentParameter(180, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(181, "Name", "DoneByName");
                            field.AddComponentParameter(182, "MaxLength", (long?)100);
                            field.AddComponentParameter(183, "Value", dailyChecklistRefrigeratorFreezerIncubator.DoneByName);
                            field.AddComponentParameter(184, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dailyChecklistRefrigeratorFreezerIncubator.DoneByName = value));
                            field.AddComponentParameter(185, "ValueExpression", (Expression<Func<string>>)(() => dailyChecklistRefrigeratorFreezerIncubator.DoneByName));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        // Done By Timestamp
                        fields.OpenComponent<RadzenFormField>(186);
                        fields.AddComponentParameter(187, "Text", "Done By Timestamp");
                        fields.AddComponentParameter(188, "Variant", Variant.Text);
                        fields.AddComponentParameter(189, "Visible", false);
                        fields.AddAttribute(190, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDatePicker<DateTime?>>(191);
                            field.AddComponentParameter(192, "DateFormat", "dd/MM/yyyy");
                            field.AddComponentParameter(193, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(194, "Name", "DoneByTimestamp");
                            field.AddComponentParameter(195, "ShowTime", false);
                            // The value is boxed to object before it is passed as the parameter,
                            // as with the other date pickers in this form.
                            field.AddComponentParameter(196, "Value", (object)dailyChecklistRefrigeratorFreezerIncubator.DoneByTimestamp);
                            field.AddComponentParameter(197, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => dailyChecklistRefrigeratorFreezerIncubator.DoneByTimestamp = value));
                            field.AddComponentParameter(198, "ValueExpression", (Expression<Func<DateTime?>>)(() => dailyChecklistRefrigeratorFreezerIncubator.DoneByTimestamp));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        // Reviewed By Name
                        fields.OpenComponent<RadzenFormField>(199);
                        fields.AddComponentParameter(200, "Text", "Reviewed By Name");
                        fields.AddComponentParameter(201, "Variant", Variant.Text);
                        fields.AddComponentParameter(202, "Visible", false);
                        fields.AddAttribute(203, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenTextBox>(204);
                            field.AddComponentParameter(205, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(206, "Name", "ReviewedByName");
                            field.AddComponentParameter(207, "MaxLength", (long?)100);
                            field.AddComponentParameter(208, "Visible", false);
                            field.AddComponentParameter(209, "Value", dailyChecklistRefrigeratorFreezerIncubator.ReviewedByName);
                            field.AddComponentParameter(210, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dailyChecklistRefrigeratorFreezerIncubator.ReviewedByName = value));
                            field.AddComponentParameter(211, "ValueExpression", (Expression<Func<string>>)(() => dailyChecklistRefrigeratorFreezerIncubator.ReviewedByName));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();

                        // Reviewed By Timestamp
                        fields.OpenComponent<RadzenFormField>(212);
                        fields.AddComponentParameter(213, "Text", "Reviewed By Timestamp");
                        fields.AddComponentParameter(214, "Variant", Variant.Text);
                        fields.AddComponentParameter(215, "Visible", false);
                        fields.AddAttribute(216, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDatePicker<DateTime?>>(217);
                            field.AddComponentParameter(218, "DateFormat", "dd/MM/yyyy");
                            field.AddComponentParameter(219, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(220, "Name", "ReviewedByTimestamp");
                            field.AddComponentParameter(221, "ShowTime", false);
                            field.AddComponentParameter(222, "Value", (object)dailyChecklistRefrigeratorFreezerIncubator.ReviewedByTimestamp);
                            field.AddComponentParameter(223, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => dailyChecklistRefrigeratorFreezerIncubator.ReviewedByTimestamp = value));
                            field.AddComponentParameter(224, "ValueExpression", (Expression<Func<DateTime?>>)(() => dailyChecklistRefrigeratorFreezerIncubator.ReviewedByTimestamp));
                            field.CloseComponent();
                        }));
                        fields.CloseComponent();
                    }));
                    form.CloseComponent();

                    // This second stack lays the Save and Cancel buttons out horizontally,
                    // right-aligned, below the fields.
                    form.OpenComponent<RadzenStack>(225);
                    form.AddComponentParameter(226, "Style", "margin-top:1rem;");
                    form.AddComponentParameter(227, "Orientation", Orientation.Horizontal);
                    form.AddComponentParameter(228, "AlignItems", AlignItems.Center);
                    form.AddComponentParameter(229, "JustifyContent", JustifyContent.End);
                    form.AddComponentParameter(230, "Gap", "0.5rem");
                    form.AddAttribute(231, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(232);
                        buttons.AddComponentParameter(233, "ButtonStyle", ButtonStyle.Primary);
                        // Submit type makes this button run the form's validation and then raise
                        // Submit, which calls FormSubmit. It has no Click handler of its own.
                        buttons.AddComponentParameter(234, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(235, "Icon", "save");
                        buttons.AddComponentParameter(236, "Text", "Save");
                        buttons.AddComponentParameter(237, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(238);
                        buttons.AddComponentParameter(239, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(240, "Text", "Cancel");
                        buttons.AddComponentParameter(241, "Variant", Variant.Flat);
                        // Cancel uses a Click handler rather than Submit, so it closes the dialog
                        // without running validation or saving.
                        buttons.AddComponentParameter(242, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The list starts empty rather than null, so the id dropdown has Data on the first render
        /// before any name is chosen.
        /// </summary>
        private List<string> filteredEquipmentIds = new List<string>();

        /// <summary>
        /// These names are the values stored in EquipmentName and compared in IsIncubator. Renaming
        /// "Incubator" or "CO2 Incubator" here would stop the CO2 input from appearing.
        /// </summary>
        private List<string> type = new List<string> { "Refrigerator", "Freezer", "Deep Freezer", "Incubator", "CO2 Incubator" };
        /// <summary>
        /// The interval choices for the hidden FrequencyInterval dropdown.
        /// </summary>
        private List<string> freq = new List<string> { "1 Hr", "2 Hr", "4 Hr", "8 Hr", "12 Hr", "24 Hr" };
        /// <summary>
        /// The choices for the hidden TimeSlot dropdown. They hold the same entries as freq but are
        /// kept as a separate list.
        /// </summary>
        private List<string> slot = new List<string> { "1 Hr", "2 Hr", "4 Hr", "8 Hr", "12 Hr", "24 Hr" };
        /// <summary>
        /// The two condition values. Only "ON" matters to IsEquipmentOn.
        /// </summary>
        private List<string> yesNo = new List<string> { "ON", "OFF" };

        // Property to check if EquipmentName is an incubator type
        private bool IsIncubator => dailyChecklistRefrigeratorFreezerIncubator?.EquipmentName is "Incubator" or "CO2 Incubator";

        // Property to check if EquipmentCondition is "ON"
        private bool IsEquipmentOn => dailyChecklistRefrigeratorFreezerIncubator?.EquipmentCondition == "ON";
    }
}
