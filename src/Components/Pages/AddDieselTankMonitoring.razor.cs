/*
 * Renders a form for creating one diesel tank monitoring record and saves it through
 * LANRAVEX_ChecklistService. The markup is built in code with RenderTreeBuilder rather than Razor.
 * OnInitializedAsync creates the shared dieselTankMonitoring record and seeds its defaults.
 * BuildRenderTree then nests a page title, a column, an error alert, a template form, a stack of
 * fields and a stack of buttons. Every input reads and writes that same record through AddBinding,
 * and choosing a tank copies its capacity from the in-memory tank list. Submitting derives the
 * within-limit flag, saves the record and closes the Radzen dialog with it as the result; a failed
 * save shows the alert instead, and Cancel closes the dialog with null.
 */
using System.Net.Mail;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using BriviTro;
using BriviTro.Components;
using BriviTro.Components.Pages;
using BriviTro.Models.LANRAVEX_Checklist;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// The Authorize attribute keeps unauthenticated users from the page, and the Route attribute
    /// serves this component at /add-diesel-tank-monitoring.
    /// </summary>
    [Authorize]
    [Route("/add-diesel-tank-monitoring")]
    public class AddDieselTankMonitoring : ComponentBase
    {
    #pragma warning disable 1591

    /// <summary>
    /// Only FormSubmit's catch block sets this to true, and the alert reads it on each render.
    /// Nothing shown resets it, so once a save fails the alert stays visible through later
    /// attempts.
    /// </summary>
    protected bool errorVisible = false;

    /// <summary>
    /// This is the single record that every binding, OnTankChanged and FormSubmit share. It is null
    /// until OnInitializedAsync runs, and the form's Visible parameter depends on it being
    /// non-null.
    /// </summary>
    protected BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring dieselTankMonitoring;
    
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
        public LANRAVEX_ChecklistService LANRAVEX_ChecklistService { get; set; }

        /// <summary>
        /// Seeds the new record before the first render. The checklist id, time slot and remark
        /// fields are hidden in the form, so the values set here are the ones saved. DateTime.Now
        /// is read separately for each field, so LogDate, DoneDateTime and LogTime can differ
        /// slightly.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            dieselTankMonitoring = new BriviTro.Models.LANRAVEX_Checklist.DieselTankMonitoring();
            dieselTankMonitoring.ChecklistId="000001";
                dieselTankMonitoring.LogDate = DateTime.Now;
                dieselTankMonitoring.DoneDateTime = DateTime.Now;
                // "1 Hr" matches the first entry of freq, which feeds the hidden Time Slot
                // dropdown.
                dieselTankMonitoring.TimeSlot = "1 Hr";
                dieselTankMonitoring.LogTime = TimeOnly.FromDateTime(DateTime.Now);
                dieselTankMonitoring.Remark="Pending";
        }
        /// <summary>
        /// Runs through the template form's Submit callback, which Radzen raises for a form that
        /// passes validation, so the required validators have already run.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // Writes the flag onto the record just before saving, using the same threshold of
                // 450 as the TankLevelWithinLimit getter. A level of 450 gives "Yes" and 449.9
                // gives "No".
                dieselTankMonitoring.TankLevelWithinLimit = dieselTankMonitoring.TankLevel >= 450 ? "Yes" : "No";
                await LANRAVEX_ChecklistService.CreateDieselTankMonitoring(dieselTankMonitoring);
                // Only reached if the create call did not throw. The saved record is handed back
                // as the dialog result.
                DialogService.Close(dieselTankMonitoring);
            }
            catch (Exception)
            {
                // Any exception is swallowed. The dialog stays open with the user's input intact,
                // and the alert appears because the callback re-renders this component.
                errorVisible = true;
            }
        }

        /// <summary>
        /// Computed for display on each render. If the record is null, the lifted comparison on a
        /// null value is false, so the getter returns "No" instead of throwing.
        /// </summary>
        public string TankLevelWithinLimit
        {
            get
            {
                return dieselTankMonitoring?.TankLevel >= 450 ? "Yes" : "No";
            }
        }


        /// <summary>
        /// Closes the dialog with a null result, so nothing is saved.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }
        

    /// <summary>
    /// A lookup row for the tank dropdown. TankId serves as both the shown text and the bound
    /// value, and Capacity is what OnTankChanged copies into the record.
    /// </summary>
    public class TankInfo
    {
        public string TankId { get; set; }
        public int Capacity { get; set; }
        public string DG { get; set; }
    }

    /// <summary>
    /// A fixed list held per component instance. For example, choosing "AUR/ENG/DST/006" sets
    /// TankCapacity to 2990.
    /// </summary>
    List<TankInfo> tanks = new List<TankInfo>
    {
        new TankInfo { TankId = "AUR/ENG/DST/001", Capacity = 850, DG="1500 KVA" },
        new TankInfo { TankId = "AUR/ENG/DST/002", Capacity = 990 , DG="1010 KVA"},
        new TankInfo { TankId = "AUR/ENG/DST/003", Capacity = 890, DG="750 KVA" },
        new TankInfo { TankId = "AUR/ENG/DST/004", Capacity = 690, DG="500 KVA" },
        new TankInfo { TankId = "AUR/ENG/DST/005", Capacity = 850, DG="Makeup Tank" },
        new TankInfo { TankId = "AUR/ENG/DST/006", Capacity = 2990 , DG="Main Tank"},
        new TankInfo { TankId = "AUR/ENG/DST/007", Capacity = 850, DG="500 KVA Day Tank" }
    };

    private List<string> type = new List<string> { "O2", "LEL", "CO2", "H2" };

    private List<string> departments = new List<string> { "Civil", "Mechanical", "Electrical", "Instrumentation", "HVAC", "Lab Furniture", "Utility", "Safety", "Others" };
    /// <summary>
    /// Options for Leaks Identified. They are the same two strings the within-limit flag uses.
    /// </summary>
    private List<string> yesNo = new List<string> { "Yes", "No" };

    private List<string> freq = new List<string> { "1 Hr", "2 Hr", "4 Hr", "8 Hr", "12 Hr", "24 Hr" };
    
    private List<string> dgcapacity = new List<string> { "1500 KVA", "2 Hr", "4 Hr", "8 Hr", "12 Hr", "24 Hr" };

    private List<string> slot = new List<string> { "1 Hr", "2 Hr", "4 Hr", "8 Hr", "12 Hr", "24 Hr" };


    [Inject]
    protected SecurityService Security { get; set; }

    /// <summary>
    /// Receives the dropdown's Change value as an object and matches its string form against
    /// TankId. A null or unmatched value leaves TankCapacity unchanged. The capacity field stays
    /// editable after it is filled in.
    /// </summary>
    private void OnTankChanged(object value)
    {
        var selectedTank = tanks.FirstOrDefault(t => t.TankId == value?.ToString());
        
        if (selectedTank != null)
        {
            dieselTankMonitoring.TankCapacity = selectedTank.Capacity;
        }
    }

    /// <summary>
    /// Builds the render tree by hand. Each RenderFragment has its own sequence numbering, so
    /// nested builders can restart at 0, but each number must stay constant for its code position
    /// so that diffing between renders works.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        RenderFragment title = content => content.AddContent(0, "Add DieselTankMonitoring");
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", title);
        builder.CloseComponent();

        RenderFragment columnContent = BuildColumnContent;
        builder.OpenComponent<RadzenColumn>(2);
        builder.AddComponentParameter(3, "SizeMD", 12);
        builder.AddAttribute(4, "ChildContent", columnContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the error alert above the form. Both are re-evaluated on each render, so
    /// errorVisible changes show up after the next re-render.
    /// </summary>
    private void BuildColumnContent(RenderTreeBuilder builder)
    {
        RenderFragment alertText = content => content.AddContent(0, "Cannot save DieselTankMonitoring");
        builder.OpenComponent<RadzenAlert>(0);
        builder.AddComponentParameter(1, "Shade", Shade.Default);
        builder.AddComponentParameter(2, "Variant", Variant.Flat);
        builder.AddComponentParameter(3, "Size", AlertSize.Small);
        builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
        builder.AddComponentParameter(5, "Visible", errorVisible);
        builder.AddAttribute(6, "ChildContent", alertText);
        builder.CloseComponent();

        // The form's EditContext argument is ignored, and the same field-and-button content is
        // always returned.
        RenderFragment<EditContext> formContent = context => BuildFormContent;
        builder.OpenComponent<RadzenTemplateForm<DieselTankMonitoring>>(7);
        builder.AddComponentParameter(8, "Data", dieselTankMonitoring);
        builder.AddComponentParameter(9, "Visible", dieselTankMonitoring != null);
        // FormSubmit takes no argument, so this overload discards the record that the form passes
        // in. Passing this as the receiver makes the component re-render after the callback
        // finishes.
        builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<DieselTankMonitoring>(this, FormSubmit));
        builder.AddAttribute(11, "ChildContent", formContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Places the fields stack first, then a horizontal stack of buttons aligned to the end with a
    /// 1rem top margin.
    /// </summary>
    private void BuildFormContent(RenderTreeBuilder builder)
    {
        RenderFragment fields = BuildFields;
        builder.OpenComponent<RadzenStack>(0);
        builder.AddAttribute(1, "ChildContent", fields);
        builder.CloseComponent();

        RenderFragment buttons = BuildButtons;
        builder.OpenComponent<RadzenStack>(2);
        builder.AddComponentParameter(3, "Style", "margin-top:1rem;");
        builder.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
        builder.AddComponentParameter(5, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(6, "JustifyContent", JustifyContent.End);
        builder.AddComponentParameter(7, "Gap", "0.5rem");
        builder.AddAttribute(8, "ChildContent", buttons);
        builder.CloseComponent();
    }

    /// <summary>
    /// Base sequence numbers step by 10 because AddFormField uses up to sequence+5. For example,
    /// the field at 20 takes numbers 20 through 25, so any step of 6 or more keeps the numbers
    /// unique within this builder.
    /// </summary>
    private void BuildFields(RenderTreeBuilder builder)
    {
        // Passing false hides the whole form field. The textbox is also hidden, so the saved id is
        // the "000001" set at initialization.
        AddFormField(builder, 0, "Checklist Id", false, content =>
        {
            content.OpenComponent<RadzenTextBox>(0);
            content.AddComponentParameter(1, "Style", "display: block; width: 100%");
            content.AddComponentParameter(2, "Name", "ChecklistId");
            content.AddComponentParameter(3, "MaxLength", 50L);
            content.AddComponentParameter(4, "Visible", false);
            AddBinding(content, 5, dieselTankMonitoring.ChecklistId, value => dieselTankMonitoring.ChecklistId = value, () => dieselTankMonitoring.ChecklistId);
            content.CloseComponent();
        }, RequiredValidator("ChecklistId", "ChecklistId is required"));

        // A null visibility leaves Visible unset, so RadzenFormField uses its own default.
        AddFormField(builder, 10, "Tank Id", null, content =>
        {
            // Because both TextProperty and ValueProperty are TankId, the bound value is the plain
            // id string. The Change callback fires alongside the binding's ValueChanged.
            content.OpenComponent<RadzenDropDown<string>>(0);
            content.AddComponentParameter(1, "Data", tanks);
            content.AddComponentParameter(2, "TextProperty", "TankId");
            content.AddComponentParameter(3, "ValueProperty", "TankId");
            content.AddComponentParameter(4, "Style", "display:block;width:100%");
            content.AddComponentParameter(5, "Name", "TankId");
            content.AddComponentParameter(6, "Change", EventCallback.Factory.Create<object>(this, OnTankChanged));
            AddBinding(content, 7, dieselTankMonitoring.TankId, value => dieselTankMonitoring.TankId = value, () => dieselTankMonitoring.TankId);
            content.CloseComponent();
        }, RequiredValidator("TankId", "TankId is required"));

        AddFormField(builder, 20, "Tank Capacity", null, content =>
        {
            content.OpenComponent<RadzenNumeric<decimal>>(0);
            content.AddComponentParameter(1, "Style", "display: block; width: 100%");
            content.AddComponentParameter(2, "Name", "TankCapacity");
            AddBinding(content, 3, dieselTankMonitoring.TankCapacity, value => dieselTankMonitoring.TankCapacity = value, () => dieselTankMonitoring.TankCapacity);
            content.CloseComponent();
        }, RequiredValidator("TankCapacity", "TankCapacity is required"));

        // The label reads DG Capacity, but this input writes the record's AbnormalityIdentified
        // property, and that is the value saved. No validator is passed, so the field is optional.
        AddFormField(builder, 30, "DG Capacity", null, content =>
        {
            content.OpenComponent<RadzenTextBox>(0);
            content.AddComponentParameter(1, "Style", "display: block; width: 100%");
            content.AddComponentParameter(2, "Name", "AbnormalityIdentified");
            content.AddComponentParameter(3, "MaxLength", 20L);
            AddBinding(content, 4, dieselTankMonitoring.AbnormalityIdentified, value => dieselTankMonitoring.AbnormalityIdentified = value, () => dieselTankMonitoring.AbnormalityIdentified);
            content.CloseComponent();
        });

        // Hidden, so LogDate keeps the time of initialization, including the time part shown by
        // the format.
        AddFormField(builder, 40, "Log Date", false, content =>
        {
            content.OpenComponent<RadzenDatePicker<DateTime>>(0);
            content.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy HH:mm");
            content.AddComponentParameter(2, "Style", "display: block; width: 100%");
            content.AddComponentParameter(3, "Name", "LogDate");
            AddBinding(content, 4, dieselTankMonitoring.LogDate, value => dieselTankMonitoring.LogDate = value, () => dieselTankMonitoring.LogDate);
            content.CloseComponent();
        }, RequiredValidator("LogDate", "LogDate is required"));

        AddFormField(builder, 50, "Time Slot", false, content =>
        {
            content.OpenComponent<RadzenDropDown<string>>(0);
            content.AddComponentParameter(1, "Data", freq);
            content.AddComponentParameter(2, "Style", "display: block; width: 100%");
            content.AddComponentParameter(3, "Name", "TimeSlot");
            content.AddAttribute(4, "MaxLength", "50");
            content.AddComponentParameter(5, "Visible", false);
            AddBinding(content, 6, dieselTankMonitoring.TimeSlot, value => dieselTankMonitoring.TimeSlot = value, () => dieselTankMonitoring.TimeSlot);
            content.CloseComponent();
        }, RequiredValidator("TimeSlot", "TimeSlot is required"));

        // A hidden time-only picker, so LogTime keeps the TimeOnly taken from DateTime.Now at
        // initialization.
        AddFormField(builder, 60, "Log Time", false, content =>
        {
            content.OpenComponent<RadzenDatePicker<TimeOnly>>(0);
            content.AddComponentParameter(1, "Style", "display: block; width: 100%");
            content.AddComponentParameter(2, "Name", "LogTime");
            content.AddAttribute(3, "MaxLength", "50");
            content.AddComponentParameter(4, "TimeOnly", true);
            AddBinding(content, 5, dieselTankMonitoring.LogTime, value => dieselTankMonitoring.LogTime = value, () => dieselTankMonitoring.LogTime);
            content.CloseComponent();
        }, RequiredValidator("LogTime", "LogTime is required"));

        AddFormField(builder, 70, "Tank Level", null, content =>
        {
            content.OpenComponent<RadzenNumeric<decimal>>(0);
            content.AddComponentParameter(1, "Style", "display: block; width: 100%");
            content.AddComponentParameter(2, "Name", "TankLevel");
            AddBinding(content, 3, dieselTankMonitoring.TankLevel, value => dieselTankMonitoring.TankLevel = value, () => dieselTankMonitoring.TankLevel);
            content.CloseComponent();
        }, RequiredValidator("TankLevel", "TankLevel is required"));

        // Not bound through AddBinding. Its value comes from the getter on each render, and any
        // TankLevel change re-renders it through the binding callback. Since the field is hidden,
        // the saved value comes from FormSubmit instead.
        AddFormField(builder, 80, "Tank Level Within Limit", false, content =>
        {
            content.OpenComponent<RadzenTextBox>(0);
            content.AddComponentParameter(1, "ReadOnly", true);
            content.AddComponentParameter(2, "Style", "display: block; width: 100%");
            content.AddComponentParameter(3, "Value", TankLevelWithinLimit);
            content.AddComponentParameter(4, "Name", "TankLevelWithinLimit");
            content.AddComponentParameter(5, "MaxLength", 20L);
            content.CloseComponent();
        }, RequiredValidator("TankLevelWithinLimit", "TankLevelWithinLimit is required"));

        AddFormField(builder, 90, "Leaks Identified", null, content =>
        {
            content.OpenComponent<RadzenDropDown<string>>(0);
            content.AddComponentParameter(1, "Data", yesNo);
            content.AddComponentParameter(2, "Style", "display: block; width: 100%");
            content.AddComponentParameter(3, "Name", "LeaksIdentified");
            content.AddAttribute(4, "MaxLength", "20");
            AddBinding(content, 5, dieselTankMonitoring.LeaksIdentified, value => dieselTankMonitoring.LeaksIdentified = value, () => dieselTankMonitoring.LeaksIdentified);
            content.CloseComponent();
        }, RequiredValidator("LeaksIdentified", "LeaksIdentified is required"));

        // Hidden, so the saved remark is "Pending" from initialization.
        AddFormField(builder, 100, "Remark", false, content =>
        {
            content.OpenComponent<RadzenTextBox>(0);
            content.AddComponentParameter(1, "Style", "display: block; width: 100%");
            content.AddComponentParameter(2, "Name", "Remark");
            content.AddComponentParameter(3, "Visible", false);
            AddBinding(content, 4, dieselTankMonitoring.Remark, value => dieselTankMonitoring.Remark = value, () => dieselTankMonitoring.Remark);
            content.CloseComponent();
        });

        // No validator, so Done By may be left empty.
        AddFormField(builder, 110, "Done By", null, content =>
        {
            content.OpenComponent<RadzenTextBox>(0);
            content.AddComponentParameter(1, "Style", "display: block; width: 100%");
            content.AddComponentParameter(2, "Name", "DoneBy");
            content.AddComponentParameter(3, "MaxLength", 100L);
            AddBinding(content, 4, dieselTankMonitoring.DoneBy, value => dieselTankMonitoring.DoneBy = value, () => dieselTankMonitoring.DoneBy);
            content.CloseComponent();
        });

        // A nullable picker with no validator, so the user can clear the preset DoneDateTime.
        AddFormField(builder, 120, "Done Date Time", null, content =>
        {
            content.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            content.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy");
            content.AddComponentParameter(2, "Style", "display: block; width: 100%");
            content.AddComponentParameter(3, "Name", "DoneDateTime");
            AddBinding(content, 4, dieselTankMonitoring.DoneDateTime, value => dieselTankMonitoring.DoneDateTime = value, () => dieselTankMonitoring.DoneDateTime);
            content.CloseComponent();
        });

        // Hidden and not seeded in OnInitializedAsync, so ReviewedBy keeps whatever value the
        // model starts with.
        AddFormField(builder, 130, "Reviewed By", false, content =>
        {
            content.OpenComponent<RadzenTextBox>(0);
            content.AddComponentParameter(1, "Style", "display: block; width: 100%");
            content.AddComponentParameter(2, "Name", "ReviewedBy");
            content.AddComponentParameter(3, "MaxLength", 100L);
            content.AddComponentParameter(4, "Visible", false);
            AddBinding(content, 5, dieselTankMonitoring.ReviewedBy, value => dieselTankMonitoring.ReviewedBy = value, () => dieselTankMonitoring.ReviewedBy);
            content.CloseComponent();
        });

        AddFormField(builder, 140, "Reviewed Date Time", false, content =>
        {
            content.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            content.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy");
            content.AddComponentParameter(2, "Style", "display: block; width: 100%");
            content.AddComponentParameter(3, "Name", "ReviewedDateTime");
            content.AddComponentParameter(4, "Visible", false);
            AddBinding(content, 5, dieselTankMonitoring.ReviewedDateTime, value => dieselTankMonitoring.ReviewedDateTime = value, () => dieselTankMonitoring.ReviewedDateTime);
            content.CloseComponent();
        });
    }

    /// <summary>
    /// Save has no Click handler. As a Submit-type button, it triggers the template form's submit,
    /// which leads to FormSubmit.
    /// </summary>
    private void BuildButtons(RenderTreeBuilder builder)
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
    /// Uses sequence numbers from sequence to sequence+5. A null visibility omits the Visible
    /// parameter. The helper slot carries the required validator, and callers that pass no
    /// validator add no Helper.
    /// </summary>
    private static void AddFormField(RenderTreeBuilder builder, int sequence, string text, bool? visible, RenderFragment content, RenderFragment helper = null)
    {
        builder.OpenComponent<RadzenFormField>(sequence);
        builder.AddComponentParameter(sequence + 1, "Text", text);
        builder.AddComponentParameter(sequence + 2, "Variant", Variant.Outlined);
        if (visible.HasValue)
        {
            builder.AddComponentParameter(sequence + 3, "Visible", visible.Value);
        }
        builder.AddAttribute(sequence + 4, "ChildContent", content);
        if (helper != null)
        {
            builder.AddAttribute(sequence + 5, "Helper", helper);
        }
        builder.CloseComponent();
    }

    private void AddBinding<TValue>(RenderTreeBuilder builder, int sequence, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression)
    {
        builder.AddComponentParameter(sequence, "Value", value);
        builder.AddComponentParameter(sequence + 1, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
        builder.AddComponentParameter(sequence + 2, "ValueExpression", valueExpression);
    }

    /// <summary>
    /// The Component string must match the Name given to the input. For example, "TankId" pairs
    /// with the dropdown whose Name is "TankId". The fragment is placed into the form field's
    /// Helper slot.
    /// </summary>
    private static RenderFragment RequiredValidator(string component, string text) => builder =>
    {
        builder.OpenComponent<RadzenRequiredValidator>(0);
        builder.AddComponentParameter(1, "Component", component);
        builder.AddComponentParameter(2, "Text", text);
        builder.CloseComponent();
    };

    }
}
