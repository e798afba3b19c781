/*
 * A Blazor page, reachable only by authorised users at its route, that builds in code a form for
 * creating one fire hydrant system checklist record. OnInitializedAsync creates the model and sets
 * its defaults. BuildRenderTree then nests BuildColumn, BuildFormContent, BuildFields and
 * BuildButtons. Each field comes from the TextBox, DropDown or DatePicker helper, wrapped by
 * AddFormField, and writes straight into the shared model through a setter lambda. On submit,
 * FormSubmit passes the model to the checklist service and closes the Radzen dialog with it; a
 * failure sets errorVisible, which the alert reads on the next render. Cancel closes the dialog
 * with null.
 */
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Checklist2;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System;
using System.Security.Claims;

namespace BriviTro.Components.Pages
{
  [Authorize]
    [Route("/add-fire-hydrant-system-checklist")]
    public class AddFireHydrantSystemChecklist : ComponentBase
    {
        /// <summary>
        /// Shared by all three input helpers so that every editor stretches to the full width of
        /// its form field.
        /// </summary>
        private const string FieldStyle = "display: block; width: 100%";

        /// <summary>
        /// Set to true only in FormSubmit's catch block, and nothing in this class sets it back to
        /// false. BuildColumn reads it on each render to show or hide the error alert.
        /// </summary>
        protected bool errorVisible;

        /// <summary>
        /// The single model instance for the whole form. Every editor writes into it, and the same
        /// object is passed to the service and returned as the dialog result.
        /// </summary>
        protected FireHydrantSystemChecklist fireHydrantSystemChecklist;

    /// <summary>
    /// These option lists feed DropDown's Data. The chosen string is stored as-is in the bound
    /// model property.
    /// </summary>
    private List<string> workingstatus = new List<string>() { 
            "Normal",
            "Abnormal"
    };

    private List<string> yesno = new List<string>() { 
            "Yes",
            "No"
    };

    /// <summary>
    /// Used by three fields: engine oil, diesel and water sump level.
    /// </summary>
    private List<string> withinlimit = new List<string>() { 
            "Within Limit",
            "Not Within Limit"
    };

    private List<string> panelmode = new List<string>() { 
            "Auto",
            "Manual"
    };

    private List<string> leakagestatus = new List<string>() { 
            "No Leakage",
            "Found Leakage"
    };

    private List<string> condition = new List<string>() { 
            "Found Ok",
            "Found Not Ok"
    };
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
        /// FormSubmit uses this service to save the new record.
        /// </summary>
        [Inject]
        public LANRAVEX_Checklist2Service AOL_Checklist2Service { get; set; }

        /// <summary>
        /// This method contains no await, so it finishes before the first render. That matters
        /// because BuildFields dereferences the model without a null check.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            fireHydrantSystemChecklist = new FireHydrantSystemChecklist();
// DoneDatetime gets the current time of day, while ChecklistDate below gets today at midnight.
fireHydrantSystemChecklist.DoneDatetime = DateTime.Now;
fireHydrantSystemChecklist.ChecklistDate = DateTime.Today;
            // The Approval Status text box is read-only, so every record created from this form is
            // saved with this value.
            fireHydrantSystemChecklist.ApprovalStatus = "Pending";
        }

    [Inject]
    protected SecurityService Security { get; set; }

        protected async Task FormSubmit()
        {
            try
            {
                await AOL_Checklist2Service.CreateFireHydrantSystemChecklist(fireHydrantSystemChecklist);
                // This line runs only if the create call did not throw, so the caller gets the
                // model back only after a successful save.
                DialogService.Close(fireHydrantSystemChecklist);
            }
            catch (Exception ex)
            {
                // Any exception leaves the dialog open with the entered values intact. The alert
                // appears when the component re-renders after this handler returns.
                errorVisible = true;
            }
        }

