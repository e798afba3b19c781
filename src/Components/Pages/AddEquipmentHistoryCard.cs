/*
 * Shows an authorized, routable Blazor form for creating one equipment history card, with the
 * whole render tree built by hand. OnInitializedAsync makes a blank record, and the text and date
 * fields write each edit straight back into it. Save submits the form, which runs FormSubmit: that
 * awaits the service create call, then closes the dialog and returns the record. If the create
 * throws, errorVisible is set instead, so the danger alert shows on the next render. Cancel closes
 * the dialog with null, so the caller can tell a cancel from a save.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BriviTro.Models.AOL_HistoryCard;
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
    [Route("/add-equipment-history-card")]
    public class AddEquipmentHistoryCard : ComponentBase
    {
        /// <summary>
        /// Starts false and is set only in FormSubmit's catch block; RenderColumn passes it as the
        /// alert's Visible parameter. Nothing here sets it back to false, so after one failed save
        /// the alert stays up for the life of the component.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// This one instance is bound to the form, changed in place by every field callback, sent
        /// to the create call and handed back through DialogService.Close.
        /// </summary>
        protected Models.AOL_HistoryCard.EquipmentHistoryCard equipmentHistoryCard;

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
        /// The record is assigned before any await (there is none), so the first render already
        /// sees a non-null record; RenderFields reads its properties directly.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            equipmentHistoryCard = new Models.AOL_HistoryCard.EquipmentHistoryCard();
        }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// This is the form's Submit callback, reached through the Save button's submit type rather
        /// than a Click handler.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_HistoryCardService.CreateEquipmentHistoryCard(equipmentHistoryCard);
                // The dialog closes only after the create call finishes; an exception skips this
                // line, so the dialog stays open.
                DialogService.Close(equipmentHistoryCard);
            }
            catch (Exception ex)
            {
                // Because the callback was created with this component as its receiver, Blazor
                // re-renders it after the handler returns, which is what makes the alert appear.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result is the cancel signal for whoever opened the dialog, as opposed to the
            // saved record.
            DialogService.Close(null);
        }

        /// <summary>
        /// Sequence numbers are fixed literals that tell the renderer which frames match between
        /// renders. Each RenderFragment lambda gets its own builder, so numbering can restart at 0
        /// inside it. The page is a title plus one column that is full width at the medium
        /// breakpoint (SizeMD 12).
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Add EquipmentHistoryCard")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddComponentParameter(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderColumn);
            builder.CloseComponent();
        }

        /// <summary>
        /// The alert is always in the tree; only its Visible value changes, so the form below keeps
        /// its place and state when the error appears.
        /// </summary>
        private void RenderColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(7, "Cannot save EquipmentHistoryCard")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<Models.AOL_HistoryCard.EquipmentHistoryCard>>(8);
            builder.AddComponentParameter(9, "Data", equipmentHistoryCard);
            // Hides the form if the record is null.
            builder.AddComponentParameter(10, "Visible", equipmentHistoryCard != null);
            builder.AddComponentParameter(11, "Submit", EventCallback.Factory.Create<Models.AOL_HistoryCard.EquipmentHistoryCard>(this, FormSubmit));
            // The form's EditContext is ignored; the same RenderForm fragment is used for every
            // render.
            builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out two stacks: the field stack first, then a horizontal stack aligned to the end
        /// that holds the buttons.
        /// </summary>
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

        /// <summary>
        /// Each field gets a distinct region number, 0 to 17 in screen order. Inside every region
        /// the numbering restarts, so the repeated 0 to 10 in the helpers do not clash. Each field
        /// gets a setter lambda that writes back to the record and an expression naming the same
        /// property for binding and validation. Description and Remarks pass null as the maximum
        /// length, so they have no length limit.
        /// </summary>
        private void RenderFields(RenderTreeBuilder builder)
        {
            AddTextField(builder, 0, "Equipment Id", "EquipmentId", 100L, equipmentHistoryCard.EquipmentId,
                value => equipmentHistoryCard.EquipmentId = value, () => equipmentHistoryCard.EquipmentId);
            AddTextField(builder, 1, "Equipment Name", "EquipmentName", 250L, equipmentHistoryCard.EquipmentName,
                value => equipmentHistoryCard.EquipmentName = value, () => equipmentHistoryCard.EquipmentName);
            AddTextField(builder, 2, "Serial Number", "SerialNumber", 150L, equipmentHistoryCard.SerialNumber,
                value => equipmentHistoryCard.SerialNumber = value, () => equipmentHistoryCard.SerialNumber);
            AddTextField(builder, 3, "Activity Type", "ActivityType", 100L, equipmentHistoryCard.ActivityType,
                value => equipmentHistoryCard.ActivityType = value, () => equipmentHistoryCard.ActivityType);
            AddTextField(builder, 4, "Reference No", "ReferenceNo", 100L, equipmentHistoryCard.ReferenceNo,
                value => equipmentHistoryCard.ReferenceNo = value, () => equipmentHistoryCard.ReferenceNo);
            AddTextField(builder, 5, "Description", "Description", null, equipmentHistoryCard.Description,
                value => equipmentHistoryCard.Description = value, () => equipmentHistoryCard.Description);
            AddTextField(builder, 6, "Plant", "Plant", 150L, equipmentHistoryCard.Plant,
                value => equipmentHistoryCard.Plant = value, () => equipmentHistoryCard.Plant);
            AddTextField(builder, 7, "Department", "Department", 150L, equipmentHistoryCard.Department,
                value => equipmentHistoryCard.Department = value, () => equipmentHistoryCard.Department);
            AddTextField(builder, 8, "Location", "Location", 250L, equipmentHistoryCard.Location,
                value => equipmentHistoryCard.Location = value, () => equipmentHistoryCard.Location);
            AddTextField(builder, 9, "Vendor Name", "VendorName", 250L, equipmentHistoryCard.VendorName,
                value => equipmentHistoryCard.VendorName = value, () => equipmentHistoryCard.VendorName);
            AddTextField(builder, 10, "Service Engineer", "ServiceEngineer", 250L, equipmentHistoryCard.ServiceEngineer,
                value => equipmentHistoryCard.ServiceEngineer = value, () => equipmentHistoryCard.ServiceEngineer);
            AddDateField(builder, 11, "Extra Date1", "ExtraDate1", equipmentHistoryCard.ExtraDate1,
                value => equipmentHistoryCard.ExtraDate1 = value, () => equipmentHistoryCard.ExtraDate1);
            AddDateField(builder, 12, "Extra Date", "ExtraDate", equipmentHistoryCard.ExtraDate,
                value => equipmentHistoryCard.ExtraDate = value, () => equipmentHistoryCard.ExtraDate);
            AddTextField(builder, 13, "Remarks", "Remarks", null, equipmentHistoryCard.Remarks,
                value => equipmentHistoryCard.Remarks = value, () => equipmentHistoryCard.Remarks);
            AddTextField(builder, 14, "Created By", "CreatedBy", 100L, equipmentHistoryCard.CreatedBy,
                value => equipmentHistoryCard.CreatedBy = value, () => equipmentHistoryCard.CreatedBy);
            AddDateField(builder, 15, "Activity Date", "ActivityDate", equipmentHistoryCard.ActivityDate,
                value => equipmentHistoryCard.ActivityDate = value, () => equipmentHistoryCard.ActivityDate);
            AddTextField(builder, 16, "Modified By", "ModifiedBy", 100L, equipmentHistoryCard.ModifiedBy,
                value => equipmentHistoryCard.ModifiedBy = value, () => equipmentHistoryCard.ModifiedBy);
            AddDateField(builder, 17, "Modified At", "ModifiedAt", equipmentHistoryCard.ModifiedAt,
                value => equipmentHistoryCard.ModifiedAt = value, () => equipmentHistoryCard.ModifiedAt);
        }

        /// <summary>
        /// OpenRegion gives this field a private sequence space, which is what makes calling this
        /// helper many times safe. For example, maxLength 250L adds MaxLength 250 to the text box.
        /// Null skips that parameter, leaving a gap at sequence 7, which is fine because the
        /// numbers only have to be in order, not gap-free.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string text, string name, long? maxLength,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(4);
                field.AddComponentParameter(5, "Style", "display: block; width: 100%");
                field.AddComponentParameter(6, "Name", name);
                if (maxLength.HasValue)
                {
                    field.AddComponentParameter(7, "MaxLength", maxLength);
                }
                field.AddComponentParameter(8, "Value", value);
                // After the setter runs, the component re-renders, and the next render passes the
                // new value back in as Value, so the box and the record stay in step.
                field.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                // The expression tells the input which model property it edits, which form
                // validation uses to link messages to this field.
                field.AddComponentParameter(10, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Works like AddTextField but renders a nullable date picker and has no length limit;
        /// sequence numbers 5 to 10 are used in order with no gap.
        /// </summary>
        private void AddDateField(RenderTreeBuilder builder, int sequence, string text, string name,
            DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDatePicker<DateTime?>>(4);
                // Shows and parses dates as two-digit day, two-digit month and four-digit year,
                // separated by slashes.
                field.AddComponentParameter(5, "DateFormat", "dd/MM/yyyy");
                field.AddComponentParameter(6, "Style", "display: block; width: 100%");
                field.AddComponentParameter(7, "Name", name);
                // The nullable date is boxed to object; an unset date goes in as null, so the
                // picker starts empty.
                field.AddComponentParameter(8, "Value", (object)value);
                field.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
                field.AddComponentParameter(10, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Save has no Click handler: its Submit button type makes the enclosing form submit and
        /// call FormSubmit. Cancel has its own Click callback and does not submit the form.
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
    }
}
