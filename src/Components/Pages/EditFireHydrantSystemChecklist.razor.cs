/*
 * Loads the fire hydrant checklist record for LogId when the component initializes, stamps its
 * reviewed time, and builds the edit form in code with RenderTreeBuilder. BuildRenderTree nests
 * helpers: the column holds an error alert and a template form, and the form holds a field stack
 * and a button row. Each field helper binds its input to one property of the loaded record through
 * getter, setter and expression lambdas, so edits change that shared object in place. Saving sends
 * the object to the service and closes the dialog with it; a failed save sets errorVisible so the
 * alert appears, and cancel closes with null.
 */
using BriviTro;
using BriviTro.Models;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.JSInterop;
using BriviTro.Models.LANRAVEX_Checklist2;

namespace BriviTro.Components.Pages
{
	/// <summary>
	/// The route template has no segment for LogId, so a plain navigation to this path leaves LogId
	/// at its default of 0; a caller must supply it as a component parameter.
	/// </summary>
	[RouteAttribute("/edit-fire-hydrant-system-checklist")]
	[Authorize]
	public class EditFireHydrantSystemChecklist : ComponentBase
	{
		/// <summary>
		/// Set to true only when a save throws; nothing here sets it back to false, so once shown
		/// the danger alert stays visible while this component lives.
		/// </summary>
		protected bool errorVisible;
		/// <summary>
		/// Null until the load in OnInitializedAsync finishes; the form's Visible parameter tests
		/// it so the fields are hidden before the record arrives.
		/// </summary>
		protected BriviTro.Models.LANRAVEX_Checklist2.FireHydrantSystemChecklist fireHydrantSystemChecklist;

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
        /// Used for both the initial load and the update, in each case keyed by LogId.
        /// </summary>
        [Inject]
        public LANRAVEX_Checklist2Service AOL_Checklist2Service { get; set; }
        /// <summary>
        /// Serves as the lookup key in OnInitializedAsync and again as the key passed to the update
        /// in FormSubmit.
        /// </summary>
        [Parameter]
        public int LogId { get; set; }
		/// <summary>
		/// Fixed choices offered by the approval dropdown; the bound property can still hold a
		/// value outside this list if the loaded record had one.
		/// </summary>
		private List<string> status = new List<string>(){
			"Approved",
			"Rejected",
		};
        protected override async Task OnInitializedAsync()
        {
            // The result is dereferenced on the next line without a check, so this relies on the
            // service returning a record for LogId.
            fireHydrantSystemChecklist = await AOL_Checklist2Service.GetFireHydrantSystemChecklistByLogId(LogId);
            // Overwrites the stored reviewed time with the local clock each time the dialog opens;
            // the new value is persisted only if the user saves.
            fireHydrantSystemChecklist.ReviewedDatetime = DateTime.Now;
        }
        [Inject]
		protected SecurityService Security { get; set; }

		/// <summary>
		/// Invoked through the template form's Submit callback, which Radzen raises only after
		/// validation passes; it ignores the model argument and saves the field directly.
		/// </summary>
		protected async Task FormSubmit()
		{
			try
			{
				await AOL_Checklist2Service.UpdateFireHydrantSystemChecklist(LogId, fireHydrantSystemChecklist);
				// Returns the edited object as the dialog result so the opener can tell a save
				// from a cancel, which returns null.
				DialogService.Close(fireHydrantSystemChecklist);
			}
			catch (Exception ex)
			{
				// The exception details are discarded; Blazor re-renders after the event callback
				// completes, and that render passes the new flag to the alert.
				errorVisible = true;
			}
		}

		protected async Task CancelButtonClick(MouseEventArgs args)
		{
			DialogService.Close(null);
		}

		/// <summary>
		/// Sequence numbers are literal constants that Blazor uses to diff renders, so they must
		/// stay unique and in increasing order within each builder.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<PageTitle>(0);
			builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Edit FireHydrantSystemChecklist")));
			builder.CloseComponent();