        /// <summary>
        /// Closing with null lets the caller tell a cancel apart from a save, which returns the
        /// model.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// The render tree is built by hand: a page title, then a column with SizeMD 12 (full width
        /// on medium screens) whose content comes from BuildColumn.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Add FireHydrantSystemChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(2);
            builder.AddAttribute(3, "SizeMD", (int?)12);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumn);
            builder.CloseComponent();
        }

        /// <summary>
        /// Both Visible values are read when this fragment runs. The alert follows errorVisible,
        /// and the form renders only when the model exists.
        /// </summary>
        private void BuildColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddAttribute(1, "Shade", Shade.Lighter);
            builder.AddAttribute(2, "Variant", Variant.Flat);
            builder.AddAttribute(3, "Size", AlertSize.Small);
            builder.AddAttribute(4, "AlertStyle", AlertStyle.Danger);
            builder.AddAttribute(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save FireHydrantSystemChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<FireHydrantSystemChecklist>>(7);
            builder.AddAttribute(8, "Data", fireHydrantSystemChecklist);
            builder.AddAttribute(9, "Visible", fireHydrantSystemChecklist != null);
            builder.AddAttribute(10, "Submit", EventCallback.Factory.Create<FireHydrantSystemChecklist>(this, FormSubmit));
            // The EditContext argument is ignored. Every context gets the same BuildFormContent
            // fragment.
            builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
        }

        /// <summary>
        /// Two vertical sections: the stacked fields, then a horizontal button row aligned to the
        /// end.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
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

        /// <summary>
        /// The visible flag only hides the editor, so values behind hidden fields are still saved.
        /// For example, ChecklistDate is hidden and keeps today's date from OnInitializedAsync,
        /// while PanelManualMode and PanelAutoMode stay at the model's initial values.
        /// </summary>
        private void BuildFields(RenderTreeBuilder builder)
        {
            // Only this field passes a helper, a required validator that finds its input through
            // the shared name "ChecklistDate".
            AddFormField(builder, "Checklist Date", false,
                DatePicker<DateTime>("ChecklistDate", fireHydrantSystemChecklist.ChecklistDate, value => fireHydrantSystemChecklist.ChecklistDate = value, () => fireHydrantSystemChecklist.ChecklistDate, false),
                RequiredValidator("ChecklistDate", "ChecklistDate is required"));

            // MaxLength 50 caps the typed input at 50 characters.
            AddFormField(builder, "Fire Hydrant Id", true,
                TextBox("FireHydrantId", 50L, fireHydrantSystemChecklist.FireHydrantId, value => fireHydrantSystemChecklist.FireHydrantId = value, () => fireHydrantSystemChecklist.FireHydrantId));

            AddFormField(builder, "Check Battery Voltage", true,
                TextBox("BatteryCondition", 50L, fireHydrantSystemChecklist.BatteryCondition, value => fireHydrantSystemChecklist.BatteryCondition = value, () => fireHydrantSystemChecklist.BatteryCondition));

            // For drop-downs, the third argument is a string passed on as the MaxLength attribute.
            AddFormField(builder, "Engine Oil Level", true,
                DropDown(withinlimit, "EngineOilLevel", "50", fireHydrantSystemChecklist.EngineOilLevel, value => fireHydrantSystemChecklist.EngineOilLevel = value, () => fireHydrantSystemChecklist.EngineOilLevel));

            AddFormField(builder, "Diesel Level", true,
                DropDown(withinlimit, "DieselLevel", "50", fireHydrantSystemChecklist.DieselLevel, value => fireHydrantSystemChecklist.DieselLevel = value, () => fireHydrantSystemChecklist.DieselLevel));

            AddFormField(builder, "Control Panel Mode", true,
                DropDown(panelmode, "ControlPanelMode", "20", fireHydrantSystemChecklist.ControlPanelMode, value => fireHydrantSystemChecklist.ControlPanelMode = value, () => fireHydrantSystemChecklist.ControlPanelMode));

            AddFormField(builder, "Panel Manual Mode", false,
                DropDown(panelmode, "PanelManualMode", "10", fireHydrantSystemChecklist.PanelManualMode, value => fireHydrantSystemChecklist.PanelManualMode = value, () => fireHydrantSystemChecklist.PanelManualMode, false));

            AddFormField(builder, "Leakage Status", true,
                DropDown(leakagestatus, "LeakageStatus", "50", fireHydrantSystemChecklist.LeakageStatus, value => fireHydrantSystemChecklist.LeakageStatus = value, () => fireHydrantSystemChecklist.LeakageStatus));

            AddFormField(builder, "Engine Condition", true,
                DropDown(condition, "EngineCondition", "50", fireHydrantSystemChecklist.EngineCondition, value => fireHydrantSystemChecklist.EngineCondition = value, () => fireHydrantSystemChecklist.EngineCondition));

            AddFormField(builder, "Water Sump Level", true,
                DropDown(withinlimit, "WaterSumpLevel", "50", fireHydrantSystemChecklist.WaterSumpLevel, value => fireHydrantSystemChecklist.WaterSumpLevel = value, () => fireHydrantSystemChecklist.WaterSumpLevel));

            AddFormField(builder, "Check Pressure Switch", true,
                DropDown(condition, "CoolantLevel", "50", fireHydrantSystemChecklist.CoolantLevel, value => fireHydrantSystemChecklist.CoolantLevel = value, () => fireHydrantSystemChecklist.CoolantLevel));

            AddFormField(builder, "Panel Auto Mode", false,
                DropDown(panelmode, "PanelAutoMode", "10", fireHydrantSystemChecklist.PanelAutoMode, value => fireHydrantSystemChecklist.PanelAutoMode = value, () => fireHydrantSystemChecklist.PanelAutoMode, false));

            // A null maxLength makes TextBox skip the MaxLength attribute, so Remark has no length
            // cap here.
            AddFormField(builder, "Remark", true,
                TextBox("Remark", null, fireHydrantSystemChecklist.Remark, value => fireHydrantSystemChecklist.Remark = value, () => fireHydrantSystemChecklist.Remark));

            // Read-only, so the "Pending" value set at initialisation cannot be edited.
            AddFormField(builder, "Approval Status", true,
                TextBox("ApprovalStatus", 20L, fireHydrantSystemChecklist.ApprovalStatus, value => fireHydrantSystemChecklist.ApprovalStatus = value, () => fireHydrantSystemChecklist.ApprovalStatus, readOnly: true));

            AddFormField(builder, "Done By", true,
                TextBox("DoneBy", 100L, fireHydrantSystemChecklist.DoneBy, value => fireHydrantSystemChecklist.DoneBy = value, () => fireHydrantSystemChecklist.DoneBy));

            // TValue is DateTime? here because the property is nullable; ChecklistDate uses
            // DateTime. TValue must match the property type, since the setter and ValueExpression
            // are typed by it.
            AddFormField(builder, "Done Datetime", true,
                DatePicker<DateTime?>("DoneDatetime", fireHydrantSystemChecklist.DoneDatetime, value => fireHydrantSystemChecklist.DoneDatetime = value, () => fireHydrantSystemChecklist.DoneDatetime));

            // Hidden twice, at the wrapper and at the text box, yet it stays bound to the model.
            AddFormField(builder, "Reviewed By", false,
                TextBox("ReviewedBy", 100L, fireHydrantSystemChecklist.ReviewedBy, value => fireHydrantSystemChecklist.ReviewedBy = value, () => fireHydrantSystemChecklist.ReviewedBy, visible: false));

            AddFormField(builder, "Reviewed Datetime", false,
                DatePicker<DateTime?>("ReviewedDatetime", fireHydrantSystemChecklist.ReviewedDatetime, value => fireHydrantSystemChecklist.ReviewedDatetime = value, () => fireHydrantSystemChecklist.ReviewedDatetime, false));
        }

        /// <summary>
        /// Save has no Click handler. As a submit button it triggers the form's submit, which leads
        /// to FormSubmit. Cancel is a plain button that only runs CancelButtonClick.
        /// </summary>
        private void BuildButtons(RenderTreeBuilder builder)
        {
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
        /// Helper is optional. The attribute is added only when one is given, so otherwise
        /// RadzenFormField receives no Helper parameter.
        /// </summary>
        private void AddFormField(RenderTreeBuilder builder, string text, bool visible, RenderFragment content, RenderFragment helper = null)
        {
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "Variant", Variant.Outlined);
            builder.AddAttribute(3, "Visible", visible);
            builder.AddAttribute(4, "ChildContent", content);
            if (helper != null)
            {
                builder.AddAttribute(5, "Helper", helper);
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// The validator finds its input by the string in Component, which must equal that input's
        /// Name attribute.
        /// </summary>
        private RenderFragment RequiredValidator(string component, string text) => builder =>
        {
            builder.OpenComponent<RadzenRequiredValidator>(0);
            builder.AddAttribute(1, "Component", component);
            builder.AddAttribute(2, "Text", text);
            builder.CloseComponent();
        };

        /// <summary>
        /// Returns a deferred fragment that captures the value current when BuildFields ran.
        /// BuildFields runs again on every render, so the displayed value follows the model.
        /// Creating the callback with this as receiver makes the component re-render after the
        /// setter writes the model.
        /// </summary>
        private RenderFragment TextBox(string name, long? maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression, bool readOnly = false, bool visible = true) => builder =>
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddAttribute(1, "Style", FieldStyle);
            builder.AddAttribute(2, "Name", name);
            if (maxLength.HasValue)
            {
                builder.AddAttribute(3, "MaxLength", maxLength);
            }
            builder.AddAttribute(4, "ReadOnly", readOnly);
            builder.AddAttribute(5, "Visible", visible);
            builder.AddAttribute(6, "Value", value);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(8, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Options come from the given list. Value, ValueChanged and ValueExpression form the same
        /// two-way binding as in TextBox.
        /// </summary>
        private RenderFragment DropDown(IEnumerable<string> data, string name, string maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression, bool visible = true) => builder =>
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddAttribute(1, "Data", data);
            builder.AddAttribute(2, "Style", FieldStyle);
            builder.AddAttribute(3, "Name", name);
            builder.AddAttribute(4, "MaxLength", maxLength);
            builder.AddAttribute(5, "Visible", visible);
            builder.AddAttribute(6, "Value", value);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(8, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Value is typed object because it is only forwarded as an attribute. The date is shown as
        /// day/month/year.
        /// </summary>
        private RenderFragment DatePicker<TValue>(string name, object value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression, bool visible = true) => builder =>
        {
            builder.OpenComponent<RadzenDatePicker<TValue>>(0);
            builder.AddAttribute(1, "DateFormat", "dd/MM/yyyy ");
            builder.AddAttribute(2, "Style", FieldStyle);
            builder.AddAttribute(3, "Name", name);
            builder.AddAttribute(4, "Visible", visible);
            builder.AddAttribute(5, "Value", value);
            builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddAttribute(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };
    }
}
