/*
 * Loads one diesel tank monitoring record by the Id parameter into a Radzen dialog form and stamps
 * its reviewed time with the current local time. It then either saves the record and closes the
 * dialog with it, or closes the dialog with null. OnInitializedAsync fills the
 * dieselTankMonitoring field that every render reads. BuildRenderTree lays out an error alert, the
 * form and its Save and Cancel buttons, and hands field layout to BuildFields. BuildFields wraps
 * each input in AddField and builds it with AddTextBox, AddNumeric, AddDatePicker or an inline
 * dropdown, binding each one through a setter and an expression on the shared record.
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
    [Route("/edit-diesel-tank-monitoring")]
    public class EditDieselTankMonitoring : ComponentBase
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
        public LANRAVEX_ChecklistService LANRAVEX_ChecklistService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Used both to load the record and as the key passed to the update in FormSubmit.
        /// OnInitializedAsync runs once, so the record is not reloaded if Id changes later.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        /// <summary>
        /// Feeds the alert's Visible parameter. It is set only when the update throws, and nothing
        /// here clears it, so after one failure the alert stays shown until the dialog closes.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The single record that every input reads and writes. It is null until OnInitializedAsync
        /// finishes loading, which is why the form's Visible parameter checks it.
        /// </summary>
        protected DieselTankMonitoring dieselTankMonitoring;

        /// <summary>
        /// Choices for the Status dropdown. The chosen string is written to the record's Remark
        /// property.
        /// </summary>
        private List<string> status = new List<string> { "Approved", "Rejected" };

        protected override async Task OnInitializedAsync()
        {
            // Blazor may render once while this await is pending, with the record still null.
            dieselTankMonitoring = await LANRAVEX_ChecklistService.GetDieselTankMonitoringById(Id);
            // Replaces any stored reviewed time each time the dialog opens, so a save records the
            // opening time unless the user changes it in the Reviewed Date Time picker.
            dieselTankMonitoring.ReviewedDateTime = DateTime.Now;
        }

        protected async Task FormSubmit()
        {
            try
            {
                // The update runs before the dialog closes, so a failure leaves the dialog open
                // with the user's edits still in the bound record.
                await LANRAVEX_ChecklistService.UpdateDieselTankMonitoring(Id, dieselTankMonitoring);
                // Passing the record as the dialog result lets the caller tell a save (non-null)
                // from a cancel (null).
                DialogService.Close(dieselTankMonitoring);
            }
            catch (Exception)
            {
                // Any exception from the update is swallowed here. Its only visible effect is the
                // danger alert on the next render.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Edits already written into the bound record are not rolled back here; the dialog
            // simply closes with null.
            DialogService.Close(null);
        }

        /// <summary>
        /// Builds by hand the tree that Razor markup would generate. Each sequence number is a
        /// fixed constant that Blazor's diff uses to match frames between renders, so numbers must
        /// not be computed or reordered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit DieselTankMonitoring")));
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
                column.AddComponentParameter(11, "Visible", errorVisible);
                column.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(13, "Cannot save DieselTankMonitoring")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<DieselTankMonitoring>>(14);
                column.AddComponentParameter(15, "Data", dieselTankMonitoring);
                // Hides the form while the record is still null, before OnInitializedAsync
                // completes.
                column.AddComponentParameter(16, "Visible", dieselTankMonitoring != null);
                // FormSubmit takes no argument, so it saves the field itself, which is the same
                // object passed as Data.
                column.AddComponentParameter(17, "Submit", EventCallback.Factory.Create<DieselTankMonitoring>(this, FormSubmit));
                column.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(19);
                    // BuildFields is passed as a method group, so the field list is rebuilt from
                    // the current record on each render.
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
                        // The Submit button type routes the click through the form's Submit
                        // callback; this button has no Click handler of its own.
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
        /// Each field gets its own region sequence from 0 to 10. The inputs are read-only except
        /// the Status dropdown and the Reviewed By and Reviewed Date Time inputs, which are the
        /// only values a reviewer can change.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            AddField(builder, 0, "Tank Id",
                field => AddTextBox(field, "TankId", true, dieselTankMonitoring.TankId, value => dieselTankMonitoring.TankId = value, () => dieselTankMonitoring.TankId));

            AddField(builder, 1, "Tank Capacity",
                field => AddNumeric<decimal>(field, "TankCapacity", dieselTankMonitoring.TankCapacity, value => dieselTankMonitoring.TankCapacity = value, () => dieselTankMonitoring.TankCapacity));

            AddField(builder, 2, "DG Capacity",
                field => AddTextBox(field, "AbnormalityIdentified", true, dieselTankMonitoring.AbnormalityIdentified, value => dieselTankMonitoring.AbnormalityIdentified = value, () => dieselTankMonitoring.AbnormalityIdentified));

            AddField(builder, 3, "Tank Level",
                field => AddNumeric<decimal>(field, "TankLevel", dieselTankMonitoring.TankLevel, value => dieselTankMonitoring.TankLevel = value, () => dieselTankMonitoring.TankLevel));

            AddField(builder, 4, "Tank Level Within Limit",
                field => AddTextBox(field, "TankLevelWithinLimit", true, dieselTankMonitoring.TankLevelWithinLimit, value => dieselTankMonitoring.TankLevelWithinLimit = value, () => dieselTankMonitoring.TankLevelWithinLimit));

            AddField(builder, 5, "Leaks Identified",
                field => AddTextBox(field, "LeaksIdentified", true, dieselTankMonitoring.LeaksIdentified, value => dieselTankMonitoring.LeaksIdentified = value, () => dieselTankMonitoring.LeaksIdentified));

            // The dropdown has no ReadOnly parameter, so it stays editable. Its ValueExpression
            // points at Remark, so the EditContext tracks the choice under that property.
            AddField(builder, 6, "Status", field =>
            {
                field.OpenComponent<RadzenDropDown<string>>(0);
                field.AddComponentParameter(1, "Data", status);
                field.AddComponentParameter(2, "Style", "display: block; width: 100%");
                field.AddComponentParameter(3, "Name", "Status");
                field.AddComponentParameter(4, "Value", dieselTankMonitoring.Remark);
                field.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dieselTankMonitoring.Remark = value));
                field.AddComponentParameter(6, "ValueExpression", (Expression<Func<string>>)(() => dieselTankMonitoring.Remark));
                field.CloseComponent();
            });

            AddField(builder, 7, "Done By",
                field => AddTextBox(field, "DoneBy", true, dieselTankMonitoring.DoneBy, value => dieselTankMonitoring.DoneBy = value, () => dieselTankMonitoring.DoneBy));

            AddField(builder, 8, "Done Date Time",
                field => AddDatePicker<DateTime?>(field, "DoneDateTime", true, dieselTankMonitoring.DoneDateTime, value => dieselTankMonitoring.DoneDateTime = value, () => dieselTankMonitoring.DoneDateTime));

            AddField(builder, 9, "Reviewed By",
                field => AddTextBox(field, "ReviewedBy", false, dieselTankMonitoring.ReviewedBy, value => dieselTankMonitoring.ReviewedBy = value, () => dieselTankMonitoring.ReviewedBy));

            AddField(builder, 10, "Reviewed Date Time",
                field => AddDatePicker<DateTime?>(field, "ReviewedDateTime", false, dieselTankMonitoring.ReviewedDateTime, value => dieselTankMonitoring.ReviewedDateTime = value, () => dieselTankMonitoring.ReviewedDateTime));
        }

        /// <summary>
        /// OpenRegion starts a fresh sequence scope at the caller's index, so every field can
        /// number its inner frames from 0 without clashing with its siblings.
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
        /// Value supplies the current text, ValueChanged writes edits back through setter, and
        /// ValueExpression identifies the property for the form's EditContext. All three must refer
        /// to the same property.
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
        /// Unlike AddTextBox and AddDatePicker, this takes no readOnly argument and always renders
        /// read-only, so Tank Capacity and Tank Level can't be edited on this page.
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
        /// Dates display and parse as day/month/year with 24-hour hours and minutes. Both call
        /// sites use DateTime?, so the bound property can hold null.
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
