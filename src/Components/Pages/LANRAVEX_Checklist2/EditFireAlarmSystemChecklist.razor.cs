/*
 * Blazor page that loads one fire alarm system checklist by LogId, stamps the review time, and
 * edits it in a Radzen template form whose render tree is built by hand. OnInitializedAsync fills
 * the shared fireAlarmSystemChecklist field, which every render step reads and every field's
 * change callback writes straight into. BuildRenderTree nests RenderColumnContent, which holds the
 * error alert and the form, and the form holds RenderFields and RenderButtons. Most rows go
 * through RenderTextField or RenderDateField, each wrapped in its own region. Saving calls the
 * service update and closes the hosting dialog with the edited record; cancelling closes it with
 * null, and a failed save shows the danger alert instead.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;
using BriviTro.Models.LANRAVEX_Checklist2;
using BriviTro.Data;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users reach this component; LogId is a plain component parameter with no
    /// matching route segment, so it is set by the code that renders or opens this component.
    /// </summary>
    [Authorize]
    [Route("/edit-fire-alarm-system-checklist")]
    public class EditFireAlarmSystemChecklist : ComponentBase
    {
        /// <summary>
        /// Feeds the alert's Visible parameter; set only when the update throws.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The record being edited; loaded once on init, mutated in place by each field's
        /// ValueChanged callback, then passed to the update service and to DialogService.Close.
        /// </summary>
        protected BriviTro.Models.LANRAVEX_Checklist2.FireAlarmSystemChecklist fireAlarmSystemChecklist;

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
        /// Used both for the fetch by LogId and for the save.
        /// </summary>
        [Inject]
        public LANRAVEX_Checklist2Service LANRAVEX_Checklist2Service { get; set; }

        [Parameter]
        public int LogId { get; set; }

        protected override async Task OnInitializedAsync()
        {
            fireAlarmSystemChecklist = await LANRAVEX_Checklist2Service.GetFireAlarmSystemChecklistByLogId(LogId);
            // The review time is stamped when the form opens, so the Reviewed Datetime field
            // starts at the current local time and that value is saved unless the reviewer changes
            // it.
            fireAlarmSystemChecklist.ReviewedDatetime = DateTime.Now;
        }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// The only two choices offered by the Approval Status drop-down.
        /// </summary>
        private List<string> status = new List<string> { "Approved", "Rejected" };
        protected async Task FormSubmit()
        {
            try
            {
                // The update is keyed by the same LogId used for the fetch; if it throws, Close is
                // skipped and the dialog stays open with the user's edits.
                await LANRAVEX_Checklist2Service.UpdateFireAlarmSystemChecklist(LogId, fireAlarmSystemChecklist);
                // Returning the record lets the dialog's caller tell a save (non-null result) from
                // a cancel (null).
                DialogService.Close(fireAlarmSystemChecklist);
            }
            catch (Exception)
            {
                // Any exception type lands here; its detail is dropped and only the generic alert
                // text is shown.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Edits typed before cancelling already live in the in-memory record, because fields
            // write into it directly; only the dialog result signals that nothing was saved.
            DialogService.Close(null);
        }

        /// <summary>
        /// Sequence numbers must be constants that stay unique within each builder scope, since the
        /// renderer's diff matches frames by them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit FireAlarmSystemChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddComponentParameter(4, "SizeMD", (int?)12);
            // The method group becomes a RenderFragment, so RenderColumnContent gets its own
            // builder scope and may start numbering at 0 again.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderColumnContent);
            builder.CloseComponent();
        }

        private void RenderColumnContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            // Read on every render, so setting errorVisible in FormSubmit shows the alert when the
            // component re-renders after the awaited callback.
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(7, "Cannot save FireAlarmSystemChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<FireAlarmSystemChecklist>>(8);
            builder.AddComponentParameter(9, "Data", fireAlarmSystemChecklist);
            builder.AddComponentParameter(10, "Visible", fireAlarmSystemChecklist != null);
            // The template form invokes Submit only when validation passes, including the required
            // validators attached by RenderDateField.
            builder.AddComponentParameter(11, "Submit", EventCallback.Factory.Create<FireAlarmSystemChecklist>(this, FormSubmit));
            // The EditContext the form supplies is not read here; the fields join it through their
            // ValueExpression parameters.
            builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<RadzenStack>(0);
                form.AddAttribute(1, "ChildContent", (RenderFragment)RenderFields);
                form.CloseComponent();

                form.OpenComponent<RadzenStack>(2);
                form.AddComponentParameter(3, "Style", "margin-top:1rem;");
                form.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
                form.AddComponentParameter(5, "AlignItems", AlignItems.Center);
                form.AddComponentParameter(6, "JustifyContent", JustifyContent.End);
                form.AddComponentParameter(7, "Gap", "0.5rem");
                form.AddAttribute(8, "ChildContent", (RenderFragment)RenderButtons);
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The sequence arguments 0 to 10 become region numbers and must stay distinct and fixed
        /// per row. Only Remark, Approval Status, Reviewed By and Reviewed Datetime are editable;
        /// the other rows pass readOnly true.
        /// </summary>
        private void RenderFields(RenderTreeBuilder builder)
        {
            RenderTextField(builder, 0, "Location / ID", "Location", 150L, true,
                fireAlarmSystemChecklist.Location, value => fireAlarmSystemChecklist.Location = value,
                () => fireAlarmSystemChecklist.Location);

            // The format shows day before month; required true attaches a validator reading
            // "ChecklistDate is required".
            RenderDateField<DateTime>(builder, 1, "Checklist Date", "ChecklistDate", "dd/MM/yyyy ", null, true,
                fireAlarmSystemChecklist.ChecklistDate, value => fireAlarmSystemChecklist.ChecklistDate = value,
                () => fireAlarmSystemChecklist.ChecklistDate, true);

            // A TimeOnly picker gets no DateFormat and the string "50" as a raw MaxLength
            // attribute.
            RenderDateField<TimeOnly>(builder, 2, "Checklist Time", "ChecklistTime", null, "50", true,
                fireAlarmSystemChecklist.ChecklistTime, value => fireAlarmSystemChecklist.ChecklistTime = value,
                () => fireAlarmSystemChecklist.ChecklistTime, true);

            RenderTextField(builder, 3, "Working Status", "WorkingStatus", 20L, true,
                fireAlarmSystemChecklist.WorkingStatus, value => fireAlarmSystemChecklist.WorkingStatus = value,
                () => fireAlarmSystemChecklist.WorkingStatus);

            RenderTextField(builder, 4, "No of Faults", "DeviceLoopFault", 10L, true,
                fireAlarmSystemChecklist.DeviceLoopFault, value => fireAlarmSystemChecklist.DeviceLoopFault = value,
                () => fireAlarmSystemChecklist.DeviceLoopFault);

            RenderTextField(builder, 5, "Remark", "Remark", null, false,
                fireAlarmSystemChecklist.Remark, value => fireAlarmSystemChecklist.Remark = value,
                () => fireAlarmSystemChecklist.Remark);

            // The drop-down row is written inline because neither helper renders a RadzenDropDown;
            // region 6 keeps its slot between Remark (5) and Done By (7).
            builder.OpenRegion(6);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", "Approval Status");
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDropDown<string>>(0);
                field.AddComponentParameter(1, "Data", status);
                field.AddComponentParameter(2, "Style", "display: block; width: 100%");
                field.AddComponentParameter(3, "Name", "ApprovalStatus");
                // Added as a plain attribute, unlike the textbox helper, which sends MaxLength as
                // a component parameter.
                field.AddAttribute(4, "MaxLength", "20");
                field.AddComponentParameter(5, "Value", fireAlarmSystemChecklist.ApprovalStatus);
                field.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => fireAlarmSystemChecklist.ApprovalStatus = value));
                field.AddComponentParameter(7, "ValueExpression", (Expression<Func<string>>)(() => fireAlarmSystemChecklist.ApprovalStatus));
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();

            RenderTextField(builder, 7, "Done By", "DoneBy", 100L, true,
                fireAlarmSystemChecklist.DoneBy, value => fireAlarmSystemChecklist.DoneBy = value,
                () => fireAlarmSystemChecklist.DoneBy);

            // A nullable DateTime lets the picker hold no value, and required false leaves out the
            // validator.
            RenderDateField<DateTime?>(builder, 8, "Done Datetime", "DoneDatetime", "dd/MM/yyyy ", null, true,
                fireAlarmSystemChecklist.DoneDatetime, value => fireAlarmSystemChecklist.DoneDatetime = value,
                () => fireAlarmSystemChecklist.DoneDatetime, false);

            RenderTextField(builder, 9, "Reviewed By", "ReviewedBy", 100L, false,
                fireAlarmSystemChecklist.ReviewedBy, value => fireAlarmSystemChecklist.ReviewedBy = value,
                () => fireAlarmSystemChecklist.ReviewedBy);

            RenderDateField<DateTime?>(builder, 10, "Reviewed Datetime", "ReviewedDatetime", "dd/MM/yyyy ", null, false,
                fireAlarmSystemChecklist.ReviewedDatetime, value => fireAlarmSystemChecklist.ReviewedDatetime = value,
                () => fireAlarmSystemChecklist.ReviewedDatetime, false);
        }

        /// <summary>
        /// Save sets ButtonType.Submit and has no Click handler, so it acts only through the form's
        /// Submit callback; Cancel is a plain button wired to CancelButtonClick.
        /// </summary>
        private void RenderButtons(RenderTreeBuilder builder)
        {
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
        /// One form-field row holding a textbox. The region gives it a private sequence scope, so
        /// the inner numbers 0 to 7 can repeat across rows without colliding.
        /// </summary>
        private void RenderTextField(RenderTreeBuilder builder, int sequence, string label, string name, long? maxLength, bool readOnly,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", label);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(0);
                field.AddComponentParameter(1, "Style", "display: block; width: 100%");
                field.AddComponentParameter(2, "Name", name);
                // Optional parameters are skipped by condition but keep fixed sequence numbers 3
                // and 4, which stays valid because the numbers still rise in source order. Remark
                // passes null, so its textbox gets no MaxLength.
                if (maxLength.HasValue)
                {
                    field.AddComponentParameter(3, "MaxLength", maxLength);
                }
                if (readOnly)
                {
                    field.AddComponentParameter(4, "ReadOnly", true);
                }
                // The value is captured when RenderFields runs; each render builds new lambdas
                // holding the current property value.
                field.AddComponentParameter(5, "Value", value);
                field.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                field.AddComponentParameter(7, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The value is typed object so callers can pass DateTime, DateTime? or TimeOnly alike,
        /// while setValue and valueExpression must match TValue, the picker's type.
        /// </summary>
        private void RenderDateField<TValue>(RenderTreeBuilder builder, int sequence, string label, string name, string dateFormat, string maxLength,
            bool readOnly, object value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression, bool required)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", label);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDatePicker<TValue>>(0);
                if (dateFormat != null)
                {
                    field.AddComponentParameter(1, "DateFormat", dateFormat);
                }
                field.AddComponentParameter(2, "Style", "display: block; width: 100%");
                field.AddComponentParameter(3, "Name", name);
                if (maxLength != null)
                {
                    field.AddAttribute(4, "MaxLength", maxLength);
                }
                if (readOnly)
                {
                    field.AddComponentParameter(5, "ReadOnly", true);
                }
                // Passed untyped; the picker's Value parameter receives whatever the caller read
                // from the record.
                field.AddComponentParameter(6, "Value", value);
                field.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
                field.AddComponentParameter(8, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            // Helper is an attribute of the RadzenFormField, not the picker; sequence 4 follows
            // ChildContent's 3 in the same scope.
            if (required)
            {
                builder.AddAttribute(4, "Helper", (RenderFragment)(helper =>
                {
                    helper.OpenComponent<RadzenRequiredValidator>(0);
                    // The validator finds the picker by the same name string set as its Name
                    // above, so the two stay in step.
                    helper.AddComponentParameter(1, "Component", name);
                    // The message uses the internal field name, for example "ChecklistTime is
                    // required", not the visible label.
                    helper.AddComponentParameter(2, "Text", name + " is required");
                    helper.CloseComponent();
                }));
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
