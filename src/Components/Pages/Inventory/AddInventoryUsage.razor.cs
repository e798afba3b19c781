/*
 * Provides an authorized form for recording one inventory usage entry and saving it through the
 * inventory service. On start it loads the item master list and stamps the usage date with the
 * current time. Choosing an item copies that item's unit of measure and cost price into the
 * record. Editing quantity or unit cost recomputes the total cost. On submit the record is created
 * and then stock for its item code is recalculated; the dialog closes with the saved record, or an
 * error alert is shown if either step throws.
 */
using BriviTro.Models.AOL_Inventory;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// The component is built directly from a hand-written render tree rather than Razor markup.
    /// Every input writes straight into the single InventoryUsage instance held in the
    /// inventoryUsage field.
    /// </summary>
    [Authorize]
    [Route("/add-inventory-usage")]
    public class AddInventoryUsage : ComponentBase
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
        /// Loads the item master list and persists the new usage record.
        /// </summary>
        [Inject]
        public AOL_InventoryService LANRAVEX_InventoryService { get; set; }

        /// <summary>
        /// Called after a successful create so that stock for the affected item reflects this
        /// usage.
        /// </summary>
        [Inject]
        protected Services.InventorySyncService InventorySyncService { get; set; }

        /// <summary>
        /// Drives the danger alert's Visible attribute. It is set only in FormSubmit's catch block
        /// and is never reset, so the alert stays visible for the rest of the dialog's life once a
        /// save fails.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The record every input binds to. BuildRenderTree shows the form only while this is
        /// non-null, and it is assigned at the start of OnInitializedAsync.
        /// </summary>
        protected InventoryUsage inventoryUsage;

        protected override async Task OnInitializedAsync()
        {
            // Created before the awaited service call, so a render that happens during the await
            // already has a record to bind to.
            inventoryUsage = new InventoryUsage();

            // A new Query with no criteria is passed. The results fill both the Item Code dropdown
            // and the lookup in OnItemCodeChange.
            var itemCodeMastersResult = await LANRAVEX_InventoryService.GetItemCodeMasters(new Query());
            itemList = itemCodeMastersResult.ToList();
            
            // Auto-populate dates
            inventoryUsage.UsageDate = DateTime.Now;
        }
        /// <summary>
        /// Injected but not read by any code in this class.
        /// </summary>
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Registered as the template form's Submit callback, so it runs with the bound
        /// inventoryUsage instance.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // The record is created before stock is recalculated, so the recalculation can
                // include this usage. An exception from either call skips the dialog close and
                // falls through to the catch block.
                await LANRAVEX_InventoryService.CreateInventoryUsage(inventoryUsage);
                
                // Recalculate stock after usage change
                await InventorySyncService.RecalculateItemStock(inventoryUsage.ItemCode);

                // Returns the saved record to whoever opened the dialog. Cancel returns null,
                // which lets the caller tell the two outcomes apart.
                DialogService.Close(inventoryUsage);
            }
            catch (System.Exception)
            {
                // Swallows the exception. The dialog stays open with the user's input kept, and
                // the next render shows the alert.
                errorVisible = true;
            }
        }
        /// <summary>
        /// Filled once in OnInitializedAsync. It is empty until that load finishes, so selecting an
        /// item earlier finds no match.
        /// </summary>
        List<ItemCodeMaster> itemList = new List<ItemCodeMaster>();
        /// <summary>
        /// Receives the dropdown's selected ItemCode value as an object. The code itself is stored
        /// on the record by the dropdown's ValueChanged binding, not here.
        /// </summary>
        private void OnItemCodeChange(object value)
        {
            // Uses an exact, case-sensitive string match. A null selection becomes a null key,
            // which matches only an item whose code is null.
            var item = itemList.FirstOrDefault(x => x.ItemCode == value?.ToString());
            // With no matching item, the unit of measure, unit cost and total keep their current
            // values.
            if (item != null)
            {
                inventoryUsage.Uom = item.Uom;
                inventoryUsage.UnitCost = item.CostPrice;
               
                // Needed because assigning UnitCost here does not trigger OnUnitCostChange. For
                // example, quantity 4 and cost price 2.50 give a total of 10.00.
                CalculateTotal();
            }
        }

        /// <summary>
        /// Also sets QuantityUsed, even though the numeric's ValueChanged binding sets the same
        /// property. This ensures the total is computed from the new value.
        /// </summary>
        private void OnQuantityChange(decimal? value)
        {
            inventoryUsage.QuantityUsed = value;
            CalculateTotal();
        }

        private void OnUnitCostChange(decimal? value)
        {
            inventoryUsage.UnitCost = value;
            CalculateTotal();
        }

        /// <summary>
        /// Shared by the item, quantity and cost handlers. TotalCost has no input of its own, so
        /// these handlers are the only place it is set.
        /// </summary>
        private void CalculateTotal()
        {
            // A missing operand counts as zero. With quantity 3 and no unit cost, the total is 0.
            inventoryUsage.TotalCost = (inventoryUsage.QuantityUsed ?? 0) * (inventoryUsage.UnitCost ?? 0);
        }


        /// <summary>
        /// Closes the dialog with null so the caller sees that nothing was saved.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Renders the page title, then one column holding the error alert and the template form,
        /// in that order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add InventoryUsage")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            builder.AddAttribute(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(0);
                column.AddAttribute(1, "Shade", Shade.Lighter);
                column.AddAttribute(2, "Variant", Variant.Flat);
                column.AddAttribute(3, "Size", AlertSize.Small);
                column.AddAttribute(4, "AlertStyle", AlertStyle.Danger);
                // Read at render time, so the alert follows errorVisible whenever the component
                // re-renders.
                column.AddAttribute(5, "Visible", errorVisible);
                column.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save InventoryUsage")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<InventoryUsage>>(7);
                column.AddAttribute(8, "Data", inventoryUsage);
                // Hides the form until the record exists.
                column.AddAttribute(9, "Visible", inventoryUsage != null);
                column.AddAttribute(10, "Submit", EventCallback.Factory.Create<InventoryUsage>(this, FormSubmit));
                // Wraps RenderFormContent as a fragment and ignores the EditContext the form
                // supplies.
                column.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a vertical stack of fields followed by the Save and Cancel buttons. Save is a
        /// submit button, so it fires the enclosing form's Submit callback.
        /// </summary>
        private void RenderFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(fields =>
            {
                // The Item Code dropdown's Name must equal the validator's Component value,
                // because RadzenRequiredValidator finds its input by name.
                RenderFormField(fields, 0, "Item Code", true, dropDown =>
                {
                    dropDown.OpenComponent<RadzenDropDown<string>>(0);
                    dropDown.AddAttribute(1, "Data", itemList);
                    dropDown.AddAttribute(2, "TextProperty", "ItemCode");
                    dropDown.AddAttribute(3, "ValueProperty", "ItemCode");
                    dropDown.AddAttribute(4, "Name", "ItemCode");
                    dropDown.AddAttribute(5, "Style", "width:100%");
                    dropDown.AddAttribute(6, "Change", EventCallback.Factory.Create<object>(this, OnItemCodeChange));
                    dropDown.AddAttribute(7, "Value", inventoryUsage.ItemCode);
                    dropDown.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => inventoryUsage.ItemCode = value));
                    dropDown.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => inventoryUsage.ItemCode));
                    dropDown.CloseComponent();
                }, RequiredValidator("ItemCode", "ItemCode is required"));

                // This field is passed visible = false, so it is hidden yet still carries a
                // required validator. It is satisfied by the DateTime.Now value assigned during
                // initialization.
                RenderFormField(fields, 1, "Usage Date", false, picker =>
                {
                    picker.OpenComponent<RadzenDatePicker<DateTime>>(0);
                    picker.AddAttribute(1, "DateFormat", "dd/MM/yyyy");
                    picker.AddAttribute(2, "Style", "display: block; width: 100%");
                    picker.AddAttribute(3, "Name", "UsageDate");
                    picker.AddAttribute(4, "Value", inventoryUsage.UsageDate);
                    picker.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => inventoryUsage.UsageDate = value));
                    picker.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime>>)(() => inventoryUsage.UsageDate));
                    picker.CloseComponent();
                }, RequiredValidator("UsageDate", "UsageDate is required"));

                // The choices come from the type list defined at the end of the class.
                RenderFormField(fields, 2, "Usage Type", true, dropDown =>
                {
                    dropDown.OpenComponent<RadzenDropDown<string>>(0);
                    dropDown.AddAttribute(1, "Data", type);
                    dropDown.AddAttribute(2, "Style", "display: block; width: 100%");
                    dropDown.AddAttribute(3, "Name", "UsageType");
                    dropDown.AddAttribute(4, "MaxLength", "50");
                    dropDown.AddAttribute(5, "Value", inventoryUsage.UsageType);
                    dropDown.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => inventoryUsage.UsageType = value));
                    dropDown.AddAttribute(7, "ValueExpression", (Expression<Func<string>>)(() => inventoryUsage.UsageType));
                    dropDown.CloseComponent();
                });

                RenderFormField(fields, 3, "Quantity Used", true, numeric =>
                {
                    numeric.OpenComponent<RadzenNumeric<decimal?>>(0);
                    numeric.AddAttribute(1, "Change", EventCallback.Factory.Create<decimal?>(this, OnQuantityChange));
                    numeric.AddAttribute(2, "Value", inventoryUsage.QuantityUsed);
                    numeric.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => inventoryUsage.QuantityUsed = value));
                    numeric.AddAttribute(4, "ValueExpression", (Expression<Func<decimal?>>)(() => inventoryUsage.QuantityUsed));
                    numeric.CloseComponent();
                });

                // Usually filled in automatically from the selected item, but it can still be
                // overridden here by picking from the uoms list.
                RenderFormField(fields, 4, "Uom", true, dropDown =>
                {
                    dropDown.OpenComponent<RadzenDropDown<string>>(0);
                    dropDown.AddAttribute(1, "Data", uoms);
                    dropDown.AddAttribute(2, "Style", "display: block; width: 100%");
                    dropDown.AddAttribute(3, "Name", "Uom");
                    dropDown.AddAttribute(4, "MaxLength", "50");
                    dropDown.AddAttribute(5, "Value", inventoryUsage.Uom);
                    dropDown.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => inventoryUsage.Uom = value));
                    dropDown.AddAttribute(7, "ValueExpression", (Expression<Func<string>>)(() => inventoryUsage.Uom));
                    dropDown.CloseComponent();
                });

                RenderFormField(fields, 5, "Unit Cost", true, numeric =>
                {
                    numeric.OpenComponent<RadzenNumeric<decimal?>>(0);
                    numeric.AddAttribute(1, "Change", EventCallback.Factory.Create<decimal?>(this, OnUnitCostChange));
                    numeric.AddAttribute(2, "Value", inventoryUsage.UnitCost);
                    numeric.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => inventoryUsage.UnitCost = value));
                    numeric.AddAttribute(4, "ValueExpression", (Expression<Func<decimal?>>)(() => inventoryUsage.UnitCost));
                    numeric.CloseComponent();
                });

                // Each TextBox call captures the current property value at render time. Every
                // re-render builds the field again with the latest value.
                RenderFormField(fields, 6, "From Location", true,
                    TextBox("FromLocation", 255, inventoryUsage.FromLocation, value => inventoryUsage.FromLocation = value, () => inventoryUsage.FromLocation));
                RenderFormField(fields, 7, "To Location", true,
                    TextBox("ToLocation", 255, inventoryUsage.ToLocation, value => inventoryUsage.ToLocation = value, () => inventoryUsage.ToLocation));
                RenderFormField(fields, 8, "Reference Doc No", true,
                    TextBox("ReferenceDocNo", 100, inventoryUsage.ReferenceDocNo, value => inventoryUsage.ReferenceDocNo = value, () => inventoryUsage.ReferenceDocNo));
                RenderFormField(fields, 9, "Used By", true,
                    TextBox("UsedBy", 100, inventoryUsage.UsedBy, value => inventoryUsage.UsedBy = value, () => inventoryUsage.UsedBy));
                RenderFormField(fields, 10, "Approved By", false,
                    TextBox("ApprovedBy", 100, inventoryUsage.ApprovedBy, value => inventoryUsage.ApprovedBy = value, () => inventoryUsage.ApprovedBy));
                RenderFormField(fields, 11, "Remarks", true,
                    TextBox("Remarks", 500, inventoryUsage.Remarks, value => inventoryUsage.Remarks = value, () => inventoryUsage.Remarks));
                RenderFormField(fields, 12, "Custom Field1", false,
                    TextBox("CustomField1", 255, inventoryUsage.CustomField1, value => inventoryUsage.CustomField1 = value, () => inventoryUsage.CustomField1));
                RenderFormField(fields, 13, "Custom Field2", false,
                    TextBox("CustomField2", 255, inventoryUsage.CustomField2, value => inventoryUsage.CustomField2 = value, () => inventoryUsage.CustomField2));
                RenderFormField(fields, 14, "Custom Field3", false,
                    TextBox("CustomField3", 255, inventoryUsage.CustomField3, value => inventoryUsage.CustomField3 = value, () => inventoryUsage.CustomField3));
                RenderFormField(fields, 15, "Custom Field4", false,
                    TextBox("CustomField4", 255, inventoryUsage.CustomField4, value => inventoryUsage.CustomField4 = value, () => inventoryUsage.CustomField4));
                RenderFormField(fields, 16, "Custom Field5", false,
                    TextBox("CustomField5", 255, inventoryUsage.CustomField5, value => inventoryUsage.CustomField5 = value, () => inventoryUsage.CustomField5));

                // Created On and Updated On are hidden fields that the form never assigns. They
                // keep whatever value the record already holds.
                RenderFormField(fields, 17, "Created On", false, picker =>
                {
                    picker.OpenComponent<RadzenDatePicker<DateTime?>>(0);
                    picker.AddAttribute(1, "DateFormat", "dd/MM/yyyy");
                    picker.AddAttribute(2, "Style", "display: block; width: 100%");
                    picker.AddAttribute(3, "Name", "CreatedOn");
                    picker.AddAttribute(4, "Value", inventoryUsage.CreatedOn);
                    picker.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => inventoryUsage.CreatedOn = value));
                    picker.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime?>>)(() => inventoryUsage.CreatedOn));
                    picker.CloseComponent();
                });

                RenderFormField(fields, 18, "Updated On", false, picker =>
                {
                    picker.OpenComponent<RadzenDatePicker<DateTime?>>(0);
                    picker.AddAttribute(1, "DateFormat", "dd/MM/yyyy");
                    picker.AddAttribute(2, "Style", "display: block; width: 100%");
                    picker.AddAttribute(3, "Name", "UpdatedOn");
                    picker.AddAttribute(4, "Value", inventoryUsage.UpdatedOn);
                    picker.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => inventoryUsage.UpdatedOn = value));
                    picker.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime?>>)(() => inventoryUsage.UpdatedOn));
                    picker.CloseComponent();
                });
            }));
            builder.CloseComponent();

            // Region sequence numbers are separate from the field stack above, so this stack's
            // reuse of 2 onward does not clash.
            builder.OpenComponent<RadzenStack>(2);
            builder.AddAttribute(3, "Style", "margin-top:1rem;");
            builder.AddAttribute(4, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(5, "AlignItems", AlignItems.Center);
            builder.AddAttribute(6, "JustifyContent", JustifyContent.End);
            builder.AddAttribute(7, "Gap", "0.5rem");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<RadzenButton>(0);
                buttons.AddAttribute(1, "ButtonStyle", ButtonStyle.Primary);
                // A submit-type button with no click handler, so saving goes only through the
                // form's Submit callback.
                buttons.AddAttribute(2, "ButtonType", ButtonType.Submit);
                buttons.AddAttribute(3, "Icon", "save");
                buttons.AddAttribute(4, "Text", "Save");
                buttons.AddAttribute(5, "Variant", Variant.Flat);
                buttons.CloseComponent();

                buttons.OpenComponent<RadzenButton>(6);
                buttons.AddAttribute(7, "ButtonStyle", ButtonStyle.Light);
                buttons.AddAttribute(8, "Text", "Cancel");
                buttons.AddAttribute(9, "Variant", Variant.Flat);
                buttons.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each field is wrapped in its own render-tree region keyed by the sequence argument. This
        /// lets every input fragment start its own sequence numbers at 0 without colliding with the
        /// other fields.
        /// </summary>
        private static void RenderFormField(RenderTreeBuilder builder, int sequence, string text, bool visible, RenderFragment input, RenderFragment helper = null)
        {
            // Fields at positions 0 through 18 each open a separate region, so they must keep
            // distinct sequence values for the diff to stay stable.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "Visible", visible);
            builder.AddAttribute(4, "ChildContent", input);
            // The Helper attribute is left off when no helper is given, so the form field receives
            // nothing rather than null.
            if (helper != null)
            {
                builder.AddAttribute(5, "Helper", helper);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a full-width text box that binds one string property through the given setter and
        /// expression. The expression lets the form match validation messages to the field.
        /// </summary>
        private RenderFragment TextBox(string name, long? maxLength, string value, Action<string> setter, Expression<Func<string>> expression) => builder =>
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddAttribute(1, "Style", "display: block; width: 100%");
            builder.AddAttribute(2, "Name", name);
            builder.AddAttribute(3, "MaxLength", maxLength);
            // The value captured when the fragment was built, not a live read of the property.
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddAttribute(6, "ValueExpression", expression);
            builder.CloseComponent();
        };

        /// <summary>
        /// The returned fragment is passed to RenderFormField as the field's helper content.
        /// </summary>
        private static RenderFragment RequiredValidator(string component, string text) => builder =>
        {
            builder.OpenComponent<RadzenRequiredValidator>(0);
            // Names the input to validate by its Name attribute, not by a property path.
            builder.AddAttribute(1, "Component", component);
            builder.AddAttribute(2, "Text", text);
            builder.CloseComponent();
        };

        /// <summary>
        /// None of this class's rendered fields read this list.
        /// </summary>
        private List<string> categories = new()
        {
            "Electrical",
            "Mechanical",
            "Instrumentation",
            "Civil",
            "IT Equipment",
            "Consumables",
            "Spare Parts",
            "Safety",
            "Tools",
            "Others"
        };

        private List<string> subCategories = new()
        {
            "Motor",
            "Pump",
            "Valve",
            "Sensor",
            "Cable",
            "Switch",
            "Bearing",
            "Bolt & Nut",
            "Panel",
            "Computer Accessories",
            "PPE",
            "Others"
        };

        /// <summary>
        /// The choices offered by the Uom dropdown.
        /// </summary>
        private List<string> uoms = new()
        {
            "Nos",
            "Kg",
            "Gram",
            "Litre",
            "Meter",
            "Feet",
            "Box",
            "Pack",
            "Set",
            "Pair"
        };

        private List<string> locations = new()
        {
            "Main Store",
            "Electrical Store",
            "Mechanical Store",
            "Tool Room",
            "Production Floor",
            "Warehouse A",
            "Warehouse B",
            "Outdoor Yard",
            "Lab Store"
        };
        /// <summary>
        /// The Usage Type dropdown offers only these two values.
        /// </summary>
        private List<string> type = new()
        {
            "Used",
            "Transfer",
        };

    }
}