			builder.OpenComponent<RadzenColumn>(2);
			builder.AddComponentParameter(3, "SizeMD", (int?)12);
			builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildColumnContent);
			builder.CloseComponent();
		}

		private void BuildColumnContent(RenderTreeBuilder builder)
		{
			builder.OpenComponent<RadzenAlert>(0);
			builder.AddComponentParameter(1, "Shade", Shade.Lighter);
			builder.AddComponentParameter(2, "Variant", Variant.Flat);
			builder.AddComponentParameter(3, "Size", AlertSize.Small);
			builder.AddComponentParameter(4, "AlertStyle", AlertStyle.Danger);
			builder.AddComponentParameter(5, "Visible", errorVisible);
			builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, "Cannot save FireHydrantSystemChecklist")));
			builder.CloseComponent();

			builder.OpenComponent<RadzenTemplateForm<BriviTro.Models.LANRAVEX_Checklist2.FireHydrantSystemChecklist>>(7);
			builder.AddComponentParameter(8, "Data", fireHydrantSystemChecklist);
			// Hides the form and its fields while the record is still null.
			builder.AddComponentParameter(9, "Visible", fireHydrantSystemChecklist != null);
			builder.AddComponentParameter(10, "Submit", EventCallback.Factory.Create<BriviTro.Models.LANRAVEX_Checklist2.FireHydrantSystemChecklist>(this, FormSubmit));
			// The form supplies an EditContext, but this fragment ignores it and hands back
			// BuildFormContent as the child content.
			builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
			builder.CloseComponent();
		}

		private void BuildFormContent(RenderTreeBuilder builder)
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

		/// <summary>
		/// Each helper receives its own region sequence number, 0 through 17, and the call order is
		/// the on-screen order. The labels are what users see and need not match the bound
		/// property, as with Check Battery Voltage bound to BatteryCondition.
		/// </summary>
		private void BuildFields(RenderTreeBuilder builder)
		{
			// Only this field passes required text, so it is the only one that gets a required
			// validator.
			AddDateField(builder, 0, "Checklist Date", "ChecklistDate",
				() => fireHydrantSystemChecklist.ChecklistDate,
				value => fireHydrantSystemChecklist.ChecklistDate = value,
				() => fireHydrantSystemChecklist.ChecklistDate,
				"ChecklistDate is required");
			AddTextField(builder, 1, "Fire Hydrant Id", "FireHydrantId", 50, true, true,
				() => fireHydrantSystemChecklist.FireHydrantId,
				value => fireHydrantSystemChecklist.FireHydrantId = value,
				() => fireHydrantSystemChecklist.FireHydrantId);
			AddTextField(builder, 2, "Check Battery Voltage", "BatteryCondition", 50, true, true,
				() => fireHydrantSystemChecklist.BatteryCondition,
				value => fireHydrantSystemChecklist.BatteryCondition = value,
				() => fireHydrantSystemChecklist.BatteryCondition);
			AddTextField(builder, 3, "Engine Oil Level", "EngineOilLevel", 50, true, true,
				() => fireHydrantSystemChecklist.EngineOilLevel,
				value => fireHydrantSystemChecklist.EngineOilLevel = value,
				() => fireHydrantSystemChecklist.EngineOilLevel);
			AddTextField(builder, 4, "Diesel Level", "DieselLevel", 50, true, true,
				() => fireHydrantSystemChecklist.DieselLevel,
				value => fireHydrantSystemChecklist.DieselLevel = value,
				() => fireHydrantSystemChecklist.DieselLevel);
			AddTextField(builder, 5, "Control Panel Mode", "ControlPanelMode", 20, true, true,
				() => fireHydrantSystemChecklist.ControlPanelMode,
				value => fireHydrantSystemChecklist.ControlPanelMode = value,
				() => fireHydrantSystemChecklist.ControlPanelMode);
			// Hidden but still bound, so its loaded value goes back to the service unchanged when
			// the record is saved; Panel Auto Mode works the same way.
			AddTextField(builder, 6, "Panel Manual Mode", "PanelManualMode", 10, true, false,
				() => fireHydrantSystemChecklist.PanelManualMode,
				value => fireHydrantSystemChecklist.PanelManualMode = value,
				() => fireHydrantSystemChecklist.PanelManualMode);
			AddTextField(builder, 7, "Leakage Status", "LeakageStatus", 50, true, true,
				() => fireHydrantSystemChecklist.LeakageStatus,
				value => fireHydrantSystemChecklist.LeakageStatus = value,
				() => fireHydrantSystemChecklist.LeakageStatus);
			AddTextField(builder, 8, "Engine Condition", "EngineCondition", 50, true, true,
				() => fireHydrantSystemChecklist.EngineCondition,
				value => fireHydrantSystemChecklist.EngineCondition = value,
				() => fireHydrantSystemChecklist.EngineCondition);
			AddTextField(builder, 9, "Water Sump Level", "WaterSumpLevel", 50, true, true,
				() => fireHydrantSystemChecklist.WaterSumpLevel,
				value => fireHydrantSystemChecklist.WaterSumpLevel = value,
				() => fireHydrantSystemChecklist.WaterSumpLevel);
			AddTextField(builder, 10, "Check Pressure Switch", "CoolantLevel", 50, true, true,
				() => fireHydrantSystemChecklist.CoolantLevel,
				value => fireHydrantSystemChecklist.CoolantLevel = value,
				() => fireHydrantSystemChecklist.CoolantLevel);
			AddTextField(builder, 11, "Panel Auto Mode", "PanelAutoMode", 10, true, false,
				() => fireHydrantSystemChecklist.PanelAutoMode,
				value => fireHydrantSystemChecklist.PanelAutoMode = value,
				() => fireHydrantSystemChecklist.PanelAutoMode);
			// Passes null for maxLength, so no length cap is set; with Reviewed By, this is one of
			// the two text fields left editable.
			AddTextField(builder, 12, "Remark", "Remark", null, false, true,
				() => fireHydrantSystemChecklist.Remark,
				value => fireHydrantSystemChecklist.Remark = value,
				() => fireHydrantSystemChecklist.Remark);
			AddApprovalStatusField(builder, 13);
			AddTextField(builder, 14, "Done By", "DoneBy", 100, true, true,
				() => fireHydrantSystemChecklist.DoneBy,
				value => fireHydrantSystemChecklist.DoneBy = value,
				() => fireHydrantSystemChecklist.DoneBy);
			AddDateField(builder, 15, "Done Datetime", "DoneDatetime",
				() => fireHydrantSystemChecklist.DoneDatetime,
				value => fireHydrantSystemChecklist.DoneDatetime = value,
				() => fireHydrantSystemChecklist.DoneDatetime);
			// Editable with a cap of 100 characters, unlike the read-only Done By.
			AddTextField(builder, 16, "Reviewed By", "ReviewedBy", 100, false, true,
				() => fireHydrantSystemChecklist.ReviewedBy,
				value => fireHydrantSystemChecklist.ReviewedBy = value,
				() => fireHydrantSystemChecklist.ReviewedBy);
			AddDateField(builder, 17, "Reviewed Datetime", "ReviewedDatetime",
				() => fireHydrantSystemChecklist.ReviewedDatetime,
				value => fireHydrantSystemChecklist.ReviewedDatetime = value,
				() => fireHydrantSystemChecklist.ReviewedDatetime);
		}

		/// <summary>
		/// Wraps the field in a region so the inner sequence numbers 0 to 8 can repeat across calls
		/// without clashing. getValue is read at render time, setValue becomes ValueChanged, and
		/// valueExpression lets the form identify the bound property for validation.
		/// </summary>
		private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string name, long? maxLength, bool readOnly, bool visible,
			Func<string> getValue, Action<string> setValue, Expression<Func<string>> valueExpression)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<RadzenFormField>(0);
			builder.AddComponentParameter(1, "Text", label);
			builder.AddComponentParameter(2, "Variant", Variant.Outlined);
			// A hidden field sets Visible to false on both the outer form field and the text box
			// inside it.
			if (!visible)
			{
				builder.AddComponentParameter(3, "Visible", false);
			}
			builder.AddAttribute(4, "ChildContent", (RenderFragment)(field =>
			{
				field.OpenComponent<RadzenTextBox>(0);
				field.AddComponentParameter(1, "Style", "display: block; width: 100%");
				field.AddComponentParameter(2, "Name", name);
				// Leaves MaxLength unset when no value is given, as with Remark.
				if (maxLength.HasValue)
				{
					field.AddComponentParameter(3, "MaxLength", maxLength);
				}
				field.AddComponentParameter(4, "ReadOnly", readOnly);
				if (!visible)
				{
					field.AddComponentParameter(5, "Visible", false);
				}
				field.AddComponentParameter(6, "Value", getValue());
				field.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
				field.AddComponentParameter(8, "ValueExpression", valueExpression);
				field.CloseComponent();
			}));
			builder.CloseComponent();
			builder.CloseRegion();
		}

		/// <summary>
		/// Generic so one helper can serve date properties of whichever type each property
		/// declares, for example nullable or not. The format shows the day, month and four-digit
		/// year with a trailing space and no time part.
		/// </summary>
		private void AddDateField<TValue>(RenderTreeBuilder builder, int sequence, string label, string name,
			Func<TValue> getValue, Action<TValue> setValue, Expression<Func<TValue>> valueExpression, string requiredText = null)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<RadzenFormField>(0);
			builder.AddComponentParameter(1, "Text", label);
			builder.AddComponentParameter(2, "Variant", Variant.Outlined);
			builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
			{
				field.OpenComponent<RadzenDatePicker<TValue>>(0);
				field.AddComponentParameter(1, "DateFormat", "dd/MM/yyyy ");
				field.AddComponentParameter(2, "Style", "display: block; width: 100%");
				field.AddComponentParameter(3, "Name", name);
				// Every date picker is read-only, so ValueChanged is not raised by typing or
				// picking.
				field.AddComponentParameter(4, "ReadOnly", true);
				// Boxed to object so the generic value can be passed as a parameter regardless of
				// TValue.
				field.AddComponentParameter(5, "Value", (object)getValue());
				field.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
				field.AddComponentParameter(7, "ValueExpression", valueExpression);
				field.CloseComponent();
			}));
			// Adds the Helper slot only when required text is given; the validator finds its input
			// by Name, so the name passed here must match the picker's Name parameter.
			if (requiredText != null)
			{
				builder.AddAttribute(4, "Helper", (RenderFragment)(helper =>
				{
					helper.OpenComponent<RadzenRequiredValidator>(0);
					helper.AddComponentParameter(1, "Component", name);
					helper.AddComponentParameter(2, "Text", requiredText);
					helper.CloseComponent();
				}));
			}
			builder.CloseComponent();
			builder.CloseRegion();
		}

		/// <summary>
		/// Binds the dropdown directly to ApprovalStatus, choosing from the status list; it is the
		/// one editable input that is not a text box.
		/// </summary>
		private void AddApprovalStatusField(RenderTreeBuilder builder, int sequence)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<RadzenFormField>(0);
			builder.AddComponentParameter(1, "Text", "Approval Status");
			builder.AddComponentParameter(2, "Variant", Variant.Outlined);
			builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
			{
				field.OpenComponent<RadzenDropDown<string>>(0);
				field.AddComponentParameter(1, "Data", status);
				field.AddComponentParameter(2, "Style", "display: block; width: 100%");
				field.AddComponentParameter(3, "Name", "ApprovalStatus");
				field.AddAttribute(4, "MaxLength", "20");
				field.AddComponentParameter(5, "Value", fireHydrantSystemChecklist.ApprovalStatus);
				field.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => fireHydrantSystemChecklist.ApprovalStatus = value));
				field.AddComponentParameter(7, "ValueExpression", (Expression<Func<string>>)(() => fireHydrantSystemChecklist.ApprovalStatus));
				field.CloseComponent();
			}));
			builder.CloseComponent();
			builder.CloseRegion();
		}

		/// <summary>
		/// Save has no Click handler; as a submit button, it triggers the surrounding template
		/// form, which validates and then calls FormSubmit.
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
			// Cancel bypasses form submission and validation and closes the dialog without calling
			// the service.
			builder.AddComponentParameter(10, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
			builder.CloseComponent();
		}
	}
}
