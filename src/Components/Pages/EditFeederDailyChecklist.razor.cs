/*
 * An authorized, routable Blazor page edits one feeder daily checklist record inside a Radzen
 * dialog. OnInitializedAsync loads the record by Id and stamps its review time. Rendering is built
 * by hand in a chain: BuildRenderTree, then RenderColumn for the error alert and form, then
 * RenderForm, which calls RenderFields and RenderButtons. AddField and the Add* helpers bind each
 * input to a property of the shared feederDailyChecklist field through ValueChanged callbacks.
 * Save sends that same instance to the service and closes the dialog with it, and Cancel closes it
 * with null.
 */
using BriviTro.Models.LANRAVEX_Checklist;
using BriviTro.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Text.Json;

namespace BriviTro.Components.Pages {
    [Authorize]
    [Route("/edit-feeder-daily-checklist")]
    public class EditFeederDailyChecklist : ComponentBase {

        /// <summary>
        /// Submit handler wired in RenderColumn. It sends the whole in-memory record, not the
        /// form's callback argument, under the Id it was loaded with. The dialog closes only if the
        /// update does not throw. On any exception the dialog stays open, the exception details are
        /// dropped, and errorVisible turns on the alert. The callback is created with this
        /// component as receiver, so the component re-renders after the handler returns and the
        /// alert appears.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit() {
            try {
                await AOL_ChecklistService.UpdateFeederDailyChecklist(Id, feederDailyChecklist);
                DialogService.Close(feederDailyChecklist);
            } catch (System.Exception ex) {
                this.errorVisible = true;
            }
        }

