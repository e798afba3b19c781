/*
 * An edit form, closed through the Radzen DialogService, for one daily refrigerator, freezer or
 * incubator checklist record loaded by Id from LANRAVEX_ChecklistService. OnInitializedAsync loads
 * the record and stamps ReviewedByTimestamp with the current local time before the form is shown.
 * BuildRenderTree draws an error alert and a template form whose fields come from BuildFields.
 * BuildFields routes each property through AddField and the AddTextBox, AddNumeric or
 * AddDatePicker helpers. Submitting saves through the service and closes the dialog with the
 * record; a failure shows the alert instead, and Cancel closes with null.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.LANRAVEX_Checklist;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/edit-daily-checklist-refrigerator-freezer-incubator")]
    public class EditDailyChecklistRefrigeratorFreezerIncubator : ComponentBase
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
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Key of the record to edit. It must be set before OnInitializedAsync runs, since that is
        /// the only place the record is loaded.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        /// <summary>
        /// Set when the update throws. It feeds the alert's Visible parameter, so the failure
        /// message appears on the next render.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The record bound to the form; the form is hidden while this is null.
        /// </summary>
        protected DailyChecklistRefrigeratorFreezerIncubator dailyChecklistRefrigeratorFreezerIncubator;

        /// <summary>
        /// Options for the Status dropdown, which writes the chosen value into Remark.
        /// </summary>
        private List<string> status = new List<string> { "Approved", "Rejected" };

        protected override async Task OnInitializedAsync()
        {
            dailyChecklistRefrigeratorFreezerIncubator = await AOL_ChecklistService.GetDailyChecklistRefrigeratorFreezerIncubatorById(Id);
            // Replaces any stored review time with the current time each time the form opens, so
            // saving records when the form was opened.
            dailyChecklistRefrigeratorFreezerIncubator.ReviewedByTimestamp = DateTime.Now;
        }

        /// <summary>
        /// The template form calls this on submit. Id is passed to the update separately from the
        /// record.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_ChecklistService.UpdateDailyChecklistRefrigeratorFreezerIncubator(Id, dailyChecklistRefrigeratorFreezerIncubator);
                // Returns the saved record to whoever opened the dialog. This line is skipped if
                // the update throws.
                DialogService.Close(dailyChecklistRefrigeratorFreezerIncubator);
            }
            catch (Exception)
            {
                // The exception is swallowed and reported through the alert. The dialog stays open
                // so the user can try again.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null tells the opener that nothing was saved.
            DialogService.Close(null);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit DailyChecklistRefrigeratorFreezerIncubator")));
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
                // Bound to errorVisible, so the alert appears after a failed save.
                column.AddComponentParameter(11, "Visible", errorVisible);
                column.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(13, "Cannot save DailyChecklistRefrigeratorFreezerIncubator")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<DailyChecklistRefrigeratorFreezerIncubator>>(14);
                column.AddComponentParameter(15, "Data", dailyChecklistRefrigeratorFreezerIncubator);
                // The form is shown only once the record exists, because the field bindings in
                // BuildFields read its properties.
                column.AddComponentParameter(16, "Visible", dailyChecklistRefrigeratorFreezerIncubator != null);
                // The factory accepts the parameterless FormSubmit. The submitted record argument
                // is not used, because the field already holds it.
                column.AddComponentParameter(17, "Submit", EventCallback.Factory.Create<DailyChecklistRefrigeratorFreezerIncubator>(this, FormSubmit));
                column.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(19);
                    // Field rows come from BuildFields; this lambda does not use the EditContext
                    // it receives.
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
                        // Submit type makes this button trigger the form's Submit callback.
                        buttons.AddComponentParameter(30, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(31, "Icon", "save");
                        buttons.AddComponentParameter(32, "Text", "Save");
                        buttons.AddComponentParameter(33, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(34);
                        buttons.AddComponentParameter(35, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(36, "Text", "Cancel");
                        buttons.AddComponentParameter(37, "Variant", Variant.Flat);
                        buttons.AddComponentParameter(38, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds eleven fields in a fixed order, each in its own region numbered 0 to 10. Only the
        /// Status dropdown, Reviewed By Name and Reviewed By Timestamp are editable. The other text
        /// boxes and the Done By date picker get readOnly true, and AddNumeric always renders
        /// read-only.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            AddField(builder, 0, "Equipment Name",
                field => AddTextBox(field, "EquipmentName", true, dailyChecklistRefrigeratorFreezerIncubator.EquipmentName, value => dailyChecklistRefrigeratorFreezerIncubator.EquipmentName = value, () => dailyChecklistRefrigeratorFreezerIncubator.EquipmentName));

            AddField(builder, 1, "Equipment Id",
                field => AddTextBox(field, "EquipmentId", true, dailyChecklistRefrigeratorFreezerIncubator.EquipmentId, value => dailyChecklistRefrigeratorFreezerIncubator.EquipmentId = value, () => dailyChecklistRefrigeratorFreezerIncubator.EquipmentId));

            AddField(builder, 2, "Equipment Condition",
                field => AddTextBox(field, "EquipmentCondition", true, dailyChecklistRefrigeratorFreezerIncubator.EquipmentCondition, value => dailyChecklistRefrigeratorFreezerIncubator.EquipmentCondition = value, () => dailyChecklistRefrigeratorFreezerIncubator.EquipmentCondition));

            AddField(builder, 3, "Room Temperature",
                field => AddNumeric<decimal?>(field, "RoomTemperature", dailyChecklistRefrigeratorFreezerIncubator.RoomTemperature, value => dailyChecklistRefrigeratorFreezerIncubator.RoomTemperature = value, () => dailyChecklistRefrigeratorFreezerIncubator.RoomTemperature));

            AddField(builder, 4, "Temp Reading",
                field => AddNumeric<decimal?>(field, "TempReading", dailyChecklistRefrigeratorFreezerIncubator.TempReading, value => dailyChecklistRefrigeratorFreezerIncubator.TempReading = value, () => dailyChecklistRefrigeratorFreezerIncubator.TempReading));

            AddField(builder, 5, "Co2 Reading",
                field => AddNumeric<decimal?>(field, "Co2Reading", dailyChecklistRefrigeratorFreezerIncubator.Co2Reading, value => dailyChecklistRefrigeratorFreezerIncubator.Co2Reading = value, () => dailyChecklistRefrigeratorFreezerIncubator.Co2Reading));

            // Labelled Status, but it reads and writes the Remark property, and only "Approved" or
            // "Rejected" can be picked.
            AddField(builder, 6, "Status", field =>
            {
                field.OpenComponent<RadzenDropDown<string>>(0);
                field.AddComponentParameter(1, "Data", status);
                field.AddComponentParameter(2, "Style", "display: block; width: 100%");
                field.AddComponentParameter(3, "Name", "Status");
                field.AddComponentParameter(4, "Value", dailyChecklistRefrigeratorFreezerIncubator.Remark);
                field.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dailyChecklistRefrigeratorFreezerIncubator.Remark = value));
                field.AddComponentParameter(6, "ValueExpression", (Expression<Func<string>>)(() => dailyChecklistRefrigeratorFreezerIncubator.Remark));
                field.CloseComponent();
            });

            AddField(builder, 7, "Done By Name",
                field => AddTextBox(field, "DoneByName", true, dailyChecklistRefrigeratorFreezerIncubator.DoneByName, value => dailyChecklistRefrigeratorFreezerIncubator.DoneByName = value, () => dailyChecklistRefrigeratorFreezerIncubator.DoneByName));

            AddField(builder, 8, "Done By Timestamp",
                field => AddDatePicker<DateTime?>(field, "DoneByTimestamp", true, dailyChecklistRefrigeratorFreezerIncubator.DoneByTimestamp, value => dailyChecklistRefrigeratorFreezerIncubator.DoneByTimestamp = value, () => dailyChecklistRefrigeratorFreezerIncubator.DoneByTimestamp));

            AddField(builder, 9, "Reviewed By Name",
                field => AddTextBox(field, "ReviewedByName", false, dailyChecklistRefrigeratorFreezerIncubator.ReviewedByName, value => dailyChecklistRefrigeratorFreezerIncubator.ReviewedByName = value, () => dailyChecklistRefrigeratorFreezerIncubator.ReviewedByName));

            AddField(builder, 10, "Reviewed By Timestamp",
                field => AddDatePicker<DateTime?>(field, "ReviewedByTimestamp", false, dailyChecklistRefrigeratorFreezerIncubator.ReviewedByTimestamp, value => dailyChecklistRefrigeratorFreezerIncubator.ReviewedByTimestamp = value, () => dailyChecklistRefrigeratorFreezerIncubator.ReviewedByTimestamp));
        }

        /// <summary>
        /// OpenRegion gives each field its own sequence-number space, so every input helper can
        /// start at 0 without clashing with other fields. The outer number only orders the regions.
        /// </summary>
        private static void AddField(RenderTreeBuilder builder, int sequence, string text, RenderFragment input)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "ChildContent", input);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a bound text box. value supplies the current text, setter writes edits back, and
        /// expression identifies the property to the form's EditContext for validation.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, string name, bool readOnly, string value, Action<string> setter, Expression<Func<string>> expression)
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(2, "Name", name);
            builder.AddComponentParameter(3, "ReadOnly", readOnly);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddComponentParameter(6, "ValueExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Unlike the other helpers, this one takes no readOnly flag and always renders a read-only
        /// numeric input, so the readings cannot be changed here.
        /// </summary>
        private void AddNumeric<TValue>(RenderTreeBuilder builder, string name, TValue value, Action<TValue> setter, Expression<Func<TValue>> expression)
        {
            builder.OpenComponent<RadzenNumeric<TValue>>(0);
            builder.AddComponentParameter(1, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(2, "Name", name);
            builder.AddComponentParameter(3, "ReadOnly", true);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
            builder.AddComponentParameter(6, "ValueExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// DateFormat shows day/month/year with 24-hour hours and minutes. TValue is DateTime? at
        /// both call sites, so the picker can hold an empty value.
        /// </summary>
        private void AddDatePicker<TValue>(RenderTreeBuilder builder, string name, bool readOnly, TValue value, Action<TValue> setter, Expression<Func<TValue>> expression)
        {
            builder.OpenComponent<RadzenDatePicker<TValue>>(0);
            builder.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy HH:mm");
            builder.AddComponentParameter(2, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(3, "Name", name);
            builder.AddComponentParameter(4, "ReadOnly", readOnly);
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
            builder.AddComponentParameter(7, "ValueExpression", expression);
            builder.CloseComponent();
        }
    }
}
