/*
 * Edits one checklist execution detail record inside a Radzen dialog. On initialization it loads
 * the record for DetailId, plus full lists of executions and item masters that feed the two lookup
 * dropdowns. The render tree is built by hand: BuildRenderTree wraps RenderColumn, which places an
 * error alert and a template form, and the form's content comes from RenderForm, RenderFields and
 * RenderButtons. Each field passes through AddFormField and one of three input helpers, all of
 * which read and write properties of the shared checklistExecutionDetail. Saving sends the mutated
 * entity to the service and closes the dialog with it, a failure sets errorVisible instead, and
 * Cancel closes with null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

using BriviTro.Data;
using BriviTro.Models.AOL_MASTER_CHECKLIST;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/edit-checklist-execution-detail")]
    public class EditChecklistExecutionDetail : ComponentBase
    {
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected Radzen.DialogService DialogService { get; set; }

        [Inject]
        protected Radzen.TooltipService TooltipService { get; set; }

        [Inject]
        protected Radzen.ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected Radzen.NotificationService NotificationService { get; set; }

        [Inject]
        public AOL_MASTER_CHECKLISTService LANRAVEX_MASTER_CHECKLISTService { get; set; }

        /// <summary>
        /// The route template has no segment for this value, so it arrives only as a component
        /// parameter; it selects the record to load and is also the key passed to the update call.
        /// </summary>
        [Parameter]
        public int DetailId { get; set; }

        /// <summary>
        /// Starts false and is set true only by a failed save; nothing here resets it, so the alert
        /// stays up after a later successful attempt until the dialog closes.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Edited in place: every input's setter writes straight into this instance, and FormSubmit
        /// sends the whole object to the service.
        /// </summary>
        protected BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecutionDetail checklistExecutionDetail;

        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistExecution> checklistExecutionsForExecutionId;

        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistItemMaster> checklistItemMastersForItemId;

        protected override async Task OnInitializedAsync()
        {
            // The record is loaded first; if the service returns null the form is hidden rather
            // than rendered empty.
            checklistExecutionDetail = await LANRAVEX_MASTER_CHECKLISTService.GetChecklistExecutionDetailByDetailId(DetailId);

            // Both lookup lists are fetched with a null argument and held for the page's lifetime,
            // so the dropdowns offer whatever these calls return.
            checklistExecutionsForExecutionId = await LANRAVEX_MASTER_CHECKLISTService.GetChecklistExecutions(null);
            checklistItemMastersForItemId = await LANRAVEX_MASTER_CHECKLISTService.GetChecklistItemMasters(null);
        }
        [Inject]
        protected SecurityService Security { get; set; }

        protected async Task FormSubmit()
        {
            try
            {
                // The update is keyed by the DetailId parameter, not by a key read from the edited
                // entity.
                await LANRAVEX_MASTER_CHECKLISTService.UpdateChecklistExecutionDetail(DetailId, checklistExecutionDetail);
                // Closing with the entity hands the edited record back to whoever opened the
                // dialog; this line runs only if the update did not throw.
                DialogService.Close(checklistExecutionDetail);
            }
            catch (System.Exception)
            {
                // Any exception is swallowed here; because the submit callback is created with
                // this component as receiver, the component re-renders afterward and the alert
                // becomes visible.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the dialog opener tell a cancel apart from a save, which closes
            // with the entity.
            DialogService.Close(null);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals per call site so the renderer can diff
            // successive renders; they must not be computed or reordered.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit ChecklistExecutionDetail")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddComponentParameter(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderColumn);
            builder.CloseComponent();
        }

        private void RenderColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            // Bound to errorVisible, so the alert appears on the render after a failed save.
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(7, "Cannot save ChecklistExecutionDetail")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<ChecklistExecutionDetail>>(8);
            builder.AddComponentParameter(9, "Data", checklistExecutionDetail);
            // Hides the whole form while the record is null, which keeps RenderFields from
            // dereferencing a missing entity when no record was found.
            builder.AddComponentParameter(10, "Visible", checklistExecutionDetail != null);
            // Submit fires only after form validation passes; the validated model argument is
            // ignored because FormSubmit works on the field directly.
            builder.AddComponentParameter(11, "Submit", EventCallback.Factory.Create<ChecklistExecutionDetail>(this, FormSubmit));
            // The EditContext the form supplies is not used; the fragment just returns RenderForm,
            // whose inputs bind through their value expressions.
            builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
            builder.CloseComponent();
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderFields);
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(2);
            builder.AddComponentParameter(3, "Style", "margin-top:1rem;");
            builder.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(5, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(6, "JustifyContent", JustifyContent.End);
            builder.AddComponentParameter(7, "Gap", "0.5rem");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderButtons);
            builder.CloseComponent();
        }

        private void RenderFields(RenderTreeBuilder builder)
        {
            // Shows ExecutionNumber but stores ExecutionId; picking a row whose ExecutionId is 7
            // makes the setter write 7 into checklistExecutionDetail.ExecutionId.
            AddFormField(builder, 0, "Checklist Execution", field => AddDropDown(field, checklistExecutionsForExecutionId, "ExecutionNumber", "ExecutionId", "ExecutionId",
                checklistExecutionDetail.ExecutionId, value => checklistExecutionDetail.ExecutionId = value, () => checklistExecutionDetail.ExecutionId));
            // Same pattern as above: CheckPoints is the displayed text, and ItemId is the value
            // written back.
            AddFormField(builder, 1, "Checklist Item Master", field => AddDropDown(field, checklistItemMastersForItemId, "CheckPoints", "ItemId", "ItemId",
                checklistExecutionDetail.ItemId, value => checklistExecutionDetail.ItemId = value, () => checklistExecutionDetail.ItemId));
            AddFormField(builder, 2, "Observation", field => AddTextBox(field, "Observation", null,
                checklistExecutionDetail.Observation, value => checklistExecutionDetail.Observation = value, () => checklistExecutionDetail.Observation));
            AddFormField(builder, 3, "Remarks", field => AddTextBox(field, "Remarks", null,
                checklistExecutionDetail.Remarks, value => checklistExecutionDetail.Remarks = value, () => checklistExecutionDetail.Remarks));
            // Completed is edited as free text capped at 100 characters, not as a checkbox.
            AddFormField(builder, 4, "Completed", field => AddTextBox(field, "Completed", 100L,
                checklistExecutionDetail.Completed, value => checklistExecutionDetail.Completed = value, () => checklistExecutionDetail.Completed));
            AddFormField(builder, 5, "Created Date", field => AddDatePicker(field, "CreatedDate",
                checklistExecutionDetail.CreatedDate, value => checklistExecutionDetail.CreatedDate = value, () => checklistExecutionDetail.CreatedDate));
            // The four extra text fields share a 500-character cap, while Observation and Remarks
            // pass null and so get no MaxLength at all.
            AddFormField(builder, 6, "Extra Text1", field => AddTextBox(field, "ExtraText1", 500L,
                checklistExecutionDetail.ExtraText1, value => checklistExecutionDetail.ExtraText1 = value, () => checklistExecutionDetail.ExtraText1));
            AddFormField(builder, 7, "Extra Text2", field => AddTextBox(field, "ExtraText2", 500L,
                checklistExecutionDetail.ExtraText2, value => checklistExecutionDetail.ExtraText2 = value, () => checklistExecutionDetail.ExtraText2));
            AddFormField(builder, 8, "Extra Text3", field => AddTextBox(field, "ExtraText3", 500L,
                checklistExecutionDetail.ExtraText3, value => checklistExecutionDetail.ExtraText3 = value, () => checklistExecutionDetail.ExtraText3));
            AddFormField(builder, 9, "Extra Text4", field => AddTextBox(field, "ExtraText4", 500L,
                checklistExecutionDetail.ExtraText4, value => checklistExecutionDetail.ExtraText4 = value, () => checklistExecutionDetail.ExtraText4));
            AddFormField(builder, 10, "Extra Date1", field => AddDatePicker(field, "ExtraDate1",
                checklistExecutionDetail.ExtraDate1, value => checklistExecutionDetail.ExtraDate1 = value, () => checklistExecutionDetail.ExtraDate1));
            AddFormField(builder, 11, "Extra Date2", field => AddDatePicker(field, "ExtraDate2",
                checklistExecutionDetail.ExtraDate2, value => checklistExecutionDetail.ExtraDate2 = value, () => checklistExecutionDetail.ExtraDate2));
            AddFormField(builder, 12, "Extra Date3", field => AddDatePicker(field, "ExtraDate3",
                checklistExecutionDetail.ExtraDate3, value => checklistExecutionDetail.ExtraDate3 = value, () => checklistExecutionDetail.ExtraDate3));
            AddFormField(builder, 13, "Extra Date4", field => AddDatePicker(field, "ExtraDate4",
                checklistExecutionDetail.ExtraDate4, value => checklistExecutionDetail.ExtraDate4 = value, () => checklistExecutionDetail.ExtraDate4));
        }

        private void RenderButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenButton>(0);
            builder.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Primary);
            // As a submit button it triggers the form's validation and Submit callback rather than
            // having a Click handler of its own.
            builder.AddComponentParameter(2, "ButtonType", ButtonType.Submit);
            builder.AddComponentParameter(3, "Icon", "save");
            builder.AddComponentParameter(4, "Text", "Save");
            builder.AddComponentParameter(5, "Variant", Variant.Flat);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(6);
            builder.AddComponentParameter(7, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(8, "Text", "Cancel");
            builder.AddComponentParameter(9, "Variant", Variant.Flat);
            builder.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
            builder.CloseComponent();
        }

        private void AddFormField(RenderTreeBuilder builder, int sequence, string text, RenderFragment content)
        {
            // Each field gets its own region, so the helper's inner sequence numbers can restart
            // at 0 for every field without colliding in the diff.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void AddDropDown(RenderTreeBuilder builder, object data, string textProperty, string valueProperty, string name,
            int value, Action<int> valueChanged, Expression<Func<int>> valueExpression)
        {
            builder.OpenComponent<RadzenDropDownDataGrid<int>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "TextProperty", textProperty);
            builder.AddComponentParameter(3, "ValueProperty", valueProperty);
            builder.AddComponentParameter(4, "AllowClear", true);
            builder.AddComponentParameter(5, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(6, "Name", name);
            builder.AddComponentParameter(7, "Value", value);
            // Using this component as receiver means it re-renders after each change, so the
            // dropdown reflects the new value.
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<int>(this, valueChanged));
            builder.AddComponentParameter(9, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        private void AddTextBox(RenderTreeBuilder builder, string name, long? maxLength,
            string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(2, "Name", name);
            // MaxLength is set only when a limit is supplied; skipping sequence 3 is allowed
            // because each remaining sequence number still belongs to a single fixed code
            // location.
            if (maxLength.HasValue)
            {
                builder.AddComponentParameter(3, "MaxLength", maxLength);
            }
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Dates bind as nullable, so a record without a date shows an empty picker, and clearing
        /// the picker stores null.
        /// </summary>
        private void AddDatePicker(RenderTreeBuilder builder, string name,
            DateTime? value, Action<DateTime?> valueChanged, Expression<Func<DateTime?>> valueExpression)
        {
            builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            // The format string governs display and typed input only; the bound value stays a
            // DateTime.
            builder.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy");
            builder.AddComponentParameter(2, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(3, "Name", name);
            // The cast routes the value through the object overload; a null DateTime? boxes to
            // null, so the picker receives no date.
            builder.AddComponentParameter(4, "Value", (object)value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, valueChanged));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }
    }
}
