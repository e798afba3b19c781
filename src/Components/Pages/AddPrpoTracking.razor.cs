/*
 * A Blazor page, reachable at /add-prpo-tracking and limited to authorized users, builds its form
 * for a new PrpoTracking record in C# through a RenderTreeBuilder instead of markup.
 * OnInitializedAsync creates an empty record. The nested builders (BuildRenderTree, BuildColumn,
 * BuildForm, BuildFields) then render a title, an error alert, a template form bound to that
 * record, and Save/Cancel buttons. Every input is produced by AddTextBox, AddNumeric or
 * AddDatePicker, each wrapped by AddFormField, and each input's change callback writes straight
 * back into the same record. Submitting hands the record to AOL_PRPOService.CreatePrpoTracking and
 * closes the dialog with it; a failure only shows the alert, and Cancel closes the dialog with
 * null.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BriviTro;
using BriviTro.Data;
using BriviTro.Models;
using BriviTro.Models.LANRAVEX_PRPO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen;
using Radzen.Blazor;
using Microsoft.JSInterop;
namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/add-prpo-tracking")]
    public class AddPrpoTracking : ComponentBase
    {
        /// <summary>
        /// Starts false and only FormSubmit sets it, to true when the create call throws;
        /// BuildColumn passes it as the alert's Visible flag, so the message appears on the render
        /// after a failed save.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The single record the whole form edits: every field's setter lambda assigns into it, and
        /// FormSubmit passes this same instance to the service and to the dialog result.
        /// </summary>
        protected BriviTro.Models.LANRAVEX_PRPO.PrpoTracking prpoTracking;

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
        public AOL_PRPOService AOL_PRPOService { get; set; }
        /// <summary>
        /// Has no await, so it finishes synchronously and the record exists before the first render
        /// reads its properties in BuildFields.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            prpoTracking = new BriviTro.Models.LANRAVEX_PRPO.PrpoTracking();
        }
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Bound to the form's Submit event in BuildColumn. Close is reached only if
        /// CreatePrpoTracking completes without throwing; any exception is caught and dropped, so
        /// the dialog stays open with the user's input intact and the alert shown, and pressing
        /// Save again retries with the same record.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                await AOL_PRPOService.CreatePrpoTracking(prpoTracking);
                // Returning the record as the dialog result lets the opener tell a saved item
                // apart from a cancel, which closes with null.
                DialogService.Close(prpoTracking);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        /// <summary>
        /// Closes without saving. Edits already made to prpoTracking are simply discarded with the
        /// component.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Sequence numbers identify frames to Blazor's diffing and must stay fixed constants that
        /// increase through each method; each RenderFragment builds its own frames, so BuildColumn
        /// and the other helpers can start again at 0. SizeMD 12 spans the full 12-column row from
        /// medium screens up.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add PrpoTracking")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            builder.AddAttribute(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumn);
            builder.CloseComponent();
        }

        private void BuildColumn(RenderTreeBuilder builder)
        {
            // The alert is always emitted and only its Visible attribute changes, so the frame
            // layout stays the same between renders whether or not a save has failed.
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddAttribute(1, "Shade", Shade.Lighter);
            builder.AddAttribute(2, "Variant", Variant.Flat);
            builder.AddAttribute(3, "Size", AlertSize.Small);
            builder.AddAttribute(4, "AlertStyle", AlertStyle.Danger);
            builder.AddAttribute(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save PrpoTracking")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<PrpoTracking>>(7);
            builder.AddAttribute(8, "Data", prpoTracking);
            // Guards the form against a null record; with OnInitializedAsync as written this is
            // always true by the first render.
            builder.AddAttribute(9, "Visible", prpoTracking != null);
            // FormSubmit takes no parameter, so the factory overload for a parameterless async
            // method is used and the submitted PrpoTracking argument is ignored. Passing this as
            // receiver makes the component re-render after the handler, which is how a changed
            // errorVisible reaches the alert.
            builder.AddAttribute(10, "Submit", EventCallback.Factory.Create<PrpoTracking>(this, FormSubmit));
            // The lambda ignores the EditContext it is given and returns BuildForm as the
            // fragment; fields bind through their own ValueExpression rather than through this
            // context.
            builder.AddAttribute(11, "ChildContent", new RenderFragment<EditContext>(context => BuildForm));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out two stacks: the vertical list of fields, then a right-aligned horizontal row
        /// for the buttons, spaced 1rem below.
        /// </summary>
        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildFields);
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

        private void BuildButtons(RenderTreeBuilder builder)
        {
            // Save has no Click handler; being a Submit button inside the template form, its click
            // submits the form, which raises Submit and so runs FormSubmit.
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
            builder.AddAttribute(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each call passes a distinct sequence (0 to 43) used as a region id, the label, the input
        /// name, the current value for display, a setter, and a getter expression. A new field
        /// needs an unused sequence placed in order. Numeric fields must use the generic type that
        /// matches the property, int? or decimal?, or the lambdas will not compile.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            AddTextBox(builder, 0, "Cost Center", "CostCenter", 50, prpoTracking.CostCenter, value => prpoTracking.CostCenter = value, () => prpoTracking.CostCenter);
            AddTextBox(builder, 1, "Cost Center Desc", "CostCenterDesc", 255, prpoTracking.CostCenterDesc, value => prpoTracking.CostCenterDesc = value, () => prpoTracking.CostCenterDesc);
            AddTextBox(builder, 2, "Wbselement", "Wbselement", 100, prpoTracking.Wbselement, value => prpoTracking.Wbselement = value, () => prpoTracking.Wbselement);
            AddTextBox(builder, 3, "Project Name", "ProjectName", 255, prpoTracking.ProjectName, value => prpoTracking.ProjectName = value, () => prpoTracking.ProjectName);
            AddTextBox(builder, 4, "Prnumber", "Prnumber", 50, prpoTracking.Prnumber, value => prpoTracking.Prnumber = value, () => prpoTracking.Prnumber);
            AddNumeric<int?>(builder, 5, "Pritem", "Pritem", prpoTracking.Pritem, value => prpoTracking.Pritem = value, () => prpoTracking.Pritem);
            AddNumeric<int?>(builder, 6, "Poitem No", "PoitemNo", prpoTracking.PoitemNo, value => prpoTracking.PoitemNo = value, () => prpoTracking.PoitemNo);
            AddTextBox(builder, 7, "Pur Group", "PurGroup", 50, prpoTracking.PurGroup, value => prpoTracking.PurGroup = value, () => prpoTracking.PurGroup);
            AddTextBox(builder, 8, "Ponumber", "Ponumber", 50, prpoTracking.Ponumber, value => prpoTracking.Ponumber = value, () => prpoTracking.Ponumber);
            AddDatePicker(builder, 9, "Podate", "Podate", prpoTracking.Podate, value => prpoTracking.Podate = value, () => prpoTracking.Podate);
            AddTextBox(builder, 10, "Material No", "MaterialNo", 100, prpoTracking.MaterialNo, value => prpoTracking.MaterialNo = value, () => prpoTracking.MaterialNo);
            AddNumeric<decimal?>(builder, 11, "Total Value Without Tax", "TotalValueWithoutTax", prpoTracking.TotalValueWithoutTax, value => prpoTracking.TotalValueWithoutTax = value, () => prpoTracking.TotalValueWithoutTax);
            AddNumeric<decimal?>(builder, 12, "Tax Value", "TaxValue", prpoTracking.TaxValue, value => prpoTracking.TaxValue = value, () => prpoTracking.TaxValue);
            AddNumeric<decimal?>(builder, 13, "Total Value With Tax", "TotalValueWithTax", prpoTracking.TotalValueWithTax, value => prpoTracking.TotalValueWithTax = value, () => prpoTracking.TotalValueWithTax);
            AddTextBox(builder, 14, "Pocurrency", "Pocurrency", 10, prpoTracking.Pocurrency, value => prpoTracking.Pocurrency = value, () => prpoTracking.Pocurrency);
            AddNumeric<decimal?>(builder, 15, "Total Value With Tax Lc", "TotalValueWithTaxLc", prpoTracking.TotalValueWithTaxLc, value => prpoTracking.TotalValueWithTaxLc = value, () => prpoTracking.TotalValueWithTaxLc);
            // Null maxLength makes AddTextBox leave out MaxLength, so this box has no length cap;
            // every other text box gets a limit, for example 50 for CostCenter.
            AddTextBox(builder, 16, "Long Text", "LongText", null, prpoTracking.LongText, value => prpoTracking.LongText = value, () => prpoTracking.LongText);
            AddTextBox(builder, 17, "Material Short Text", "MaterialShortText", 500, prpoTracking.MaterialShortText, value => prpoTracking.MaterialShortText = value, () => prpoTracking.MaterialShortText);
            AddNumeric<decimal?>(builder, 18, "Poquantity", "Poquantity", prpoTracking.Poquantity, value => prpoTracking.Poquantity = value, () => prpoTracking.Poquantity);
            AddTextBox(builder, 19, "Uom", "Uom", 20, prpoTracking.Uom, value => prpoTracking.Uom = value, () => prpoTracking.Uom);
            AddNumeric<decimal?>(builder, 20, "Unit Rate", "UnitRate", prpoTracking.UnitRate, value => prpoTracking.UnitRate = value, () => prpoTracking.UnitRate);
            AddNumeric<decimal?>(builder, 21, "Landed Cost", "LandedCost", prpoTracking.LandedCost, value => prpoTracking.LandedCost = value, () => prpoTracking.LandedCost);
            AddNumeric<decimal?>(builder, 22, "Pobasic Value", "PobasicValue", prpoTracking.PobasicValue, value => prpoTracking.PobasicValue = value, () => prpoTracking.PobasicValue);
            AddTextBox(builder, 23, "Tracking No", "TrackingNo", 100, prpoTracking.TrackingNo, value => prpoTracking.TrackingNo = value, () => prpoTracking.TrackingNo);
            AddDatePicker(builder, 24, "Prdate", "Prdate", prpoTracking.Prdate, value => prpoTracking.Prdate = value, () => prpoTracking.Prdate);
            AddTextBox(builder, 25, "Vendor Name", "VendorName", 255, prpoTracking.VendorName, value => prpoTracking.VendorName = value, () => prpoTracking.VendorName);
            AddDatePicker(builder, 26, "Delivery Date", "DeliveryDate", prpoTracking.DeliveryDate, value => prpoTracking.DeliveryDate = value, () => prpoTracking.DeliveryDate);
            AddDatePicker(builder, 27, "Grdate", "Grdate", prpoTracking.Grdate, value => prpoTracking.Grdate = value, () => prpoTracking.Grdate);
            AddNumeric<decimal?>(builder, 28, "Grquantity", "Grquantity", prpoTracking.Grquantity, value => prpoTracking.Grquantity = value, () => prpoTracking.Grquantity);
            AddNumeric<int?>(builder, 29, "Gritem", "Gritem", prpoTracking.Gritem, value => prpoTracking.Gritem = value, () => prpoTracking.Gritem);
            AddTextBox(builder, 30, "Grnnumber", "Grnnumber", 100, prpoTracking.Grnnumber, value => prpoTracking.Grnnumber = value, () => prpoTracking.Grnnumber);
            AddDatePicker(builder, 31, "Invoice Date", "InvoiceDate", prpoTracking.InvoiceDate, value => prpoTracking.InvoiceDate = value, () => prpoTracking.InvoiceDate);
            AddTextBox(builder, 32, "Invoice No", "InvoiceNo", 100, prpoTracking.InvoiceNo, value => prpoTracking.InvoiceNo = value, () => prpoTracking.InvoiceNo);
            AddNumeric<decimal?>(builder, 33, "Invoice Qty", "InvoiceQty", prpoTracking.InvoiceQty, value => prpoTracking.InvoiceQty = value, () => prpoTracking.InvoiceQty);
            AddNumeric<decimal?>(builder, 34, "Invoice Value", "InvoiceValue", prpoTracking.InvoiceValue, value => prpoTracking.InvoiceValue = value, () => prpoTracking.InvoiceValue);
            AddTextBox(builder, 35, "Plant", "Plant", 100, prpoTracking.Plant, value => prpoTracking.Plant = value, () => prpoTracking.Plant);
            AddTextBox(builder, 36, "Del Indicator", "DelIndicator", 10, prpoTracking.DelIndicator, value => prpoTracking.DelIndicator = value, () => prpoTracking.DelIndicator);
            AddNumeric<decimal?>(builder, 37, "Total Value Without Tax Lc", "TotalValueWithoutTaxLc", prpoTracking.TotalValueWithoutTaxLc, value => prpoTracking.TotalValueWithoutTaxLc = value, () => prpoTracking.TotalValueWithoutTaxLc);
            AddNumeric<decimal?>(builder, 38, "Per Unit", "PerUnit", prpoTracking.PerUnit, value => prpoTracking.PerUnit = value, () => prpoTracking.PerUnit);
            AddTextBox(builder, 39, "Vendor No", "VendorNo", 100, prpoTracking.VendorNo, value => prpoTracking.VendorNo = value, () => prpoTracking.VendorNo);
            AddTextBox(builder, 40, "Brand Name", "BrandName", 255, prpoTracking.BrandName, value => prpoTracking.BrandName = value, () => prpoTracking.BrandName);
            AddDatePicker(builder, 41, "Prrelease Date", "PrreleaseDate", prpoTracking.PrreleaseDate, value => prpoTracking.PrreleaseDate = value, () => prpoTracking.PrreleaseDate);
            AddTextBox(builder, 42, "Requisitioner", "Requisitioner", 255, prpoTracking.Requisitioner, value => prpoTracking.Requisitioner = value, () => prpoTracking.Requisitioner);
            AddTextBox(builder, 43, "Order Price Unit", "OrderPriceUnit", 50, prpoTracking.OrderPriceUnit, value => prpoTracking.OrderPriceUnit = value, () => prpoTracking.OrderPriceUnit);
        }

        /// <summary>
        /// OpenRegion gives each field its own sequence numbering, so the inner numbers 0 to 3
        /// here, and the 0 to 6 inside each input builder, can repeat for every field without
        /// clashing; the outer sequence alone tells the fields apart. The content fragment is built
        /// by the caller and rendered inside a RadzenFormField labeled with text.
        /// </summary>
        private void AddFormField(RenderTreeBuilder builder, int sequence, string text, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// value is read when BuildFields runs, so each re-render rebuilds the box with the
        /// record's current value. The three input helpers share one pattern: Value for display,
        /// ValueChanged to write back, ValueExpression to name the bound property.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, int sequence, string text, string name, long? maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            AddFormField(builder, sequence, text, field =>
            {
                field.OpenComponent<RadzenTextBox>(0);
                field.AddAttribute(1, "Style", "display: block; width: 100%");
                field.AddAttribute(2, "Name", name);
                // When maxLength is null, sequence 3 is skipped; that is allowed because sequences
                // only need to increase, not to be contiguous.
                if (maxLength.HasValue)
                {
                    field.AddAttribute(3, "MaxLength", maxLength);
                }
                field.AddAttribute(4, "Value", value);
                // Wraps the setter so a typed change assigns the record property and then, with
                // this as receiver, re-renders the component so the new value is fed back in as
                // Value.
                field.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                // The expression, such as () => prpoTracking.CostCenter, names the record and
                // property the input is bound to, which the form's EditContext uses to identify
                // the field, for example for validation messages.
                field.AddAttribute(6, "ValueExpression", valueExpression);
                field.CloseComponent();
            });
        }

        /// <summary>
        /// TValue fixes both the RadzenNumeric&lt;TValue&gt; component type and the setter's
        /// parameter type, so, for example, Pritem is built as RadzenNumeric&lt;int?&gt; and
        /// TaxValue as RadzenNumeric&lt;decimal?&gt;.
        /// </summary>
        private void AddNumeric<TValue>(RenderTreeBuilder builder, int sequence, string text, string name, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            AddFormField(builder, sequence, text, field =>
            {
                field.OpenComponent<RadzenNumeric<TValue>>(0);
                field.AddAttribute(1, "Style", "display: block; width: 100%");
                field.AddAttribute(2, "Name", name);
                field.AddAttribute(3, "Value", value);
                field.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
                field.AddAttribute(5, "ValueExpression", valueExpression);
                field.CloseComponent();
            });
        }

        /// <summary>
        /// Dates are shown and typed day first, then month, then four-digit year; the picker is
        /// typed on DateTime?, so an unset date stays null on the record.
        /// </summary>
        private void AddDatePicker(RenderTreeBuilder builder, int sequence, string text, string name, DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
        {
            AddFormField(builder, sequence, text, field =>
            {
                field.OpenComponent<RadzenDatePicker<DateTime?>>(0);
                field.AddAttribute(1, "DateFormat", "dd/MM/yyyy");
                field.AddAttribute(2, "Style", "display: block; width: 100%");
                field.AddAttribute(3, "Name", name);
                // The explicit object cast picks AddAttribute's object overload for the nullable
                // date value.
                field.AddAttribute(4, "Value", (object)value);
                // Works like the text and numeric callbacks: picking a date assigns it to the
                // record property and re-renders this component.
                field.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
                field.AddAttribute(6, "ValueExpression", valueExpression);
                field.CloseComponent();
            });
        }
    }
}