        /// <summary>
        /// Choices for the "Status" dropdown. The choice is written to the Remark property, not to
        /// a property named Status.
        /// </summary>
        private System.Collections.Generic.List<string> status = new System.Collections.Generic.List<string>()
        {
            "Approved",
            "Rejected"
        };
        /// <summary>
        /// Closing with null tells the caller nothing was saved, since FormSubmit closes with the
        /// record instead.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args) {
            DialogService.Close(null);
        }
        [Inject]
        protected Microsoft.JSInterop.IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected Microsoft.AspNetCore.Components.NavigationManager NavigationManager { get; set; }


        [Inject]
        protected DialogService DialogService { get; set; }
        [Inject]
        protected TooltipService TooltipService { get; set; }
        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }
        [Inject]
        protected NotificationService NotificationService { get; set; }

        /// <summary>
        /// The same service both loads the record in OnInitializedAsync and saves it in FormSubmit.
        /// </summary>
        [Inject]
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }
        /// <summary>
        /// Record key, read from the route or from the dialog's parameters. It is used for both the
        /// lookup and the update.
        /// </summary>
        [Parameter]
        public int Id { get; set; }
        /// <summary>
        /// FormSubmit is the only code that assigns this field, and only ever to true, so once
        /// shown the alert stays for the component's lifetime.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Stays null until the lookup in OnInitializedAsync finishes, and it is the single object
        /// every input reads and writes.
        /// </summary>
        protected BriviTro.Models.LANRAVEX_Checklist.FeederDailyChecklist feederDailyChecklist;

        /// <summary>
        /// The first render can happen while the await is pending, so RenderColumn hides the form
        /// while the record is null. The next line dereferences the result, so it relies on the
        /// lookup returning a record. ReviewedDateTime is overwritten with the local time when the
        /// dialog opens, not when it is saved.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnInitializedAsync() {
            feederDailyChecklist = await AOL_ChecklistService.GetFeederDailyChecklistById(Id);
            feederDailyChecklist.ReviewedDateTime = DateTime.Now;

        }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Sequence numbers are fixed per call site so the diff can match frames across renders.
        /// Each child RenderFragment below restarts at 0 in its own builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Edit FeederDailyChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            builder.AddComponentParameter(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderColumn);
            builder.CloseComponent();
        }

        private void RenderColumn(RenderTreeBuilder builder) {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save FeederDailyChecklist")));
            builder.CloseComponent();

            // The form's Data is the same instance the inputs mutate, so validation and submit see
            // the edits.
            builder.OpenComponent<RadzenTemplateForm<BriviTro.Models.LANRAVEX_Checklist.FeederDailyChecklist>>(7);
            builder.AddComponentParameter(8, "Data", feederDailyChecklist);
            builder.AddComponentParameter(9, "Visible", feederDailyChecklist != null);
            builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<BriviTro.Models.LANRAVEX_Checklist.FeederDailyChecklist>(this, FormSubmit));
            // The EditContext argument is ignored, and the RenderForm method group is used as the
            // fragment.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
            builder.CloseComponent();
        }

        private void RenderForm(RenderTreeBuilder builder) {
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

        /// <summary>
        /// Each field passes its own region sequence, from 0 to 11. The first three fields are
        /// passed Visible false. Everything is read-only except the Status dropdown, Reviewed By
        /// and Reviewed Date Time, so those three are what a reviewer can change.
        /// </summary>
        private void RenderFields(RenderTreeBuilder builder) {
            AddField(builder, 0, "Checklist Id", false,
                field => AddTextBox(field, "ChecklistId", 150L, true, feederDailyChecklist.ChecklistId,
                    value => feederDailyChecklist.ChecklistId = value, () => feederDailyChecklist.ChecklistId));

            // ChecklistDate is a non-nullable DateTime, so TValue is DateTime here. The Done and
            // Reviewed pickers use DateTime? instead.
            AddField(builder, 1, "Checklist Date", false,
                field => AddDatePicker<DateTime>(field, "dd/MM/yyyy HH:mm", "ChecklistDate", true, feederDailyChecklist.ChecklistDate,
                    value => feederDailyChecklist.ChecklistDate = value, () => feederDailyChecklist.ChecklistDate),
                helper => AddRequiredValidator(helper, "ChecklistDate", "ChecklistDate is required"));

            AddField(builder, 2, "Time Slot", false,
                field => AddTextBox(field, "TimeSlot", 50L, true, feederDailyChecklist.TimeSlot,
                    value => feederDailyChecklist.TimeSlot = value, () => feederDailyChecklist.TimeSlot),
                helper => AddRequiredValidator(helper, "TimeSlot", "TimeSlot is required"));

            AddField(builder, 3, "Panel Name", true,
                field => AddTextBox(field, "PanelName", 150L, true, feederDailyChecklist.PanelName,
                    value => feederDailyChecklist.PanelName = value, () => feederDailyChecklist.PanelName));

            AddField(builder, 4, "Opening Reading", true,
                field => AddNumeric(field, "OpeningReading", feederDailyChecklist.OpeningReading,
                    value => feederDailyChecklist.OpeningReading = value, () => feederDailyChecklist.OpeningReading));

            AddField(builder, 5, "Closing Reading", true,
                field => AddNumeric(field, "ClosingReading", feederDailyChecklist.ClosingReading,
                    value => feederDailyChecklist.ClosingReading = value, () => feederDailyChecklist.ClosingReading));

            AddField(builder, 6, "Total Units", true,
                field => AddNumeric(field, "TotalUnits", feederDailyChecklist.TotalUnits,
                    value => feederDailyChecklist.TotalUnits = value, () => feederDailyChecklist.TotalUnits));

            // The dropdown is written inline because no helper handles a fixed option list. Like
            // the other inputs, it binds through Value, ValueChanged and ValueExpression.
            AddField(builder, 7, "Status", true, field => {
                field.OpenComponent<RadzenDropDown<string>>(0);
                field.AddComponentParameter(1, "Data", status);
                field.AddComponentParameter(2, "Style", "display: block; width: 100%");
                field.AddComponentParameter(3, "Name", "Status");
                field.AddComponentParameter(4, "Value", feederDailyChecklist.Remark);
                field.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, (Action<string>)(value => feederDailyChecklist.Remark = value)));
                field.AddComponentParameter(6, "ValueExpression", (Expression<Func<string>>)(() => feederDailyChecklist.Remark));
                field.CloseComponent();
            });

            AddField(builder, 8, "Done By", true,
                field => AddTextBox(field, "DoneBy", 100L, true, feederDailyChecklist.DoneBy,
                    value => feederDailyChecklist.DoneBy = value, () => feederDailyChecklist.DoneBy));

            AddField(builder, 9, "Done Date Time", true,
                field => AddDatePicker<DateTime?>(field, "dd/MM/yyyy HH:mm", "DoneDateTime", true, feederDailyChecklist.DoneDateTime,
                    value => feederDailyChecklist.DoneDateTime = value, () => feederDailyChecklist.DoneDateTime));

            AddField(builder, 10, "Reviewed By", true,
                field => AddTextBox(field, "ReviewedBy", 100L, false, feederDailyChecklist.ReviewedBy,
                    value => feederDailyChecklist.ReviewedBy = value, () => feederDailyChecklist.ReviewedBy));

            // This format shows only the date, so the time set in OnInitializedAsync is not
            // visible in the picker.
            AddField(builder, 11, "Reviewed Date Time", true,
                field => AddDatePicker<DateTime?>(field, "dd/MM/yyyy", "ReviewedDateTime", false, feederDailyChecklist.ReviewedDateTime,
                    value => feederDailyChecklist.ReviewedDateTime = value, () => feederDailyChecklist.ReviewedDateTime));
        }

        private void RenderButtons(RenderTreeBuilder builder) {
            builder.OpenComponent<RadzenButton>(0);
            builder.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Primary);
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

        /// <summary>
        /// OpenRegion gives each field its own sequence scope. That lets the fixed numbers 0 to 5
        /// inside repeat across fields, while the sequence argument keeps the regions apart. When
        /// no helper is given, the Helper attribute is left out entirely.
        /// </summary>
        private static void AddField(RenderTreeBuilder builder, int sequence, string text, bool visible, RenderFragment input, RenderFragment helper = null) {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Outlined);
            builder.AddComponentParameter(3, "Visible", visible);
            builder.AddAttribute(4, "ChildContent", input);
            if (helper != null) {
                builder.AddAttribute(5, "Helper", helper);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The cast to long? matches the component's parameter type, because component parameters
        /// are assigned by exact type at runtime. ValueExpression names the bound property for the
        /// EditContext, and Name is the key that RadzenRequiredValidator looks up.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, string name, long maxLength, bool readOnly, string value, Action<string> setter, Expression<Func<string>> expression) {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddComponentParameter(1, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(2, "Name", name);
            builder.AddComponentParameter(3, "MaxLength", (long?)maxLength);
            builder.AddComponentParameter(4, "ReadOnly", readOnly);
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddComponentParameter(7, "ValueExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// ReadOnly is always true for numerics, so the setter is wired but user input never
        /// reaches it.
        /// </summary>
        private void AddNumeric(RenderTreeBuilder builder, string name, decimal? value, Action<decimal?> setter, Expression<Func<decimal?>> expression) {
            builder.OpenComponent<RadzenNumeric<decimal?>>(0);
            builder.AddComponentParameter(1, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(2, "Name", name);
            builder.AddComponentParameter(3, "ReadOnly", true);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, setter));
            builder.AddComponentParameter(6, "ValueExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Value is typed object so one helper serves both DateTime and DateTime? properties. For a
        /// null DateTime? it is passed as null. The setter and expression still carry the exact
        /// TValue.
        /// </summary>
        private void AddDatePicker<TValue>(RenderTreeBuilder builder, string dateFormat, string name, bool readOnly, object value, Action<TValue> setter, Expression<Func<TValue>> expression) {
            builder.OpenComponent<RadzenDatePicker<TValue>>(0);
            builder.AddComponentParameter(1, "DateFormat", dateFormat);
            builder.AddComponentParameter(2, "Style", "display: block; width: 100%");
            builder.AddComponentParameter(3, "Name", name);
            builder.AddComponentParameter(4, "ReadOnly", readOnly);
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
            builder.AddComponentParameter(7, "ValueExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// The component string must equal the Name given to an input. For example, "ChecklistDate"
        /// pairs this validator with the date picker whose Name is "ChecklistDate".
        /// </summary>
        private static void AddRequiredValidator(RenderTreeBuilder builder, string component, string text) {
            builder.OpenComponent<RadzenRequiredValidator>(0);
            builder.AddComponentParameter(1, "Component", component);
            builder.AddComponentParameter(2, "Text", text);
            builder.CloseComponent();
        }
    }
}
