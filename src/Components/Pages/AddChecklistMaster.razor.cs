/*
 * Implements an authorized Blazor page, written as a hand-built render tree, that collects the
 * fields of a new ChecklistMaster and saves it. OnInitializedAsync creates the model and stamps
 * who created it and when. BuildRenderTree then nests the page title, column, error alert,
 * template form, field stack and button row, with each form field emitted by one of three helper
 * builders. Every field reads from and writes straight back to the shared checklistMaster
 * instance. Save persists that instance through the checklist service and closes the dialog with
 * it; Cancel closes with null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Models.AOL_MASTER_CHECKLIST;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users can reach the route below; others are turned away before the
    /// component is built.
    /// </summary>
    [Authorize]
    [Route("/add-checklist-master")]
    public class AddChecklistMaster : ComponentBase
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

        /// <summary>
        /// Persistence service used by FormSubmit to insert the new record.
        /// </summary>
        [Inject]
        public AOL_MASTER_CHECKLISTService LANRAVEX_MASTER_CHECKLISTService { get; set; }
        /// <summary>
        /// Starts false; FormSubmit sets it on a failed save, and the danger alert reads it as its
        /// Visible flag on the next render.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The single model every field binds to. It is created in OnInitializedAsync and passed to
        /// the dialog's caller on a successful save.
        /// </summary>
        protected BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMaster checklistMaster;
        /// <summary>
        /// Fixed option lists. type, freq and dept feed the drop-downs, and the chosen string is
        /// stored in the model unchanged.
        /// </summary>
        List<string> pmCalibrationTypes = new() { "Inhouse", "External", "Inhouse / External" };
        List<string> type = new() { "PM", "Calibration" };
        List<string> active = new() { "Active", "In-Active", "Discard" };
        List<string> dept = new() { "Civil", "Mechanical", "Electrical", "Instrumentation", "HVAC", "Lab Furniture", "Utility", "Safety", "Plumbing", "Others" };
        List<string> priorities = new() { "Safety Critical", "Critical", "Non Critical" };
        List<string> freq = new() { "7 Days", "15 Days", "1 Month", "2 Months", "3 Months", "6 Months", "1 Year" };

        /// <summary>
        /// Runs after property injection, so Security is already set here. There is no await, so
        /// the model exists before the first render.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            checklistMaster = new BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMaster();
            // With no signed-in user, User is null and CreatedBy stays null. These audit values
            // sit in hidden fields but are still saved with the model.
            checklistMaster.CreatedDate = DateTime.Now; checklistMaster.CreatedBy = Security.User?.Name;
        }
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Wired to the form's Submit, which Radzen raises only after the validators pass, so the
        /// required ChecklistNumber and ChecklistName fields are filled in by the time this runs.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {

                // If the insert throws, the next line is skipped and the dialog stays open with
                // the error alert shown, so the user can correct the input and press Save again.
                await LANRAVEX_MASTER_CHECKLISTService.CreateChecklistMaster(checklistMaster);
                // The dialog result is the saved model, which lets the opener tell a save apart
                // from a cancel (null).
                DialogService.Close(checklistMaster);
            }
            catch (Exception ex)
            {
                errorVisible = true;
            }
        }

        /// <summary>
        /// Closes without saving; any edits made to checklistMaster are simply dropped.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Sequence numbers are fixed literals per call site, as Blazor's diffing requires, so each
        /// frame keeps the same identity between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Add ChecklistMaster")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            // 12 of the 12 grid columns, so the form spans the full width from medium screens up.
            builder.AddAttribute(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildColumnContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// The alert always sits first in the tree; errorVisible only toggles whether it shows, so
        /// its position never shifts.
        /// </summary>
        private void BuildColumnContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddAttribute(1, "Shade", Shade.Lighter);
            builder.AddAttribute(2, "Variant", Variant.Flat);
            builder.AddAttribute(3, "Size", AlertSize.Small);
            builder.AddAttribute(4, "AlertStyle", AlertStyle.Danger);
            builder.AddAttribute(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(7, "Cannot save ChecklistMaster")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<ChecklistMaster>>(8);
            builder.AddAttribute(9, "Data", checklistMaster);
            // checklistMaster is assigned before the first render, so this is true in practice; it
            // keeps the form hidden if the model were ever null.
            builder.AddAttribute(10, "Visible", checklistMaster != null);
            // FormSubmit takes no argument, so the factory's overload without a parameter is used
            // and the submitted model is ignored; FormSubmit reads the field instead.
            builder.AddAttribute(11, "Submit", EventCallback.Factory.Create<ChecklistMaster>(this, FormSubmit));
            // The EditContext parameter is not used; the fields bind to checklistMaster directly,
            // and the template form supplies the validation context around them.
            builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds two stacks: the vertical list of fields, then a right-aligned row holding Save
        /// and Cancel.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildFormFields);
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(2);
            builder.AddAttribute(3, "Style", "margin-top:1rem;");
            builder.AddAttribute(4, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(5, "AlignItems", AlignItems.Center);
            builder.AddAttribute(6, "JustifyContent", JustifyContent.End);
            builder.AddAttribute(7, "Gap", "0.5rem");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildButtons);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each helper call passes a distinct outer sequence (0 to 20) that opens its own region,
        /// so the inner numbers 0 to 15 can repeat across fields without colliding. Keep the outer
        /// numbers unique when adding or reordering fields.
        /// </summary>
        private void BuildFormFields(RenderTreeBuilder builder)
        {
            // Example: the text box is named "ChecklistNumber" and limited to 100 characters. The
            // required validator targets that same name, so both must stay identical or the
            // validator will not find its input.
            AddTextField(builder, 0, "Checklist Number", "ChecklistNumber", 100, checklistMaster.ChecklistNumber,
                value => checklistMaster.ChecklistNumber = value, () => checklistMaster.ChecklistNumber,
                requiredText: "ChecklistNumber is required");
            AddTextField(builder, 1, "Sopnumber", "Sopnumber", 100, checklistMaster.Sopnumber,
                value => checklistMaster.Sopnumber = value, () => checklistMaster.Sopnumber);
            AddTextField(builder, 2, "Checklist Name", "ChecklistName", 500, checklistMaster.ChecklistName,
                value => checklistMaster.ChecklistName = value, () => checklistMaster.ChecklistName,
                requiredText: "ChecklistName is required");
            AddDropDownField(builder, 3, "Checklist Type", "ChecklistType", type, "100", checklistMaster.ChecklistType,
                value => checklistMaster.ChecklistType = value, () => checklistMaster.ChecklistType);
            AddDropDownField(builder, 4, "Frequency", "Frequency", freq, "100", checklistMaster.Frequency,
                value => checklistMaster.Frequency = value, () => checklistMaster.Frequency);
            AddDropDownField(builder, 5, "Department", "Department", dept, "200", checklistMaster.Department,
                value => checklistMaster.Department = value, () => checklistMaster.Department);
            AddTextField(builder, 6, "Version No", "VersionNo", 50, checklistMaster.VersionNo,
                value => checklistMaster.VersionNo = value, () => checklistMaster.VersionNo);
            AddDateField(builder, 7, "Effective Date", "EffectiveDate", checklistMaster.EffectiveDate,
                value => checklistMaster.EffectiveDate = value, () => checklistMaster.EffectiveDate);
            // Hidden fields stay in the tree and stay bound, so values set in code, such as
            // CreatedBy, still go to the service even though the user never sees them.
            AddTextField(builder, 8, "Status", "Status", 50, checklistMaster.Status,
                value => checklistMaster.Status = value, () => checklistMaster.Status, visible: false);
            AddTextField(builder, 9, "Created By", "CreatedBy", 100, checklistMaster.CreatedBy,
                value => checklistMaster.CreatedBy = value, () => checklistMaster.CreatedBy, visible: false);
            AddDateField(builder, 10, "Created Date", "CreatedDate", checklistMaster.CreatedDate,
                value => checklistMaster.CreatedDate = value, () => checklistMaster.CreatedDate, visible: false);
            AddTextField(builder, 11, "Modified By", "ModifiedBy", 100, checklistMaster.ModifiedBy,
                value => checklistMaster.ModifiedBy = value, () => checklistMaster.ModifiedBy, visible: false);
            AddDateField(builder, 12, "Modified Date", "ModifiedDate", checklistMaster.ModifiedDate,
                value => checklistMaster.ModifiedDate = value, () => checklistMaster.ModifiedDate, visible: false);
            AddTextField(builder, 13, "Extra Text1", "ExtraText1", 500, checklistMaster.ExtraText1,
                value => checklistMaster.ExtraText1 = value, () => checklistMaster.ExtraText1, visible: false);
            AddTextField(builder, 14, "Extra Text2", "ExtraText2", 500, checklistMaster.ExtraText2,
                value => checklistMaster.ExtraText2 = value, () => checklistMaster.ExtraText2, visible: false);
            AddTextField(builder, 15, "Extra Text3", "ExtraText3", 500, checklistMaster.ExtraText3,
                value => checklistMaster.ExtraText3 = value, () => checklistMaster.ExtraText3, visible: false);
            AddTextField(builder, 16, "Extra Text4", "ExtraText4", 500, checklistMaster.ExtraText4,
                value => checklistMaster.ExtraText4 = value, () => checklistMaster.ExtraText4, visible: false);
            AddDateField(builder, 17, "Extra Date1", "ExtraDate1", checklistMaster.ExtraDate1,
                value => checklistMaster.ExtraDate1 = value, () => checklistMaster.ExtraDate1, visible: false);
            AddDateField(builder, 18, "Extra Date2", "ExtraDate2", checklistMaster.ExtraDate2,
                value => checklistMaster.ExtraDate2 = value, () => checklistMaster.ExtraDate2, visible: false);
            AddDateField(builder, 19, "Extra Date3", "ExtraDate3", checklistMaster.ExtraDate3,
                value => checklistMaster.ExtraDate3 = value, () => checklistMaster.ExtraDate3, visible: false);
            AddDateField(builder, 20, "Extra Date4", "ExtraDate4", checklistMaster.ExtraDate4,
                value => checklistMaster.ExtraDate4 = value, () => checklistMaster.ExtraDate4, visible: false);
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            // A Submit-type button triggers the form's submit and validation, not a click handler;
            // that is how Save ends up in FormSubmit.
            builder.OpenComponent<RadzenButton>(0);
            builder.AddAttribute(1, "ButtonStyle", ButtonStyle.Primary);
            builder.AddAttribute(2, "ButtonType", ButtonType.Submit);
            builder.AddAttribute(3, "Icon", "save");
            builder.AddAttribute(4, "Text", "Save");
            builder.AddAttribute(5, "Variant", Variant.Flat);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(6);
            builder.AddAttribute(7, "ButtonStyle", ButtonStyle.Light);
            builder.AddAttribute(8, "Text", "Cancel");
            builder.AddAttribute(9, "Variant", Variant.Flat);
            // Cancel is a plain button with a click handler, so it bypasses validation and the
            // form's submit.
            builder.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one outlined form field wrapping a text box. visible=false adds a Visible=false
        /// attribute, and a non-null requiredText adds a required validator in the Helper slot.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string name, long maxLength,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression,
            bool visible = true, string requiredText = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", label);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            // When visible is true the attribute is omitted and the component keeps its default.
            // Sequence 3 is simply skipped, which keeps the later numbers stable.
            if (!visible)
            {
                builder.AddAttribute(3, "Visible", false);
            }
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(5);
                field.AddAttribute(6, "Style", "display: block; width: 100%");
                field.AddAttribute(7, "Name", name);
                field.AddAttribute(8, "MaxLength", (long?)maxLength);
                field.AddAttribute(9, "Value", value);
                // Because the callback targets this component, it re-renders after setValue has
                // stored the new text in the model.
                field.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                // The expression names the model property, so the form's EditContext can attach
                // validation state to the right field.
                field.AddAttribute(11, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            // Fields without a required message get no validator, and blank input is accepted for
            // them.
            if (requiredText != null)
            {
                builder.AddAttribute(12, "Helper", (RenderFragment)(helper =>
                {
                    helper.OpenComponent<RadzenRequiredValidator>(13);
                    helper.AddAttribute(14, "Component", name);
                    helper.AddAttribute(15, "Text", requiredText);
                    helper.CloseComponent();
                }));
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Works like AddTextField but renders a drop-down over the given string list. It has no
        /// visibility or validator options, so every drop-down is shown and optional.
        /// </summary>
        private void AddDropDownField(RenderTreeBuilder builder, int sequence, string label, string name, List<string> data,
            string maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", label);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                // With no text or value property set, each string in data serves as both the label
                // shown and the value stored.
                field.OpenComponent<RadzenDropDown<string>>(4);
                field.AddAttribute(5, "Data", data);
                field.AddAttribute(6, "Style", "display: block; width: 100%");
                field.AddAttribute(7, "Name", name);
                field.AddAttribute(8, "MaxLength", maxLength);
                field.AddAttribute(9, "Value", value);
                field.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                field.AddAttribute(11, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Date fields bind to DateTime?, so an empty picker stores null in the model instead of a
        /// default date.
        /// </summary>
        private void AddDateField(RenderTreeBuilder builder, int sequence, string label, string name,
            DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression, bool visible = true)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", label);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            if (!visible)
            {
                builder.AddAttribute(3, "Visible", false);
            }
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDatePicker<DateTime?>>(5);
                // Shows and parses dates in day-month-year order, with a two-digit day and month
                // and a four-digit year.
                field.AddAttribute(6, "DateFormat", "dd/MM/yyyy");
                field.AddAttribute(7, "Style", "display: block; width: 100%");
                field.AddAttribute(8, "Name", name);
                // Casting to object selects the general AddAttribute overload, so a null DateTime?
                // is passed through as null.
                field.AddAttribute(9, "Value", (object)value);
                field.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
                field.AddAttribute(11, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
