/*
 * Edits one checklist item in a Radzen dialog. On initialization it loads the item for ItemId,
 * then the list of checklist masters. It then builds the form in code: BuildRenderTree lays out
 * the page, and inside the form's child content it calls BuildFields and then BuildButtons. The
 * two helpers BuildHiddenTextField and BuildHiddenDateField produce the repeated hidden inputs.
 * Every editor reads from and writes into the shared checklistItemMaster object, so saving sends
 * that same object to the service. Save and Cancel both close the current dialog through
 * DialogService, and a failed save instead sets errorVisible, which the alert reads on the next
 * render.
 */
using BriviTro.Models.AOL_MASTER_CHECKLIST;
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
using System.Net.Http.Headers;
using System.Security.Claims;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// The Authorize attribute means only authenticated users can reach the component, whether it
    /// is routed to or opened as a dialog. The route template has no segment for ItemId, so the
    /// caller must pass ItemId as a parameter.
    /// </summary>
    [Authorize]
    [Route("/edit-checklist-item-master")]
    public class EditChecklistItemMaster : ComponentBase
    {
        /// <summary>
        /// One style string shared by every input editor, so each one fills the width of its form
        /// field.
        /// </summary>
        private const string FieldStyle = "display: block; width: 100%";

        /// <summary>
        /// Set to true only in FormSubmit's catch block. Nothing in this component sets it back to
        /// false, so once the error alert appears it stays visible for the life of the component.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The entity under edit, loaded in OnInitializedAsync and null until that call returns.
        /// The field editors write into it directly through their ValueChanged callbacks, and
        /// FormSubmit sends this same instance to the service.
        /// </summary>
        protected ChecklistItemMaster checklistItemMaster;

        /// <summary>
        /// Options for the Checklist Master drop-down, loaded by passing null to
        /// GetChecklistMasters.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMaster> checklistMastersForChecklistId;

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
        /// Loads the item and the master list in OnInitializedAsync and saves changes in
        /// FormSubmit.
        /// </summary>
        [Inject]
        public AOL_MASTER_CHECKLISTService AOL_MASTER_CHECKLISTService { get; set; }

        /// <summary>
        /// The key of the item being edited. It is used both to load the item and as the key
        /// argument of the update, so both calls refer to the same record.
        /// </summary>
        [Parameter]
        public int ItemId { get; set; }

        protected async override Task OnInitializedAsync()
        {
            // The item is awaited before the master list, so the two loads run one after the
            // other, not in parallel.
            checklistItemMaster = await AOL_MASTER_CHECKLISTService.GetChecklistItemMasterByItemId(ItemId);

            checklistMastersForChecklistId = await AOL_MASTER_CHECKLISTService.GetChecklistMasters(null);
        }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Bound to the form's Submit callback and triggered by the Save button. On success it
        /// closes the dialog and hands the saved entity back as the dialog result. Any exception is
        /// caught, so the dialog stays open and the edits remain in checklistItemMaster. Because
        /// the callback targets this component, Blazor re-renders it after the handler finishes,
        /// and the danger alert then shows.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                await AOL_MASTER_CHECKLISTService.UpdateChecklistItemMaster(ItemId, checklistItemMaster);
                // Runs only after the update has completed without throwing, so the caller never
                // receives an entity whose save failed.
                DialogService.Close(checklistItemMaster);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        /// <summary>
        /// Closes the dialog with a null result, which lets the caller tell a cancel apart from a
        /// save, since a save returns the entity. Edits already written into checklistItemMaster
        /// are not sent to the service.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Builds the page from fixed literal sequence numbers, so Blazor's diff can match the same
        /// frames on every render. Within each builder the numbers only increase, and the nested
        /// child-content lambdas continue the count for readability.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Edit ChecklistItemMaster")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddComponentParameter(4, "SizeMD", (int?)12);
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<RadzenAlert>(6);
                columnBuilder.AddComponentParameter(7, "Shade", Shade.Darker);
                columnBuilder.AddComponentParameter(8, "Variant", Variant.Flat);
                columnBuilder.AddComponentParameter(9, "Size", AlertSize.Small);
                columnBuilder.AddComponentParameter(10, "AlertStyle", AlertStyle.Danger);
                // This value is read again on every render, so the alert appears on the render
                // that follows a failed FormSubmit.
                columnBuilder.AddComponentParameter(11, "Visible", errorVisible);
                columnBuilder.AddComponentParameter(12, "ChildContent", (RenderFragment)(alertBuilder => alertBuilder.AddContent(13, "Cannot save ChecklistItemMaster")));
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<RadzenTemplateForm<ChecklistItemMaster>>(14);
                columnBuilder.AddComponentParameter(15, "Data", checklistItemMaster);
                // Hides the form while checklistItemMaster is still null, which is the case on any
                // render that happens before the item has finished loading.
                columnBuilder.AddComponentParameter(16, "Visible", checklistItemMaster != null);
                columnBuilder.AddComponentParameter(17, "Submit", EventCallback.Factory.Create<ChecklistItemMaster>(this, FormSubmit));
                // The EditContext that the form supplies is not used. The fields bind straight to
                // checklistItemMaster through Value, ValueChanged and ValueExpression.
                columnBuilder.AddComponentParameter(18, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    BuildFields(formBuilder);
                    BuildButtons(formBuilder);
                }));
                columnBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds the field editors in display order inside a single stack. Only the checklist
        /// drop-down and Check Points are visible. Every other field is rendered with Visible set
        /// to false but stays bound to its property.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<RadzenFormField>(2);
                stackBuilder.AddComponentParameter(3, "Text", "Checklist Master");
                stackBuilder.AddComponentParameter(4, "Variant", Variant.Text);
                stackBuilder.AddComponentParameter(5, "ChildContent", (RenderFragment)(fieldBuilder =>
                {
                    // The drop-down shows each master's ChecklistNumber and stores that master's
                    // ChecklistId as an int into checklistItemMaster.ChecklistId.
                    fieldBuilder.OpenComponent<RadzenDropDownDataGrid<int>>(6);
                    fieldBuilder.AddComponentParameter(7, "Data", checklistMastersForChecklistId);
                    fieldBuilder.AddComponentParameter(8, "TextProperty", "ChecklistNumber");
                    fieldBuilder.AddComponentParameter(9, "ValueProperty", "ChecklistId");
                    fieldBuilder.AddComponentParameter(10, "AllowClear", true);
                    fieldBuilder.AddComponentParameter(11, "Style", FieldStyle);
                    fieldBuilder.AddComponentParameter(12, "Name", "ChecklistId");
                    fieldBuilder.AddComponentParameter(13, "Value", checklistItemMaster.ChecklistId);
                    fieldBuilder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<int>(this, value => checklistItemMaster.ChecklistId = value));
                    // Tells the form which model property this editor belongs to, so validation
                    // messages and state are tracked against ChecklistId.
                    fieldBuilder.AddComponentParameter(15, "ValueExpression", (Expression<Func<int>>)(() => checklistItemMaster.ChecklistId));
                    fieldBuilder.CloseComponent();
                }));
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenFormField>(16);
                stackBuilder.AddComponentParameter(17, "Text", "Sequence No");
                stackBuilder.AddComponentParameter(18, "Variant", Variant.Text);
                // The Sequence No field is hidden, so the user cannot see or change SequenceNo
                // here. The value loaded with the item is left as it was and is included in the
                // update.
                stackBuilder.AddComponentParameter(19, "Visible", false);
                stackBuilder.AddComponentParameter(20, "ChildContent", (RenderFragment)(fieldBuilder =>
                {
                    fieldBuilder.OpenComponent<RadzenNumeric<int?>>(21);
                    fieldBuilder.AddComponentParameter(22, "Style", FieldStyle);
                    fieldBuilder.AddComponentParameter(23, "Name", "SequenceNo");
                    fieldBuilder.AddComponentParameter(24, "Value", checklistItemMaster.SequenceNo);
                    fieldBuilder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => checklistItemMaster.SequenceNo = value));
                    fieldBuilder.AddComponentParameter(26, "ValueExpression", (Expression<Func<int?>>)(() => checklistItemMaster.SequenceNo));
                    fieldBuilder.CloseComponent();
                }));
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenFormField>(27);
                stackBuilder.AddComponentParameter(28, "Text", "Check Points");
                stackBuilder.AddComponentParameter(29, "Variant", Variant.Text);
                stackBuilder.AddComponentParameter(30, "ChildContent", (RenderFragment)(fieldBuilder =>
                {
                    fieldBuilder.OpenComponent<RadzenTextArea>(31);
                    fieldBuilder.AddComponentParameter(32, "Style", FieldStyle);
                    fieldBuilder.AddComponentParameter(33, "Name", "CheckPoints");
                    fieldBuilder.AddComponentParameter(34, "Value", checklistItemMaster.CheckPoints);
                    fieldBuilder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => checklistItemMaster.CheckPoints = value));
                    fieldBuilder.AddComponentParameter(36, "ValueExpression", (Expression<Func<string>>)(() => checklistItemMaster.CheckPoints));
                    fieldBuilder.CloseComponent();
                }));
                stackBuilder.CloseComponent();

                // Sequence 37 opens a region in the helper, so the helper's own numbering, which
                // starts at 0, cannot clash with the numbers used in this stack. The maxLength of
                // 50 is passed on to the text box.
                BuildHiddenTextField(stackBuilder, 37, "Response Type", "ResponseType", 50L,
                    () => checklistItemMaster.ResponseType, value => checklistItemMaster.ResponseType = value, () => checklistItemMaster.ResponseType);

                // The hidden Is Mandatory row is built by hand as a 3-and-9 column label and
                // checkbox pair, because the helpers only produce text and date fields.
                stackBuilder.OpenComponent<RadzenRow>(38);
                stackBuilder.AddComponentParameter(39, "Style", "margin-bottom: 1rem");
                stackBuilder.AddComponentParameter(40, "Visible", false);
                stackBuilder.AddComponentParameter(41, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<RadzenColumn>(42);
                    rowBuilder.AddComponentParameter(43, "SizeMD", (int?)3);
                    rowBuilder.AddComponentParameter(44, "ChildContent", (RenderFragment)(labelColumnBuilder =>
                    {
                        labelColumnBuilder.OpenComponent<RadzenLabel>(45);
                        labelColumnBuilder.AddComponentParameter(46, "Text", "Is Mandatory");
                        // The Component value matches the checkbox's Name, which links this label
                        // to the IsMandatory checkbox below it.
                        labelColumnBuilder.AddComponentParameter(47, "Component", "IsMandatory");
                        labelColumnBuilder.AddComponentParameter(48, "Style", "width: 100%");
                        labelColumnBuilder.CloseComponent();
                    }));
                    rowBuilder.CloseComponent();

                    rowBuilder.OpenComponent<RadzenColumn>(49);
                    rowBuilder.AddComponentParameter(50, "SizeMD", (int?)9);
                    rowBuilder.AddComponentParameter(51, "ChildContent", (RenderFragment)(inputColumnBuilder =>
                    {
                        inputColumnBuilder.OpenComponent<RadzenCheckBox<bool?>>(52);
                        inputColumnBuilder.AddComponentParameter(53, "Name", "IsMandatory");
                        inputColumnBuilder.AddComponentParameter(54, "Value", checklistItemMaster.IsMandatory);
                        inputColumnBuilder.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => checklistItemMaster.IsMandatory = value));
                        inputColumnBuilder.AddComponentParameter(56, "ValueExpression", (Expression<Func<bool?>>)(() => checklistItemMaster.IsMandatory));
                        inputColumnBuilder.CloseComponent();
                    }));
                    rowBuilder.CloseComponent();
                }));
                stackBuilder.CloseComponent();

                // Each remaining hidden field is its own region with a distinct outer sequence
                // number, from 57 to 66. Their values stay in the bound entity and go to the
                // service unchanged unless an editor fires ValueChanged.
                BuildHiddenTextField(stackBuilder, 57, "Created By", "CreatedBy", 100L,
                    () => checklistItemMaster.CreatedBy, value => checklistItemMaster.CreatedBy = value, () => checklistItemMaster.CreatedBy);
                BuildHiddenDateField(stackBuilder, 58, "Created Date", "CreatedDate",
                    () => checklistItemMaster.CreatedDate, value => checklistItemMaster.CreatedDate = value, () => checklistItemMaster.CreatedDate);
                BuildHiddenTextField(stackBuilder, 59, "Extra Text1", "ExtraText1", 500L,
                    () => checklistItemMaster.ExtraText1, value => checklistItemMaster.ExtraText1 = value, () => checklistItemMaster.ExtraText1);
                BuildHiddenTextField(stackBuilder, 60, "Extra Text2", "ExtraText2", 500L,
                    () => checklistItemMaster.ExtraText2, value => checklistItemMaster.ExtraText2 = value, () => checklistItemMaster.ExtraText2);
                BuildHiddenTextField(stackBuilder, 61, "Extra Text3", "ExtraText3", 500L,
                    () => checklistItemMaster.ExtraText3, value => checklistItemMaster.ExtraText3 = value, () => checklistItemMaster.ExtraText3);
                BuildHiddenTextField(stackBuilder, 62, "Extra Text4", "ExtraText4", 500L,
                    () => checklistItemMaster.ExtraText4, value => checklistItemMaster.ExtraText4 = value, () => checklistItemMaster.ExtraText4);
                BuildHiddenDateField(stackBuilder, 63, "Extra Date1", "ExtraDate1",
                    () => checklistItemMaster.ExtraDate1, value => checklistItemMaster.ExtraDate1 = value, () => checklistItemMaster.ExtraDate1);
                BuildHiddenDateField(stackBuilder, 64, "Extra Date2", "ExtraDate2",
                    () => checklistItemMaster.ExtraDate2, value => checklistItemMaster.ExtraDate2 = value, () => checklistItemMaster.ExtraDate2);
                BuildHiddenDateField(stackBuilder, 65, "Extra Date3", "ExtraDate3",
                    () => checklistItemMaster.ExtraDate3, value => checklistItemMaster.ExtraDate3 = value, () => checklistItemMaster.ExtraDate3);
                BuildHiddenDateField(stackBuilder, 66, "Extra Date4", "ExtraDate4",
                    () => checklistItemMaster.ExtraDate4, value => checklistItemMaster.ExtraDate4 = value, () => checklistItemMaster.ExtraDate4);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one hidden form field that wraps a text box. The getter is evaluated during
        /// rendering to supply the current value. The setter becomes the ValueChanged callback, and
        /// the expression identifies the bound property for the form. For example, ResponseType
        /// arrives as maxLength 50 and is passed on as a long? MaxLength of 50.
        /// </summary>
        private void BuildHiddenTextField(RenderTreeBuilder builder, int sequence, string text, string name, long maxLength,
            Func<string> getValue, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            // The region gives the inner frames a numbering space of their own, so the same helper
            // can be called many times in one builder with inner numbers 0 to 11.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddComponentParameter(3, "Visible", false);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<RadzenTextBox>(5);
                fieldBuilder.AddComponentParameter(6, "Style", FieldStyle);
                fieldBuilder.AddComponentParameter(7, "Name", name);
                // The cast to long? makes the argument match the nullable type that the text box's
                // MaxLength parameter expects.
                fieldBuilder.AddComponentParameter(8, "MaxLength", (long?)maxLength);
                fieldBuilder.AddComponentParameter(9, "Value", getValue());
                fieldBuilder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                fieldBuilder.AddComponentParameter(11, "ValueExpression", valueExpression);
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The date counterpart of BuildHiddenTextField, using the same region layout and inner
        /// numbers 0 to 11, with a date picker in place of the text box.
        /// </summary>
        private void BuildHiddenDateField(RenderTreeBuilder builder, int sequence, string text, string name,
            Func<DateTime?> getValue, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddComponentParameter(3, "Visible", false);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<RadzenDatePicker<DateTime?>>(5);
                // Displays dates in day, month, year order.
                fieldBuilder.AddComponentParameter(6, "DateFormat", "dd/MM/yyyy");
                fieldBuilder.AddComponentParameter(7, "Style", FieldStyle);
                fieldBuilder.AddComponentParameter(8, "Name", name);
                // The nullable date is boxed as object, so a null date is passed as a null Value.
                fieldBuilder.AddComponentParameter(9, "Value", (object)getValue());
                fieldBuilder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
                fieldBuilder.AddComponentParameter(11, "ValueExpression", valueExpression);
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds the right-aligned row of buttons below the fields, inside the form. Because it sits
        /// inside the form, the Save button's submit reaches the form.
        /// </summary>
        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "Style", "margin-top:1rem;");
            builder.AddComponentParameter(2, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(3, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(4, "JustifyContent", JustifyContent.End);
            builder.AddComponentParameter(5, "Gap", "0.5rem");
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<RadzenButton>(7);
                stackBuilder.AddComponentParameter(8, "ButtonStyle", ButtonStyle.Primary);
                // A submit-type button has no Click handler of its own. Pressing it submits the
                // surrounding RadzenTemplateForm, which then invokes FormSubmit through its Submit
                // callback.
                stackBuilder.AddComponentParameter(9, "ButtonType", ButtonType.Submit);
                stackBuilder.AddComponentParameter(10, "Icon", "save");
                stackBuilder.AddComponentParameter(11, "Text", "Save");
                stackBuilder.AddComponentParameter(12, "Variant", Variant.Flat);
                stackBuilder.CloseComponent();

                stackBuilder.OpenComponent<RadzenButton>(13);
                stackBuilder.AddComponentParameter(14, "ButtonStyle", ButtonStyle.Light);
                stackBuilder.AddComponentParameter(15, "Text", "Cancel");
                stackBuilder.AddComponentParameter(16, "Variant", Variant.Flat);
                // Cancel is an ordinary click button, so it closes the dialog through
                // CancelButtonClick without going through the form's Submit callback or
                // FormSubmit.
                stackBuilder.AddComponentParameter(17, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                stackBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
