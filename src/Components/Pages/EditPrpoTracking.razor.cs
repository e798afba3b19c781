/*
 * Renders an authorized edit form for one PrpoTracking record, selected by the Id parameter.
 * OnInitializedAsync loads the record from AOL_PRPOService, and BuildRenderTree binds each of its
 * properties to a Radzen input through the three Add*Field helpers. Each input writes straight
 * back into the shared prpoTracking object. FormSubmit then sends that object to
 * UpdatePrpoTracking and closes the hosting dialog with it. A failed save leaves the dialog open
 * and shows the danger alert, while Cancel closes the dialog with null.
 */
using BriviTro.Models;
using BriviTro.Models.LANRAVEX_PRPO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Graph.Drives.Item.Items.Item.Workbook.Functions.Text;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;
using System.Net.Http;
using System.Runtime.Intrinsics.Arm;
using System.Security.Principal;
using HttpMethod = System.Net.Http.HttpMethod;
using static BriviTro.Components.Pages.EditPrpoTracking;
using System.Text.RegularExpressions; namespace BriviTro.Components.Pages {
    /// <summary>
    /// Both the Authorize attribute and the route apply to the whole component, so navigating to
    /// /edit-prpo-tracking requires an authenticated user before OnInitializedAsync runs.
    /// </summary>
    [Authorize]  
    [Route("/edit-prpo-tracking")]
    public class EditPrpoTracking : ComponentBase
    {
        /// <summary>
        /// Drives the alert's Visible parameter. It starts false and is only set to true by a
        /// failed save, and the next render shows the "Cannot save" message.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Holds the single record being edited. Every field's setter lambda mutates this same
        /// instance, so it already holds the user's edits when FormSubmit sends it. While it is
        /// null, the form is hidden.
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
        /// Used twice: as the key to load the record and as the key passed to UpdatePrpoTracking.
        /// The update is addressed by this parameter, not by any key stored on the loaded object.
        /// </summary>
        [Parameter]
        public int Id { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // The form's Visible check handles a null result here. When the service returns null,
            // the form is hidden and only the title and the hidden alert render.
            prpoTracking = await AOL_PRPOService.GetPrpoTrackingById(Id);
        }
        [Inject] protected SecurityService Security { get; set; }

        /// <summary>
        /// Invoked by the template form's Submit callback, which Radzen raises only after the
        /// EditContext accepts the submission.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // The update is awaited before closing, so the dialog only closes once the service
                // call completes without throwing.
                await AOL_PRPOService.UpdatePrpoTracking(Id, prpoTracking);
                // Passing the edited record as the dialog result gives the code that opened the
                // dialog a non-null value on success. That lets it tell a save apart from a
                // cancel.
                DialogService.Close(prpoTracking);
            }
            catch (System.Exception)
            {
                // The exception is discarded and the dialog stays open with the user's edits
                // intact. Blazor re-renders after the event handler completes, so the alert
                // becomes visible and the user can retry.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null is how the caller learns the edit was abandoned. Any in-memory
            // changes already written into prpoTracking are not sent to the service.
            DialogService.Close(null);
        }

        /// <summary>
        /// Hand-written render tree: sequence numbers must be compile-time-stable constants so
        /// Blazor's diff can match frames between renders. Numbering here runs 0–38 at this level,
        /// and the per-field helpers restart their own numbering inside regions.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit PrpoTracking")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddComponentParameter(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(6);
                column.AddComponentParameter(7, "Shade", Shade.Lighter);
                column.AddComponentParameter(8, "Variant", Variant.Flat);
                column.AddComponentParameter(9, "Size", AlertSize.Small);
                column.AddComponentParameter(10, "AlertStyle", AlertStyle.Danger);
                // Re-read on every render, so toggling errorVisible is enough to show the alert
                // without rebuilding anything else.
                column.AddComponentParameter(11, "Visible", errorVisible);
                column.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(13, "Cannot save PrpoTracking")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<BriviTro.Models.LANRAVEX_PRPO.PrpoTracking>>(14);
                column.AddComponentParameter(15, "Data", prpoTracking);
                // Hides the form until a record is loaded, which keeps the field lambdas below
                // from being shown over a missing record.
                column.AddComponentParameter(16, "Visible", prpoTracking != null);
                // The Create overload taking a parameterless Func<Task> lets FormSubmit ignore the
                // PrpoTracking argument the form passes, because it works from the field directly.
                column.AddComponentParameter(17, "Submit", EventCallback.Factory.Create<BriviTro.Models.LANRAVEX_PRPO.PrpoTracking>(this, FormSubmit));
                // RenderFragment<EditContext> is required by the template form. The context is
                // unused here, because every input binds through its own ValueExpression instead.
                column.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(19);
                    form.AddAttribute(20, "ChildContent", (RenderFragment)(fields =>
                    {
                        // Each call passes the display label, the input Name, an optional max
                        // length, the current value, a setter that writes into prpoTracking, and a
                        // getter expression. The second argument becomes the region's sequence
                        // number, running 0–43 so each field keeps a distinct, stable position in
                        // the diff.
                        AddTextField(fields, 0, "Cost Center", "CostCenter", 50, prpoTracking.CostCenter, value => prpoTracking.CostCenter = value, () => prpoTracking.CostCenter);
                        AddTextField(fields, 1, "Cost Center Desc", "CostCenterDesc", 255, prpoTracking.CostCenterDesc, value => prpoTracking.CostCenterDesc = value, () => prpoTracking.CostCenterDesc);
                        AddTextField(fields, 2, "Wbselement", "Wbselement", 100, prpoTracking.Wbselement, value => prpoTracking.Wbselement = value, () => prpoTracking.Wbselement);
                        AddTextField(fields, 3, "Project Name", "ProjectName", 255, prpoTracking.ProjectName, value => prpoTracking.ProjectName = value, () => prpoTracking.ProjectName);
                        AddTextField(fields, 4, "Prnumber", "Prnumber", 50, prpoTracking.Prnumber, value => prpoTracking.Prnumber = value, () => prpoTracking.Prnumber);
                        // TValue is inferred from the property's type, so the RadzenNumeric
                        // generated for each numeric property matches that property's exact
                        // numeric type.
                        AddNumericField(fields, 5, "Pritem", "Pritem", prpoTracking.Pritem, value => prpoTracking.Pritem = value, () => prpoTracking.Pritem);
                        AddNumericField(fields, 6, "Poitem No", "PoitemNo", prpoTracking.PoitemNo, value => prpoTracking.PoitemNo = value, () => prpoTracking.PoitemNo);
                        AddTextField(fields, 7, "Pur Group", "PurGroup", 50, prpoTracking.PurGroup, value => prpoTracking.PurGroup = value, () => prpoTracking.PurGroup);
                        AddTextField(fields, 8, "Ponumber", "Ponumber", 50, prpoTracking.Ponumber, value => prpoTracking.Ponumber = value, () => prpoTracking.Ponumber);
                        // Date properties go through AddDateField, so they get the shared
                        // day/month/year display format instead of a free-text box.
                        AddDateField(fields, 9, "Podate", "Podate", prpoTracking.Podate, value => prpoTracking.Podate = value, () => prpoTracking.Podate);
                        AddTextField(fields, 10, "Material No", "MaterialNo", 100, prpoTracking.MaterialNo, value => prpoTracking.MaterialNo = value, () => prpoTracking.MaterialNo);
                        AddNumericField(fields, 11, "Total Value Without Tax", "TotalValueWithoutTax", prpoTracking.TotalValueWithoutTax, value => prpoTracking.TotalValueWithoutTax = value, () => prpoTracking.TotalValueWithoutTax);
                        AddNumericField(fields, 12, "Tax Value", "TaxValue", prpoTracking.TaxValue, value => prpoTracking.TaxValue = value, () => prpoTracking.TaxValue);
                        AddNumericField(fields, 13, "Total Value With Tax", "TotalValueWithTax", prpoTracking.TotalValueWithTax, value => prpoTracking.TotalValueWithTax = value, () => prpoTracking.TotalValueWithTax);
                        AddTextField(fields, 14, "Pocurrency", "Pocurrency", 10, prpoTracking.Pocurrency, value => prpoTracking.Pocurrency = value, () => prpoTracking.Pocurrency);
                        AddNumericField(fields, 15, "Total Value With Tax Lc", "TotalValueWithTaxLc", prpoTracking.TotalValueWithTaxLc, value => prpoTracking.TotalValueWithTaxLc = value, () => prpoTracking.TotalValueWithTaxLc);
                        // A null maxLength makes AddTextField skip the MaxLength parameter
                        // entirely, so this one text box has no length limit. The other text
                        // fields are capped, for example 50 characters for CostCenter.
                        AddTextField(fields, 16, "Long Text", "LongText", null, prpoTracking.LongText, value => prpoTracking.LongText = value, () => prpoTracking.LongText);
                        AddTextField(fields, 17, "Material Short Text", "MaterialShortText", 500, prpoTracking.MaterialShortText, value => prpoTracking.MaterialShortText = value, () => prpoTracking.MaterialShortText);
                        AddNumericField(fields, 18, "Poquantity", "Poquantity", prpoTracking.Poquantity, value => prpoTracking.Poquantity = value, () => prpoTracking.Poquantity);
                        AddTextField(fields, 19, "Uom", "Uom", 20, prpoTracking.Uom, value => prpoTracking.Uom = value, () => prpoTracking.Uom);
                        AddNumericField(fields, 20, "Unit Rate", "UnitRate", prpoTracking.UnitRate, value => prpoTracking.UnitRate = value, () => prpoTracking.UnitRate);
                        AddNumericField(fields, 21, "Landed Cost", "LandedCost", prpoTracking.LandedCost, value => prpoTracking.LandedCost = value, () => prpoTracking.LandedCost);
                        AddNumericField(fields, 22, "Pobasic Value", "PobasicValue", prpoTracking.PobasicValue, value => prpoTracking.PobasicValue = value, () => prpoTracking.PobasicValue);
                        AddTextField(fields, 23, "Tracking No", "TrackingNo", 100, prpoTracking.TrackingNo, value => prpoTracking.TrackingNo = value, () => prpoTracking.TrackingNo);
                        AddDateField(fields, 24, "Prdate", "Prdate", prpoTracking.Prdate, value => prpoTracking.Prdate = value, () => prpoTracking.Prdate);
                        AddTextField(fields, 25, "Vendor Name", "VendorName", 255, prpoTracking.VendorName, value => prpoTracking.VendorName = value, () => prpoTracking.VendorName);
                        AddDateField(fields, 26, "Delivery Date", "DeliveryDate", prpoTracking.DeliveryDate, value => prpoTracking.DeliveryDate = value, () => prpoTracking.DeliveryDate);
                        AddDateField(fields, 27, "Grdate", "Grdate", prpoTracking.Grdate, value => prpoTracking.Grdate = value, () => prpoTracking.Grdate);
                        AddNumericField(fields, 28, "Grquantity", "Grquantity", prpoTracking.Grquantity, value => prpoTracking.Grquantity = value, () => prpoTracking.Grquantity);
                        AddNumericField(fields, 29, "Gritem", "Gritem", prpoTracking.Gritem, value => prpoTracking.Gritem = value, () => prpoTracking.Gritem);
                        AddTextField(fields, 30, "Grnnumber", "Grnnumber", 100, prpoTracking.Grnnumber, value => prpoTracking.Grnnumber = value, () => prpoTracking.Grnnumber);
                        AddDateField(fields, 31, "Invoice Date", "InvoiceDate", prpoTracking.InvoiceDate, value => prpoTracking.InvoiceDate = value, () => prpoTracking.InvoiceDate);
                        AddTextField(fields, 32, "Invoice No", "InvoiceNo", 100, prpoTracking.InvoiceNo, value => prpoTracking.InvoiceNo = value, () => prpoTracking.InvoiceNo);
                        AddNumericField(fields, 33, "Invoice Qty", "InvoiceQty", prpoTracking.InvoiceQty, value => prpoTracking.InvoiceQty = value, () => prpoTracking.InvoiceQty);
                        AddNumericField(fields, 34, "Invoice Value", "InvoiceValue", prpoTracking.InvoiceValue, value => prpoTracking.InvoiceValue = value, () => prpoTracking.InvoiceValue);
                        AddTextField(fields, 35, "Plant", "Plant", 100, prpoTracking.Plant, value => prpoTracking.Plant = value, () => prpoTracking.Plant);
                        AddTextField(fields, 36, "Del Indicator", "DelIndicator", 10, prpoTracking.DelIndicator, value => prpoTracking.DelIndicator = value, () => prpoTracking.DelIndicator);
                        AddNumericField(fields, 37, "Total Value Without Tax Lc", "TotalValueWithoutTaxLc", prpoTracking.TotalValueWithoutTaxLc, value => prpoTracking.TotalValueWithoutTaxLc = value, () => prpoTracking.TotalValueWithoutTaxLc);
                        AddNumericField(fields, 38, "Per Unit", "PerUnit", prpoTracking.PerUnit, value => prpoTracking.PerUnit = value, () => prpoTracking.PerUnit);
                        AddTextField(fields, 39, "Vendor No", "VendorNo", 100, prpoTracking.VendorNo, value => prpoTracking.VendorNo = value, () => prpoTracking.VendorNo);
                        AddTextField(fields, 40, "Brand Name", "BrandName", 255, prpoTracking.BrandName, value => prpoTracking.BrandName = value, () => prpoTracking.BrandName);
                        AddDateField(fields, 41, "Prrelease Date", "PrreleaseDate", prpoTracking.PrreleaseDate, value => prpoTracking.PrreleaseDate = value, () => prpoTracking.PrreleaseDate);
                        AddTextField(fields, 42, "Requisitioner", "Requisitioner", 255, prpoTracking.Requisitioner, value => prpoTracking.Requisitioner = value, () => prpoTracking.Requisitioner);
                        AddTextField(fields, 43, "Order Price Unit", "OrderPriceUnit", 50, prpoTracking.OrderPriceUnit, value => prpoTracking.OrderPriceUnit = value, () => prpoTracking.OrderPriceUnit);
                    }));
                    form.CloseComponent();

                    form.OpenComponent<RadzenStack>(21);
                    form.AddComponentParameter(22, "Style", "margin-top:1rem;");
                    form.AddComponentParameter(23, "Orientation", Orientation.Horizontal);
                    form.AddComponentParameter(24, "AlignItems", AlignItems.Center);
                    form.AddComponentParameter(25, "JustifyContent", JustifyContent.End);
                    form.AddComponentParameter(26, "Gap", "0.5rem");
                    form.AddAttribute(27, "ChildContent", (RenderFragment)(buttons =>
                    {
                        // Only this button has ButtonType.Submit, so clicking it (or pressing
                        // Enter in a field) triggers the form's validation and then FormSubmit.
                        buttons.OpenComponent<RadzenButton>(28);
                        buttons.AddComponentParameter(29, "ButtonStyle", ButtonStyle.Primary);
                        buttons.AddComponentParameter(30, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(31, "Icon", "save");
                        buttons.AddComponentParameter(32, "Text", "Save");
                        buttons.AddComponentParameter(33, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(34);
                        buttons.AddComponentParameter(35, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(36, "Text", "Cancel");
                        buttons.AddComponentParameter(37, "Variant", Variant.Flat);
                        // Cancel is a plain click handler, not a submit, so it closes the dialog
                        // without running form validation.
                        buttons.AddComponentParameter(38, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits one labeled RadzenTextBox bound to a string property. The sequence number opens a
        /// region, so the inner numbers 0–10 can be reused by every call without colliding in the
        /// diff.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string text, string name, long? maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            // Inside the region, sequence numbering is scoped, so the constant 0–10 below stays
            // unique per field as long as each call gets a different sequence.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(4);
                field.AddComponentParameter(5, "Style", "display: block; width: 100%");
                field.AddComponentParameter(6, "Name", name);
                // Sequence 7 is simply absent when there is no limit. The surrounding numbers stay
                // fixed, so Blazor's diff still lines up the other parameters correctly.
                if (maxLength.HasValue)
                {
                    field.AddComponentParameter(7, "MaxLength", maxLength);
                }
                field.AddComponentParameter(8, "Value", value);
                // Wrapping the setter with `this` as receiver makes the component re-render after
                // each change, so the new value flows back in through Value on the next render.
                field.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                // The getter expression identifies the bound property to the form's EditContext,
                // which lets validation and field state attach to the right field.
                field.AddComponentParameter(10, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Same region pattern as AddTextField but without a length option. The generic
        /// RadzenNumeric&lt;TValue&gt; gives each property an input of its own numeric type, so the
        /// value passes through the setter without conversion.
        /// </summary>
        private void AddNumericField<TValue>(RenderTreeBuilder builder, int sequence, string text, string name, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                // Because TValue flows from the call site, nullable properties produce a nullable
                // numeric input and non-nullable ones a non-nullable input.
                field.OpenComponent<RadzenNumeric<TValue>>(4);
                field.AddComponentParameter(5, "Style", "display: block; width: 100%");
                field.AddComponentParameter(6, "Name", name);
                field.AddComponentParameter(7, "Value", value);
                field.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
                field.AddComponentParameter(9, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Same region and binding pattern as the numeric helper, using
        /// RadzenDatePicker&lt;TValue&gt; so both nullable and non-nullable date properties bind
        /// without conversion.
        /// </summary>
        private void AddDateField<TValue>(RenderTreeBuilder builder, int sequence, string text, string name, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Variant", Variant.Text);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDatePicker<TValue>>(4);
                // Fixes the display to a two-digit day, then a two-digit month, then a four-digit
                // year, for every date field on the form, regardless of culture.
                field.AddComponentParameter(5, "DateFormat", "dd/MM/yyyy");
                field.AddComponentParameter(6, "Style", "display: block; width: 100%");
                field.AddComponentParameter(7, "Name", name);
                // The value is boxed to object before being handed to the builder, and the picker
                // receives it as its Value parameter.
                field.AddComponentParameter(8, "Value", (object)value);
                field.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
                field.AddComponentParameter(10, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
