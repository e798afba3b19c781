/*
 * Shows an edit form for one inventory usage record, built in code with RenderTreeBuilder and
 * Radzen components, and saves it with a stock recalculation. OnInitializedAsync loads the record
 * for UsageId and remembers its item code. BuildRenderTree nests BuildColumnContent,
 * BuildFormContent, BuildFormFields and BuildFormButtons, and AddFormField wraps editors made by
 * TextBoxEditor, NumericEditor and DatePickerEditor. Every editor reads and writes the shared
 * inventoryUsage field directly. FormSubmit persists the edits and closes the dialog with the
 * record, while Cancel closes it with null.
 */
using System.Linq.Expressions;
using BriviTro.Components;
using BriviTro.Data;
using BriviTro.Models.AOL_Inventory;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using BriviTro.Services;

namespace BriviTro.Components.Pages
{
	/// <summary>
	/// With no policy or role named, the default authorization policy decides who may open this
	/// route.
	/// </summary>
	[Authorize]
    [Route("/edit-inventory-usage")]
    public class EditInventoryUsage : ComponentBase
    {
        /// <summary>
        /// Shared by every editor so each one fills the full width of its form field.
        /// </summary>
        private const string FieldStyle = "display: block; width: 100%";
        /// <summary>
        /// Day, then month, then four-digit year, used by all three date pickers.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy";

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
        
        public AOL_InventoryService LANRAVEX_InventoryService { get; set; }

        [Inject]
        protected InventorySyncService InventorySyncService { get; set; }

        /// <summary>
        /// The route template has no segment for this value, so it is set only when a caller
        /// supplies it as a component parameter. Otherwise it stays 0.
        /// </summary>
        [Parameter]
        public int UsageId { get; set; }
        /// <summary>
        /// Bound to the danger alert's Visible parameter. It is set to true only when saving or
        /// recalculation throws.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The record being edited. The editors' setters change its properties in place, and while
        /// it is null the form is hidden.
        /// </summary>
        protected InventoryUsage inventoryUsage;
        /// <summary>
        /// Captured at load time so FormSubmit can tell whether the user moved the usage to a
        /// different item.
        /// </summary>
        private string originalItemCode;

        protected override async Task OnInitializedAsync()
        {
            inventoryUsage = await LANRAVEX_InventoryService.GetInventoryUsageByUsageId(UsageId);
            // The null-conditional keeps this step from throwing when no record matches UsageId.
            // originalItemCode then stays null.
            originalItemCode = inventoryUsage?.ItemCode;
        }
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Saves first, then recalculates stock for the current item code, then for the old one if
        /// it changed. For example, editing item A to item B recalculates B and then A, so both
        /// items reflect the move. Any exception in these calls shows the alert and leaves the
        /// dialog open. This also happens when the update itself already succeeded and only a
        /// recalculation failed.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await LANRAVEX_InventoryService.UpdateInventoryUsage(UsageId, inventoryUsage);
                await InventorySyncService.RecalculateItemStock(inventoryUsage.ItemCode);
                // Skipped when nothing was loaded or the code is unchanged, which avoids
                // recalculating the same item twice.
                if (originalItemCode != null && originalItemCode != inventoryUsage.ItemCode)
                {
                    await InventorySyncService.RecalculateItemStock(originalItemCode);
                }
                // Hands the edited record back to whoever opened the dialog.
                DialogService.Close(inventoryUsage);
            }
            catch (Exception)
            {
                // The exception is discarded. The alert appears when the component re-renders
                // after this handler completes.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Null tells the opener nothing was saved. Edits already typed into the fields remain
            // only on the in-memory object.
            DialogService.Close(null);
        }

