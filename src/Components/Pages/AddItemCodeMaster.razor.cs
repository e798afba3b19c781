/*
 * Renders a form for creating one ItemCodeMaster record and saves it through AOL_InventoryService.
 * The render tree is built by hand in C#, from a page title and card down to the form, whose
 * fields come from the small Fieldset, Row, Field and Editor fragment builders. Every editor reads
 * and writes a property of the single itemCodeMaster instance created at initialization, and that
 * instance is also the form's Data. On submit the service first supplies the next item code, then
 * creates the record; success navigates to the inventory home, failure shows an error alert.
 */
using System.Linq.Expressions;
using BriviTro.Models.AOL_Inventory;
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
    /// <summary>
    /// The page is reachable at this route only for authenticated users, as required by the
    /// Authorize attribute.
    /// </summary>
    [Authorize]
    [Route("/add-item-code-master")]
    public class AddItemCodeMaster : ComponentBase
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

        [Inject]
        public AOL_InventoryService LANRAVEX_InventoryService { get; set; }
        /// <summary>
        /// Starts false and is set true only when saving throws; it feeds the Visible parameter of
        /// the danger alert on the next render.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The one model instance shared by the form's Data parameter and every editor's getter,
        /// setter and value expression.
        /// </summary>
        protected ItemCodeMaster itemCodeMaster;

        /// <summary>
        /// Fixed option lists passed as Data to the drop-down editors; the Status drop-down takes
        /// its own inline two-item array instead.
        /// </summary>
        private List<string> categories = new()
{
    "Electrical","Mechanical","Instrumentation","Civil",
    "IT Equipment","Consumables","Spare Parts","Safety","Tools","Others"
};

        private List<string> subCategories = new()
{
    "Motor","Pump","Valve","Sensor","Cable","Switch",
    "Bearing","Bolt & Nut","Panel","Computer Accessories","PPE","Others"
};

        private List<string> uoms = new()
{
    "Nos","Kg","Gram","Litre","Meter","Feet",
    "Box","Pack","Set","Pair"
};

        private List<string> locations = new()
{
    "Main Store","Electrical Store","Mechanical Store",
    "Tool Room","Production Floor","Warehouse A","Warehouse B",
    "Outdoor Yard","Lab Store"
};

        private List<string> departments = new()
{
    "Production","Maintenance","Electrical","Instrumentation",
    "Quality","Utility","Warehouse","Safety","IT","Administration"
};

        /// <summary>
        /// A fresh, empty model is assigned here so the form and editors have a non-null instance
        /// before the first render reads its properties.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            itemCodeMaster = new ItemCodeMaster();
        }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Runs only when the template form raises Submit, so the record is saved only through the
        /// Save Item submit button.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // The item code is fetched just before the create call so the record is sent with
                // it already set; if this call throws, the create call is skipped.
                itemCodeMaster.ItemCode = await LANRAVEX_InventoryService.GenerateNextItemCodeAsync();
                await LANRAVEX_InventoryService.CreateItemCodeMaster(itemCodeMaster);
                // Navigation happens only after both awaits succeed; on any exception the user
                // stays on the page with the entered values kept in the model.
                NotificationService.Notify(NotificationSeverity.Success, "Ticket Created", "", 3000);
                NavigationManager.NavigateTo("/inventory-home");
            }
            catch (Exception)
            {
                // The exception is dropped; setting this flag makes the "Unable to save item"
                // alert appear when the component re-renders after the handler.
                errorVisible = true;
            }
        }

        /// <summary>
        /// Leaves without saving; the model is simply discarded along with the page.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            NavigationManager.NavigateTo("/inventory-home");
        }

        /// <summary>
        /// Builds the page output directly: a PageTitle, then a styled card whose content is
        /// produced by RenderCardContent.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add Item Code")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenCard>(2);
            builder.AddComponentParameter(3, "Style", "padding:25px; border-radius:12px; box-shadow:0 4px 20px rgba(0,0,0,0.08)");
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderCardContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Card content, in order: a header row with title text and a NEW badge, the error alert,
        /// then the template form.
        /// </summary>
        private void RenderCardContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddComponentParameter(1, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(2, "Style", "margin-bottom:20px");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<RadzenColumn>(0);
                header.AddComponentParameter(1, "SizeMD", (int?)6);
                header.AddComponentParameter(2, "ChildContent", (RenderFragment)(column =>
                {
                    column.AddMarkupContent(0, "<h3 style=\"margin:0; font-weight:600\">Create Item Code</h3>");
                    column.AddMarkupContent(1, "<small style=\"color:#6c757d\">Inventory Master Setup</small>");
                }));
                header.CloseComponent();

                header.OpenComponent<RadzenColumn>(3);
                header.AddComponentParameter(4, "SizeMD", (int?)6);
                header.AddComponentParameter(5, "Style", "text-align:right");
                header.AddComponentParameter(6, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenBadge>(0);
                    column.AddComponentParameter(1, "Text", "NEW");
                    column.AddComponentParameter(2, "Style", "background:#0d6efd; color:white");
                    column.CloseComponent();
                }));
                header.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenAlert>(4);
            builder.AddComponentParameter(5, "AlertStyle", AlertStyle.Danger);
            // The alert is always emitted, and its visibility follows errorVisible at render time
            // rather than the alert being added or removed.
            builder.AddComponentParameter(6, "Visible", errorVisible);
            builder.AddComponentParameter(7, "Style", "margin-bottom:15px");
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Unable to save item")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<ItemCodeMaster>>(9);
            builder.AddComponentParameter(10, "Data", itemCodeMaster);
            builder.AddComponentParameter(11, "Submit", EventCallback.Factory.Create<ItemCodeMaster>(this, FormSubmit));
            // The EditContext passed by the form is not used; the lambda returns RenderFormContent
            // as the form's child content.
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the three fieldsets and the button bar by composing Fieldset, Row, Field and
        /// Editor; each Editor call pairs a getter, setter and value expression for the same model
        /// property.
        /// </summary>
        private void RenderFormContent(RenderTreeBuilder builder)
        {
            builder.AddContent(0, Fieldset("Basic Information",
                Row("20", null,
                    Field(4, "Item Description",
                        Editor<RadzenTextArea, string>(() => itemCodeMaster.ItemName, value => itemCodeMaster.ItemName = value, () => itemCodeMaster.ItemName)),
                    Field(4, "Category",
                        Editor<RadzenDropDown<string>, string>(() => itemCodeMaster.Category, value => itemCodeMaster.Category = value, () => itemCodeMaster.Category, categories))),
                Row("20", "margin-top:10px",
                    Field(4, "Sub Category",
                        Editor<RadzenDropDown<string>, string>(() => itemCodeMaster.SubCategory, value => itemCodeMaster.SubCategory = value, () => itemCodeMaster.SubCategory, subCategories)),
                    Field(4, "UOM",
                        Editor<RadzenDropDown<string>, string>(() => itemCodeMaster.Uom, value => itemCodeMaster.Uom = value, () => itemCodeMaster.Uom, uoms)),
                    Field(4, "Status",
                        Editor<RadzenDropDown<string>, string>(() => itemCodeMaster.ItemStatus, value => itemCodeMaster.ItemStatus = value, () => itemCodeMaster.ItemStatus, new string[] { "Active", "Inactive" })))));

            // The three 3-wide fields on medium screens leave a quarter of this row empty; Min
            // Stock uses a nullable int editor so it can stay unset.
            builder.AddContent(1, Fieldset("Store Details",
                Row("20", null,
                    Field(3, "Store Location",
                        Editor<RadzenDropDown<string>, string>(() => itemCodeMaster.WarehouseLocation, value => itemCodeMaster.WarehouseLocation = value, () => itemCodeMaster.WarehouseLocation, locations)),
                    Field(3, "Department",
                        Editor<RadzenDropDown<string>, string>(() => itemCodeMaster.Department, value => itemCodeMaster.Department = value, () => itemCodeMaster.Department, departments)),
                    Field(3, "Min Stock",
                        Editor<RadzenNumeric<int?>, int?>(() => itemCodeMaster.MinStock, value => itemCodeMaster.MinStock = value, () => itemCodeMaster.MinStock)))));

            builder.AddContent(2, Fieldset("Technical Details",
                Row("20", null,
                    Field(6, "Make",
                        Editor<RadzenTextBox, string>(() => itemCodeMaster.Make, value => itemCodeMaster.Make = value, () => itemCodeMaster.Make)),
                    Field(6, "Model",
                        Editor<RadzenTextBox, string>(() => itemCodeMaster.ModelNumber, value => itemCodeMaster.ModelNumber = value, () => itemCodeMaster.ModelNumber))),
                Row(null, "margin-top:10px",
                    Field(null, "Specification",
                        Editor<RadzenTextBox, string>(() => itemCodeMaster.Specification, value => itemCodeMaster.Specification = value, () => itemCodeMaster.Specification)))));

            builder.OpenComponent<RadzenStack>(3);
            builder.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(5, "JustifyContent", JustifyContent.End);
            builder.AddComponentParameter(6, "Gap", "10");
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<RadzenButton>(0);
                buttons.AddComponentParameter(1, "Text", "Cancel");
                buttons.AddComponentParameter(2, "ButtonStyle", ButtonStyle.Light);
                buttons.AddComponentParameter(3, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                buttons.CloseComponent();

                buttons.OpenComponent<RadzenButton>(4);
                buttons.AddComponentParameter(5, "Text", "Save Item");
                buttons.AddComponentParameter(6, "Icon", "save");
                buttons.AddComponentParameter(7, "ButtonStyle", ButtonStyle.Primary);
                // Submit type makes this button trigger the form's submit and FormSubmit, while
                // Cancel is wired to its own click handler.
                buttons.AddComponentParameter(8, "ButtonType", ButtonType.Submit);
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a fragment that renders a titled fieldset whose content is the given row
        /// fragments rendered in the order they were passed.
        /// </summary>
        private static RenderFragment Fieldset(string text, params RenderFragment[] rows) => builder =>
        {
            builder.OpenComponent<RadzenFieldset>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Style", "margin-bottom:20px");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
            {
                foreach (var row in rows)
                {
                    content.AddContent(0, row);
                }
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Gap and style are added only when not null, so callers pass null to keep RadzenRow's own
        /// defaults for that parameter.
        /// </summary>
        private static RenderFragment Row(string gap, string style, params RenderFragment[] columns) => builder =>
        {
            builder.OpenComponent<RadzenRow>(0);
            // Each optional parameter keeps a fixed sequence number whether or not it is added, so
            // the renderer can line frames up between renders.
            if (gap != null)
            {
                builder.AddComponentParameter(1, "Gap", gap);
            }
            if (style != null)
            {
                builder.AddComponentParameter(2, "Style", style);
            }
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
            {
                foreach (var column in columns)
                {
                    content.AddContent(0, column);
                }
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Wraps one editor in a labeled form field inside a column that is full width by default
        /// and, when sizeMD is given, takes that many of 12 grid units on medium screens (6 gives
        /// half a row).
        /// </summary>
        private static RenderFragment Field(int? sizeMD, string label, RenderFragment editor) => builder =>
        {
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "Size", (int?)12);
            if (sizeMD != null)
            {
                builder.AddComponentParameter(2, "SizeMD", sizeMD);
            }
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenFormField>(0);
                column.AddComponentParameter(1, "Text", label);
                column.AddComponentParameter(2, "Style", "width:100%");
                column.AddComponentParameter(3, "ChildContent", editor);
                column.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Returns a fragment that renders any input component bound two-way to a model property:
        /// Value from getValue, ValueChanged calling setValue, and ValueExpression naming the
        /// property for the form.
        /// </summary>
        private RenderFragment Editor<TComponent, TValue>(Func<TValue> getValue, Action<TValue> setValue, Expression<Func<TValue>> valueExpression, object data = null)
            where TComponent : IComponent => builder =>
        {
            builder.OpenComponent<TComponent>(0);
            // Only drop-downs receive option data; text boxes and the numeric editor are called
            // without it, so no Data parameter is set for them.
            if (data != null)
            {
                builder.AddComponentParameter(1, "Data", data);
            }
            builder.AddComponentParameter(2, "Style", "width:100%");
            // getValue runs when the fragment renders, not when Editor is called, so each render
            // shows the model's current value.
            builder.AddComponentParameter(3, "Value", getValue());
            // Using this component as receiver means the page re-renders after the setter runs, so
            // the edited value flows back into Value.
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            // The expression lets the surrounding form identify which model property this input
            // edits, for validation and field state.
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };
    }
}
