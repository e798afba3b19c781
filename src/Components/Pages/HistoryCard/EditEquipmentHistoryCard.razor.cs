/*
 * Edits one equipment history card record inside a Radzen dialog. On initialization it loads the
 * record for the Id parameter through AOL_HistoryCardService. The form stays hidden until that
 * record is non-null. Each input binds two-way to one property of the loaded record through two
 * local helpers, TextField and DateField, which emit Radzen form fields in fixed blocks of
 * sequence numbers. Submitting sends the record back to the service and closes the dialog with it;
 * if that throws, a danger alert is shown instead, and Cancel closes the dialog with null.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BriviTro;
using BriviTro.Components;
using BriviTro.Components.Layout;
using BriviTro.Models;
using BriviTro.Models.AOL_HistoryCard;
using Radzen;
using Radzen.Blazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Authorize means the router renders this page only for a user who passes the app's
    /// authorization check.
    /// </summary>
    [Authorize]
    [Route("/edit-equipment-history-card")]
    public class EditEquipmentHistoryCard : ComponentBase
    {

        /// <summary>
        /// Read on every render to set the alert's Visible parameter; in this class only FormSubmit
        /// assigns it, and only to true.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Null from construction until OnInitializedAsync finishes loading, and the form's Visible
        /// parameter is false while it is null.
        /// </summary>
        protected BriviTro.Models.AOL_HistoryCard.EquipmentHistoryCard? equipmentHistoryCard;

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
        public AOL_HistoryCardService AOL_HistoryCardService { get; set; }

        /// <summary>
        /// Key used both to load the record and to update it; it is read when the component
        /// initializes, so a later change does not reload the record.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Blazor renders once before this await completes, so the first render runs with
            // equipmentHistoryCard still null.
            equipmentHistoryCard = await AOL_HistoryCardService.GetEquipmentHistoryCardById(Id);
        }
        [Inject]
        protected SecurityService Security { get; set; }
        protected async Task FormSubmit()
        {
            try
            {
                // The update is keyed by the Id parameter, not by any key carried inside the
                // edited record.
                await AOL_HistoryCardService.UpdateEquipmentHistoryCard(Id, equipmentHistoryCard);
                // Runs only when the update did not throw; the edited record becomes the dialog
                // result for whoever opened it.
                DialogService.Close(equipmentHistoryCard);
            }
            catch (Exception)
            {
                // Any exception is caught here, so the dialog stays open with the user's edits
                // intact and the alert appears on the re-render after this handler.
                errorVisible = true;
            }
        }
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the opener tell a cancel apart from a save, which returns the
            // record.
            DialogService.Close(null);
        }

        /// <summary>
        /// Sequence numbers in this hand-written render tree must be fixed per call site and rise
        /// in source order, because Blazor diffs renders by them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit EquipmentHistoryCard")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(4);
            builder.AddComponentParameter(5, "SizeMD", (int?)12);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(7);
                column.AddComponentParameter(8, "Shade", Shade.Lighter);
                column.AddComponentParameter(9, "Variant", Variant.Flat);
                column.AddComponentParameter(10, "Size", AlertSize.Small);
                column.AddComponentParameter(11, "AlertStyle", AlertStyle.Danger);
                // Bound to errorVisible, so the alert appears only after a failed save.
                column.AddComponentParameter(12, "Visible", errorVisible);
                column.AddAttribute(13, "ChildContent", (RenderFragment)(alert => alert.AddContent(14, "Cannot save EquipmentHistoryCard")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<Models.AOL_HistoryCard.EquipmentHistoryCard>>(16);
                column.AddComponentParameter(17, "Data", equipmentHistoryCard);
                // Keeps the form hidden until the record has loaded.
                column.AddComponentParameter(18, "Visible", equipmentHistoryCard != null);
                // The form passes its model to this callback, but FormSubmit takes no argument and
                // works on the field directly.
                column.AddComponentParameter(19, "Submit", EventCallback.Factory.Create<Models.AOL_HistoryCard.EquipmentHistoryCard>(this, FormSubmit));
                column.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(21);
                    form.AddAttribute(22, "ChildContent", (RenderFragment)(fields =>
                    {
                        // Each helper call owns eleven sequence numbers, from its start value
                        // through start+10; here 23 to 33, so the next call starts at 35 and the
                        // blocks never overlap.
                        TextField(fields, 23, "Equipment Id", "EquipmentId", 100L, equipmentHistoryCard.EquipmentId, value => equipmentHistoryCard.EquipmentId = value, () => equipmentHistoryCard.EquipmentId);
                        TextField(fields, 35, "Equipment Name", "EquipmentName", 250L, equipmentHistoryCard.EquipmentName, value => equipmentHistoryCard.EquipmentName = value, () => equipmentHistoryCard.EquipmentName);
                        TextField(fields, 47, "Serial Number", "SerialNumber", 150L, equipmentHistoryCard.SerialNumber, value => equipmentHistoryCard.SerialNumber = value, () => equipmentHistoryCard.SerialNumber);
                        TextField(fields, 59, "Activity Type", "ActivityType", 100L, equipmentHistoryCard.ActivityType, value => equipmentHistoryCard.ActivityType = value, () => equipmentHistoryCard.ActivityType);
                        TextField(fields, 71, "Reference No", "ReferenceNo", 100L, equipmentHistoryCard.ReferenceNo, value => equipmentHistoryCard.ReferenceNo = value, () => equipmentHistoryCard.ReferenceNo);
                        // A null maxLength makes the helper skip the MaxLength parameter, leaving
                        // a gap at sequence+7; a gap is allowed because order still rises. The
                        // next block starts at 94, just past this one's 83 to 93.
                        TextField(fields, 83, "Description", "Description", null, equipmentHistoryCard.Description, value => equipmentHistoryCard.Description = value, () => equipmentHistoryCard.Description);
                        TextField(fields, 94, "Plant", "Plant", 150L, equipmentHistoryCard.Plant, value => equipmentHistoryCard.Plant = value, () => equipmentHistoryCard.Plant);
                        TextField(fields, 106, "Department", "Department", 150L, equipmentHistoryCard.Department, value => equipmentHistoryCard.Department = value, () => equipmentHistoryCard.Department);
                        TextField(fields, 118, "Location", "Location", 250L, equipmentHistoryCard.Location, value => equipmentHistoryCard.Location = value, () => equipmentHistoryCard.Location);
                        TextField(fields, 130, "Vendor Name", "VendorName", 250L, equipmentHistoryCard.VendorName, value => equipmentHistoryCard.VendorName = value, () => equipmentHistoryCard.VendorName);
                        TextField(fields, 142, "Service Engineer", "ServiceEngineer", 250L, equipmentHistoryCard.ServiceEngineer, value => equipmentHistoryCard.ServiceEngineer = value, () => equipmentHistoryCard.ServiceEngineer);
                        // Dates use DateField, which binds a nullable DateTime so the picker can
                        // be left empty.
                        DateField(fields, 154, "Extra Date1", "ExtraDate1", equipmentHistoryCard.ExtraDate1, value => equipmentHistoryCard.ExtraDate1 = value, () => equipmentHistoryCard.ExtraDate1);
                        DateField(fields, 166, "Extra Date", "ExtraDate", equipmentHistoryCard.ExtraDate, value => equipmentHistoryCard.ExtraDate = value, () => equipmentHistoryCard.ExtraDate);
                        TextField(fields, 178, "Remarks", "Remarks", null, equipmentHistoryCard.Remarks, value => equipmentHistoryCard.Remarks = value, () => equipmentHistoryCard.Remarks);
                        TextField(fields, 189, "Created By", "CreatedBy", 100L, equipmentHistoryCard.CreatedBy, value => equipmentHistoryCard.CreatedBy = value, () => equipmentHistoryCard.CreatedBy);
                        DateField(fields, 201, "Activity Date", "ActivityDate", equipmentHistoryCard.ActivityDate, value => equipmentHistoryCard.ActivityDate = value, () => equipmentHistoryCard.ActivityDate);
                        TextField(fields, 213, "Modified By", "ModifiedBy", 100L, equipmentHistoryCard.ModifiedBy, value => equipmentHistoryCard.ModifiedBy = value, () => equipmentHistoryCard.ModifiedBy);
                        // Last field block, 225 to 235; the button stack starts at 237, above it.
                        DateField(fields, 225, "Modified At", "ModifiedAt", equipmentHistoryCard.ModifiedAt, value => equipmentHistoryCard.ModifiedAt = value, () => equipmentHistoryCard.ModifiedAt);
                    }));
                    form.CloseComponent();

                    form.OpenComponent<RadzenStack>(237);
                    form.AddComponentParameter(238, "Style", "margin-top:1rem;");
                    form.AddComponentParameter(239, "Orientation", Orientation.Horizontal);
                    form.AddComponentParameter(240, "AlignItems", AlignItems.Center);
                    form.AddComponentParameter(241, "JustifyContent", JustifyContent.End);
                    form.AddComponentParameter(242, "Gap", "0.5rem");
                    form.AddAttribute(243, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(244);
                        buttons.AddComponentParameter(245, "ButtonStyle", ButtonStyle.Primary);
                        // A submit-type button submits the enclosing template form, which is what
                        // raises the Submit callback that runs FormSubmit.
                        buttons.AddComponentParameter(246, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(247, "Icon", "save");
                        buttons.AddComponentParameter(248, "Text", "Save");
                        buttons.AddComponentParameter(249, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(251);
                        buttons.AddComponentParameter(252, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(253, "Text", "Cancel");
                        buttons.AddComponentParameter(254, "Variant", Variant.Flat);
                        // This button is not a submit button, so clicking it closes the dialog
                        // without saving.
                        buttons.AddComponentParameter(255, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();

            // Emits a form field with a caption that wraps a full-width text box, using offsets 0
            // to 10 from sequence. The caller supplies the current value, a setter and a property
            // expression.
            void TextField(RenderTreeBuilder fields, int sequence, string text, string name, long? maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
            {
                fields.OpenComponent<RadzenFormField>(sequence);
                fields.AddComponentParameter(sequence + 1, "Text", text);
                fields.AddComponentParameter(sequence + 2, "Variant", Variant.Text);
                fields.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenTextBox>(sequence + 4);
                    field.AddComponentParameter(sequence + 5, "Style", "display: block; width: 100%");
                    field.AddComponentParameter(sequence + 6, "Name", name);
                    // MaxLength is added only when a limit is given; fields such as Description
                    // and Remarks pass null and get no limit.
                    if (maxLength.HasValue)
                    {
                        field.AddComponentParameter(sequence + 7, "MaxLength", maxLength);
                    }
                    field.AddComponentParameter(sequence + 8, "Value", value);
                    // Each edit in the text box is written straight into the record through
                    // setValue, so no separate copy is kept to save.
                    field.AddComponentParameter(sequence + 9, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                    // The expression names the bound property, so the form's EditContext can tie
                    // validation state and messages to that field.
                    field.AddComponentParameter(sequence + 10, "ValueExpression", valueExpression);
                    field.CloseComponent();
                }));
                fields.CloseComponent();
            }

            // Like TextField, but it wraps a nullable-date picker and has no length limit, while
            // using the same offsets 0 to 10.
            void DateField(RenderTreeBuilder fields, int sequence, string text, string name, DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
            {
                fields.OpenComponent<RadzenFormField>(sequence);
                fields.AddComponentParameter(sequence + 1, "Text", text);
                fields.AddComponentParameter(sequence + 2, "Variant", Variant.Text);
                fields.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<RadzenDatePicker<DateTime?>>(sequence + 4);
                    // Dates show and parse day first, then month, then a four-digit year.
                    field.AddComponentParameter(sequence + 5, "DateFormat", "dd/MM/yyyy");
                    field.AddComponentParameter(sequence + 6, "Style", "display: block; width: 100%");
                    field.AddComponentParameter(sequence + 7, "Name", name);
                    field.AddComponentParameter(sequence + 8, "Value", (object)value);
                    // Picking or clearing a date writes the nullable value back into the record
                    // through setValue.
                    field.AddComponentParameter(sequence + 9, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
                    field.AddComponentParameter(sequence + 10, "ValueExpression", valueExpression);
                    field.CloseComponent();
                }));
                fields.CloseComponent();
            }
        }
    }
}