        /// <summary>
        /// Sequence numbers are fixed literals within each builder, so Blazor's diffing matches the
        /// same frames on every render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Edit InventoryUsage")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            // A size of 12 makes the column span the full grid width from the medium breakpoint
            // upward.
            builder.AddComponentParameter(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumnContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Puts the error alert above the form so it shows over the fields whenever errorVisible is
        /// true.
        /// </summary>
        private void BuildColumnContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddComponentParameter(1, "Shade", Shade.Lighter);
            builder.AddComponentParameter(2, "Variant", Variant.Flat);
            builder.AddComponentParameter(3, "Size", AlertSize.Small);
            builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
            builder.AddComponentParameter(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save InventoryUsage")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<InventoryUsage>>(7);
            builder.AddComponentParameter(8, "Data", inventoryUsage);
            // Hides the form entirely when OnInitializedAsync found no record.
            builder.AddComponentParameter(9, "Visible", inventoryUsage != null);
            // The record passed to Submit is ignored, because FormSubmit works on the
            // inventoryUsage field itself.
            builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<InventoryUsage>(this, FormSubmit));
            // The EditContext the form supplies is not used. Each render simply returns
            // BuildFormContent.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        /// <summary>
        /// Fields go in one vertical stack, and the buttons go in a second, horizontal stack
        /// aligned to the right.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildFormFields);
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(2);
            builder.AddComponentParameter(3, "Style", "margin-top:1rem;");
            builder.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(5, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(6, "JustifyContent", JustifyContent.End);
            builder.AddComponentParameter(7, "Gap", "0.5rem");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildFormButtons);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each call gets its own outer sequence number, from 0 to 18. Only Item Code and Usage
        /// Date pass a validator name, and that name must equal the editor's Name for
        /// RadzenRequiredValidator to find the component. The max lengths given to text boxes
        /// differ per field.
        /// </summary>
        private void BuildFormFields(RenderTreeBuilder builder)
        {
            AddFormField(builder, 0, "Item Code",
                TextBoxEditor("ItemCode", 100, () => inventoryUsage.ItemCode, value => inventoryUsage.ItemCode = value, () => inventoryUsage.ItemCode),
                "ItemCode");
            // Usage Date uses non-nullable DateTime, unlike the nullable Created On and Updated On
            // pickers below.
            AddFormField(builder, 1, "Usage Date",
                DatePickerEditor<DateTime>("UsageDate", () => inventoryUsage.UsageDate, value => inventoryUsage.UsageDate = value, () => inventoryUsage.UsageDate),
                "UsageDate");
            AddFormField(builder, 2, "Usage Type",
                TextBoxEditor("UsageType", 50, () => inventoryUsage.UsageType, value => inventoryUsage.UsageType = value, () => inventoryUsage.UsageType));
            AddFormField(builder, 3, "Quantity Used",
                NumericEditor("QuantityUsed", () => inventoryUsage.QuantityUsed, value => inventoryUsage.QuantityUsed = value, () => inventoryUsage.QuantityUsed));
            AddFormField(builder, 4, "Uom",
                TextBoxEditor("Uom", 50, () => inventoryUsage.Uom, value => inventoryUsage.Uom = value, () => inventoryUsage.Uom));
            AddFormField(builder, 5, "Unit Cost",
                NumericEditor("UnitCost", () => inventoryUsage.UnitCost, value => inventoryUsage.UnitCost = value, () => inventoryUsage.UnitCost));
            AddFormField(builder, 6, "From Location",
                TextBoxEditor("FromLocation", 255, () => inventoryUsage.FromLocation, value => inventoryUsage.FromLocation = value, () => inventoryUsage.FromLocation));
            AddFormField(builder, 7, "To Location",
                TextBoxEditor("ToLocation", 255, () => inventoryUsage.ToLocation, value => inventoryUsage.ToLocation = value, () => inventoryUsage.ToLocation));
            AddFormField(builder, 8, "Reference Doc No",
                TextBoxEditor("ReferenceDocNo", 100, () => inventoryUsage.ReferenceDocNo, value => inventoryUsage.ReferenceDocNo = value, () => inventoryUsage.ReferenceDocNo));
            AddFormField(builder, 9, "Used By",
                TextBoxEditor("UsedBy", 100, () => inventoryUsage.UsedBy, value => inventoryUsage.UsedBy = value, () => inventoryUsage.UsedBy));
            AddFormField(builder, 10, "Approved By",
                TextBoxEditor("ApprovedBy", 100, () => inventoryUsage.ApprovedBy, value => inventoryUsage.ApprovedBy = value, () => inventoryUsage.ApprovedBy));
            AddFormField(builder, 11, "Remarks",
                TextBoxEditor("Remarks", 500, () => inventoryUsage.Remarks, value => inventoryUsage.Remarks = value, () => inventoryUsage.Remarks));
            AddFormField(builder, 12, "Custom Field1",
                TextBoxEditor("CustomField1", 255, () => inventoryUsage.CustomField1, value => inventoryUsage.CustomField1 = value, () => inventoryUsage.CustomField1));
            AddFormField(builder, 13, "Custom Field2",
                TextBoxEditor("CustomField2", 255, () => inventoryUsage.CustomField2, value => inventoryUsage.CustomField2 = value, () => inventoryUsage.CustomField2));
            AddFormField(builder, 14, "Custom Field3",
                TextBoxEditor("CustomField3", 255, () => inventoryUsage.CustomField3, value => inventoryUsage.CustomField3 = value, () => inventoryUsage.CustomField3));
            AddFormField(builder, 15, "Custom Field4",
                TextBoxEditor("CustomField4", 255, () => inventoryUsage.CustomField4, value => inventoryUsage.CustomField4 = value, () => inventoryUsage.CustomField4));
            AddFormField(builder, 16, "Custom Field5",
                TextBoxEditor("CustomField5", 255, () => inventoryUsage.CustomField5, value => inventoryUsage.CustomField5 = value, () => inventoryUsage.CustomField5));
            // The audit timestamps are shown as ordinary editable pickers. They carry no
            // validator, so they may be left empty.
            AddFormField(builder, 17, "Created On",
                DatePickerEditor<DateTime?>("CreatedOn", () => inventoryUsage.CreatedOn, value => inventoryUsage.CreatedOn = value, () => inventoryUsage.CreatedOn));
            AddFormField(builder, 18, "Updated On",
                DatePickerEditor<DateTime?>("UpdatedOn", () => inventoryUsage.UpdatedOn, value => inventoryUsage.UpdatedOn = value, () => inventoryUsage.UpdatedOn));
        }

        /// <summary>
        /// Save is a submit button, so clicking it runs the form's validation and then its Submit
        /// callback. Cancel is a plain button wired to CancelButtonClick.
        /// </summary>
        private void BuildFormButtons(RenderTreeBuilder builder)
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
        /// The region scopes the inner sequence numbers 0 to 4, so every field can reuse them
        /// without clashing with its siblings. When requiredComponent is null, no Helper is added.
        /// Passing "ItemCode" adds a validator whose message reads "ItemCode is required".
        /// </summary>
        private static void AddFormField(RenderTreeBuilder builder, int sequence, string label, RenderFragment editor, string requiredComponent = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", label);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", editor);
            if (requiredComponent != null)
            {
                builder.AddAttribute(4, "Helper", (RenderFragment)(helper =>
                {
                    helper.OpenComponent<RadzenRequiredValidator>(0);
                    helper.AddComponentParameter(1, "Component", requiredComponent);
                    helper.AddComponentParameter(2, "Text", $"{requiredComponent} is required");
                    helper.CloseComponent();
                }));
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment that calls getValue at render time, so each render shows the
        /// property's current value. setValue is wrapped in an EventCallback, so a change
        /// re-renders this component. valueExpression identifies the bound property to the form's
        /// validation.
        /// </summary>
        private RenderFragment TextBoxEditor(string name, long maxLength, Func<string> getValue, Action<string> setValue, Expression<Func<string>> valueExpression) => editor =>
        {
            editor.OpenComponent<RadzenTextBox>(0);
            editor.AddComponentParameter(1, "Style", FieldStyle);
            editor.AddComponentParameter(2, "Name", name);
            // Cast to a nullable long before being passed as the MaxLength parameter.
            editor.AddComponentParameter(3, "MaxLength", (long?)maxLength);
            editor.AddComponentParameter(4, "Value", getValue());
            editor.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            editor.AddComponentParameter(6, "ValueExpression", valueExpression);
            editor.CloseComponent();
        };

        /// <summary>
        /// Works on decimal? so the bound Quantity Used and Unit Cost properties can also hold no
        /// value.
        /// </summary>
        private RenderFragment NumericEditor(string name, Func<decimal?> getValue, Action<decimal?> setValue, Expression<Func<decimal?>> valueExpression) => editor =>
        {
            editor.OpenComponent<RadzenNumeric<decimal?>>(0);
            editor.AddComponentParameter(1, "Style", FieldStyle);
            editor.AddComponentParameter(2, "Name", name);
            editor.AddComponentParameter(3, "Value", getValue());
            editor.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, setValue));
            editor.AddComponentParameter(5, "ValueExpression", valueExpression);
            editor.CloseComponent();
        };

        /// <summary>
        /// Generic so one builder serves both the DateTime and the DateTime? properties.
        /// </summary>
        private RenderFragment DatePickerEditor<TValue>(string name, Func<TValue> getValue, Action<TValue> setValue, Expression<Func<TValue>> valueExpression) => editor =>
        {
            editor.OpenComponent<RadzenDatePicker<TValue>>(0);
            editor.AddComponentParameter(1, "DateFormat", DateFormat);
            editor.AddComponentParameter(2, "Style", FieldStyle);
            editor.AddComponentParameter(3, "Name", name);
            // The cast to object selects the AddComponentParameter overload that accepts any value
            // type.
            editor.AddComponentParameter(4, "Value", (object)getValue());
            editor.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            editor.AddComponentParameter(6, "ValueExpression", valueExpression);
            editor.CloseComponent();
        };
    }
}
