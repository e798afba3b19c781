/*
 * A Blazor component, built in C# rather than markup, that edits one ItemCodeMaster record and
 * works as a dialog. OnInitializedAsync loads the record by Id. BuildRenderTree then nests
 * rendering through BuildColumn, BuildForm, BuildFields and BuildButtons, and the Add*Field
 * helpers each wrap one input in a labelled form field. Every input writes straight into the
 * shared itemCodeMaster instance. FormSubmit sends that instance to UpdateItemCodeMaster and
 * closes the dialog with it. A failed save instead turns on the error alert through errorVisible.
 */
using BriviTro.Models.AOL_Inventory;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Graph.Models.TermStore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;
using System.Security.Claims;
using static System.Runtime.InteropServices.JavaScript.JSType;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/edit-item-code-master")]
    public class EditItemCodeMaster : ComponentBase
    {
        /// <summary>
        /// Inline CSS shared by every text, numeric and date input, so each one takes the full
        /// width of its form field.
        /// </summary>
        private const string FieldStyle = "display: block; width: 100%";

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
        /// Service that both loads the record in OnInitializedAsync and saves it in FormSubmit.
        /// </summary>
        [Inject]
        public AOL_InventoryService LANRAVEX_InventoryService { get; set; }

        /// <summary>
        /// Key of the record to edit, used for both the load and the update. The route has no
        /// segment for it, so it is set only by whoever opens the component with parameters;
        /// otherwise it keeps the int default of 0.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        /// <summary>
        /// Runs once before the first completed render. Until the await finishes, itemCodeMaster is
        /// null and the form stays hidden.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            itemCodeMaster = await LANRAVEX_InventoryService.GetItemCodeMasterById(Id);
        }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Set only by FormSubmit when the update throws. It is passed as the alert's Visible
        /// parameter, so the message shows on the next render.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Null until loaded. The form edits this one instance in place, and the same object is
        /// sent to the update and returned as the dialog result.
        /// </summary>
        protected ItemCodeMaster itemCodeMaster;

        /// <summary>
        /// Runs as the form's Submit callback. On success it closes the dialog with the edited
        /// record; any exception is swallowed and shown only through the alert.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await LANRAVEX_InventoryService.UpdateItemCodeMaster(Id, itemCodeMaster);
                DialogService.Close(itemCodeMaster);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Null as the dialog result tells the caller nothing was saved, unlike the record
            // passed back after a successful save.
            DialogService.Close(null);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sets the browser tab title. It uses its own sequence numbers inside the lambda
            // because each RenderFragment is a separate frame scope.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Edit ItemCodeMaster")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            // The whole form occupies all 12 columns of the Radzen grid from the medium breakpoint
            // up.
            builder.AddComponentParameter(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumn);
            builder.CloseComponent();
        }

        private void BuildColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            // Reads errorVisible each render, so the alert appears once FormSubmit has set the
            // flag and the component re-renders.
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save ItemCodeMaster")));
            builder.CloseComponent();

            // The template form binds to itemCodeMaster. Its EditContext drives the validators
            // attached to the fields and decides when Submit fires.
            builder.OpenComponent<RadzenTemplateForm<ItemCodeMaster>>(7);
            builder.AddComponentParameter(8, "Data", itemCodeMaster);
            // Hides the form while itemCodeMaster is still null, before the record has loaded.
            builder.AddComponentParameter(9, "Visible", itemCodeMaster != null);
            // Wraps FormSubmit as the callback; the ItemCodeMaster argument the form passes is
            // ignored because FormSubmit uses the field.
            builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<ItemCodeMaster>(this, FormSubmit));
            // The EditContext argument is not used; the lambda just returns BuildForm as the
            // form's content.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out two stacks: the fields, then a right-aligned horizontal row holding the Save
        /// and Cancel buttons.
        /// </summary>
        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildFields);
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(2);
            builder.AddComponentParameter(3, "Style", "margin-top:1rem;");
            builder.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(5, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(6, "JustifyContent", JustifyContent.End);
            builder.AddComponentParameter(7, "Gap", "0.5rem");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildButtons);
            builder.CloseComponent();
        }

        private void BuildFields(RenderTreeBuilder builder)
        {
            // Each field gets a base sequence 10 apart because AddFormField uses up to five
            // numbers from its base. For example, Item Code at 0 uses 0 to 4 with its required
            // validator, and Item Name at 10 uses 10 to 13. Spacing them this way keeps every call
            // site's numbers distinct and stable for Blazor's diffing. Item Code is the only field
            // given requiredText, so it alone gets a required validator.
            AddTextField(builder, 0, "Item Code", "ItemCode", 100, itemCodeMaster.ItemCode, value => itemCodeMaster.ItemCode = value, () => itemCodeMaster.ItemCode, "ItemCode is required");
            AddTextField(builder, 10, "Item Name", "ItemName", 255, itemCodeMaster.ItemName, value => itemCodeMaster.ItemName = value, () => itemCodeMaster.ItemName);
            AddTextField(builder, 20, "Category", "Category", 100, itemCodeMaster.Category, value => itemCodeMaster.Category = value, () => itemCodeMaster.Category);
            AddTextField(builder, 30, "Sub Category", "SubCategory", 100, itemCodeMaster.SubCategory, value => itemCodeMaster.SubCategory = value, () => itemCodeMaster.SubCategory);
            AddTextField(builder, 40, "Warehouse Location", "WarehouseLocation", 255, itemCodeMaster.WarehouseLocation, value => itemCodeMaster.WarehouseLocation = value, () => itemCodeMaster.WarehouseLocation);
            AddTextField(builder, 50, "Make", "Make", 255, itemCodeMaster.Make, value => itemCodeMaster.Make = value, () => itemCodeMaster.Make);
            AddTextField(builder, 60, "Model Number", "ModelNumber", 100, itemCodeMaster.ModelNumber, value => itemCodeMaster.ModelNumber = value, () => itemCodeMaster.ModelNumber);
            // Passing null for maxLength leaves the MaxLength parameter unset, so Specification
            // has no length limit on the text box.
            AddTextField(builder, 70, "Specification", "Specification", null, itemCodeMaster.Specification, value => itemCodeMaster.Specification = value, () => itemCodeMaster.Specification);
            AddTextField(builder, 80, "Uom", "Uom", 50, itemCodeMaster.Uom, value => itemCodeMaster.Uom = value, () => itemCodeMaster.Uom);
            AddTextField(builder, 90, "Vendor", "Vendor", 255, itemCodeMaster.Vendor, value => itemCodeMaster.Vendor = value, () => itemCodeMaster.Vendor);
            // TValue for each numeric field is inferred from the property type through the setter
            // and expression lambdas.
            AddNumericField(builder, 100, "Min Stock", "MinStock", itemCodeMaster.MinStock, value => itemCodeMaster.MinStock = value, () => itemCodeMaster.MinStock);
            AddNumericField(builder, 110, "Max Stock", "MaxStock", itemCodeMaster.MaxStock, value => itemCodeMaster.MaxStock = value, () => itemCodeMaster.MaxStock);
            AddNumericField(builder, 120, "Reorder Level", "ReorderLevel", itemCodeMaster.ReorderLevel, value => itemCodeMaster.ReorderLevel = value, () => itemCodeMaster.ReorderLevel);
            AddNumericField(builder, 130, "Reorder Quantity", "ReorderQuantity", itemCodeMaster.ReorderQuantity, value => itemCodeMaster.ReorderQuantity = value, () => itemCodeMaster.ReorderQuantity);
            AddNumericField(builder, 140, "Stock Quantity", "StockQuantity", itemCodeMaster.StockQuantity, value => itemCodeMaster.StockQuantity = value, () => itemCodeMaster.StockQuantity);
            AddNumericField(builder, 150, "Cost Price", "CostPrice", itemCodeMaster.CostPrice, value => itemCodeMaster.CostPrice = value, () => itemCodeMaster.CostPrice);
            AddNumericField(builder, 160, "Selling Price", "SellingPrice", itemCodeMaster.SellingPrice, value => itemCodeMaster.SellingPrice = value, () => itemCodeMaster.SellingPrice);
            AddTextField(builder, 170, "Service Life", "ServiceLife", 50, itemCodeMaster.ServiceLife, value => itemCodeMaster.ServiceLife = value, () => itemCodeMaster.ServiceLife);
            AddTextField(builder, 180, "Warranty Period", "WarrantyPeriod", 50, itemCodeMaster.WarrantyPeriod, value => itemCodeMaster.WarrantyPeriod = value, () => itemCodeMaster.WarrantyPeriod);
            AddTextField(builder, 190, "Criticality", "Criticality", 50, itemCodeMaster.Criticality, value => itemCodeMaster.Criticality = value, () => itemCodeMaster.Criticality);
            AddTextField(builder, 200, "Barcode", "Barcode", 100, itemCodeMaster.Barcode, value => itemCodeMaster.Barcode = value, () => itemCodeMaster.Barcode);
            AddTextField(builder, 210, "Qr Code", "QrCode", 255, itemCodeMaster.QrCode, value => itemCodeMaster.QrCode = value, () => itemCodeMaster.QrCode);
            AddTextField(builder, 220, "Item Status", "ItemStatus", 50, itemCodeMaster.ItemStatus, value => itemCodeMaster.ItemStatus = value, () => itemCodeMaster.ItemStatus);
            AddDateField(builder, 230, "Expiry Date", "ExpiryDate", itemCodeMaster.ExpiryDate, value => itemCodeMaster.ExpiryDate = value, () => itemCodeMaster.ExpiryDate);
            // Is Active is bound as a string with a text box, matching the string type that
            // AddTextField requires.
            AddTextField(builder, 240, "Is Active", "IsActive", 50, itemCodeMaster.IsActive, value => itemCodeMaster.IsActive = value, () => itemCodeMaster.IsActive);
            AddTextField(builder, 250, "Custom Field1", "CustomField1", 255, itemCodeMaster.CustomField1, value => itemCodeMaster.CustomField1 = value, () => itemCodeMaster.CustomField1);
            AddTextField(builder, 260, "Custom Field2", "CustomField2", 255, itemCodeMaster.CustomField2, value => itemCodeMaster.CustomField2 = value, () => itemCodeMaster.CustomField2);
            AddTextField(builder, 270, "Custom Field3", "CustomField3", 255, itemCodeMaster.CustomField3, value => itemCodeMaster.CustomField3 = value, () => itemCodeMaster.CustomField3);
            AddTextField(builder, 280, "Custom Field4", "CustomField4", 255, itemCodeMaster.CustomField4, value => itemCodeMaster.CustomField4 = value, () => itemCodeMaster.CustomField4);
            AddTextField(builder, 290, "Custom Field5", "CustomField5", 255, itemCodeMaster.CustomField5, value => itemCodeMaster.CustomField5 = value, () => itemCodeMaster.CustomField5);
            AddTextField(builder, 300, "Plant", "Plant", 100, itemCodeMaster.Plant, value => itemCodeMaster.Plant = value, () => itemCodeMaster.Plant);
            AddTextField(builder, 310, "Department", "Department", 100, itemCodeMaster.Department, value => itemCodeMaster.Department = value, () => itemCodeMaster.Department);
            AddTextField(builder, 320, "Last Po", "LastPo", 100, itemCodeMaster.LastPo, value => itemCodeMaster.LastPo = value, () => itemCodeMaster.LastPo);
            AddTextField(builder, 330, "Remarks", "Remarks", 500, itemCodeMaster.Remarks, value => itemCodeMaster.Remarks = value, () => itemCodeMaster.Remarks);
            // Created At and Updated At are ordinary editable date pickers, and whatever the user
            // picks is sent in the update.
            AddDateField(builder, 340, "Created At", "CreatedAt", itemCodeMaster.CreatedAt, value => itemCodeMaster.CreatedAt = value, () => itemCodeMaster.CreatedAt);
            AddDateField(builder, 350, "Updated At", "UpdatedAt", itemCodeMaster.UpdatedAt, value => itemCodeMaster.UpdatedAt = value, () => itemCodeMaster.UpdatedAt);
        }

        private void BuildButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenButton>(0);
            builder.AddComponentParameter(1, "ButtonStyle", ButtonStyle.Primary);
            // Submit type makes this button submit the template form, which leads to FormSubmit;
            // it has no Click handler of its own.
            builder.AddComponentParameter(2, "ButtonType", ButtonType.Submit);
            builder.AddComponentParameter(3, "Icon", "save");
            builder.AddComponentParameter(4, "Text", "Save");
            builder.AddComponentParameter(5, "Variant", Variant.Flat);
            builder.CloseComponent();

            builder.OpenComponent<RadzenButton>(6);
            builder.AddComponentParameter(7, "ButtonStyle", ButtonStyle.Light);
            builder.AddComponentParameter(8, "Text", "Cancel");
            builder.AddComponentParameter(9, "Variant", Variant.Flat);
            // Cancel is a plain button with a Click handler, so it closes the dialog without
            // submitting or validating the form.
            builder.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps an input fragment in a RadzenFormField labelled with label. The caller's base
        /// sequence must leave room for sequence through sequence+4.
        /// </summary>
        private void AddFormField(RenderTreeBuilder builder, int sequence, string label, RenderFragment input, RenderFragment helper = null)
        {
            builder.OpenComponent<RadzenFormField>(sequence);
            builder.AddComponentParameter(sequence + 1, "Text", label);
            builder.AddComponentParameter(sequence + 2, "Variant", Variant.Text);
            builder.AddAttribute(sequence + 3, "ChildContent", input);
            // Helper is attached only when supplied, so fields without validation leave sequence+4
            // unused. That gap is allowed because sequence numbers need only be fixed and
            // increasing, not contiguous.
            if (helper != null)
            {
                builder.AddAttribute(sequence + 4, "Helper", helper);
            }
            builder.CloseComponent();
        }

        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string name, long? maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression, string requiredText = null)
        {
            RenderFragment helper = null;
            if (requiredText != null)
            {
                // Builds the validator lazily as a fragment that captures name and requiredText.
                // Its Component value must match the text box's Name parameter for the validator
                // to find the input.
                helper = validator =>
                {
                    validator.OpenComponent<RadzenRequiredValidator>(0);
                    validator.AddComponentParameter(1, "Component", name);
                    validator.AddComponentParameter(2, "Text", requiredText);
                    validator.CloseComponent();
                };
            }

            AddFormField(builder, sequence, label, input =>
            {
                input.OpenComponent<RadzenTextBox>(0);
                input.AddComponentParameter(1, "Style", FieldStyle);
                input.AddComponentParameter(2, "Name", name);
                // Sequence 3 is skipped when no limit is given, which keeps the later parameters
                // on fixed numbers whether or not MaxLength is present.
                if (maxLength.HasValue)
                {
                    input.AddComponentParameter(3, "MaxLength", maxLength);
                }
                // value was read from the model when BuildFields ran, so each re-render shows the
                // current property value.
                input.AddComponentParameter(4, "Value", value);
                // setValue writes the typed text back into itemCodeMaster. Creating the callback
                // with this as receiver makes the component re-render after the change.
                input.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                // The expression names the model property for the EditContext, which validation
                // needs to tie messages and state to this field.
                input.AddComponentParameter(6, "ValueExpression", valueExpression);
                input.CloseComponent();
            }, helper);
        }

        private void AddNumericField<TValue>(RenderTreeBuilder builder, int sequence, string label, string name, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            AddFormField(builder, sequence, label, input =>
            {
                // Same binding pattern as the text field, without a length limit or a validator
                // option.
                input.OpenComponent<RadzenNumeric<TValue>>(0);
                input.AddComponentParameter(1, "Style", FieldStyle);
                input.AddComponentParameter(2, "Name", name);
                input.AddComponentParameter(3, "Value", value);
                input.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
                input.AddComponentParameter(5, "ValueExpression", valueExpression);
                input.CloseComponent();
            });
        }

        private void AddDateField(RenderTreeBuilder builder, int sequence, string label, string name, DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
        {
            AddFormField(builder, sequence, label, input =>
            {
                input.OpenComponent<RadzenDatePicker<DateTime?>>(0);
                // Shows and parses dates as day, then month, then four-digit year, separated by
                // slashes.
                input.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy");
                input.AddComponentParameter(2, "Style", FieldStyle);
                input.AddComponentParameter(3, "Name", name);
                input.AddComponentParameter(4, "Value", value);
                input.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
                input.AddComponentParameter(6, "ValueExpression", valueExpression);
                input.CloseComponent();
            });
        }
    }
}
