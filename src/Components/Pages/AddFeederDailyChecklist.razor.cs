/*
 * A form page, reached at /add-feeder-daily-checklist and open only to authorized users, creates
 * one new FeederDailyChecklist record and saves it through LANRAVEX_ChecklistService.
 * OnInitializedAsync seeds a single model instance with defaults, and every input built in
 * BuildRenderTree and its helpers reads from that instance and writes back to it through its
 * ValueChanged callback. Changing the panel, the opening reading or the closing reading calls
 * CalculateUnits, which rewrites the read-only Total Units value on the same model. A valid submit
 * runs FormSubmit, which saves the model and closes the dialog with it, or shows the danger alert
 * if saving throws. Cancel closes the dialog with null, so whoever opened the page through
 * DialogService gets back either the saved record or null.
 */
using BriviTro.Components;
using BriviTro.Models.LANRAVEX_Checklist;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Microsoft.Win32;
using Radzen;
using Radzen.Blazor;
using Radzen.Blazor.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// The page is built in C# rather than Razor markup, so the route and authorization come from
    /// these attributes and the UI comes from the BuildRenderTree override below.
    /// </summary>
    [Authorize]
    [Route("/add-feeder-daily-checklist")]
    public class AddFeederDailyChecklist : ComponentBase
    {
        /// <summary>
        /// Bound to the Visible parameter of the danger alert and read on each render. Only the
        /// catch block in FormSubmit sets it to true.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The one model instance that the whole form edits. It is created in OnInitializedAsync,
        /// bound field by field in BuildFormFields, passed to CreateFeederDailyChecklist, and
        /// handed back as the dialog result.
        /// </summary>
        protected FeederDailyChecklist feederDailyChecklist;

        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Used for both ways the page ends: FormSubmit closes the dialog with the saved model and
        /// CancelButtonClick closes it with null.
        /// </summary>
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        /// <summary>
        /// The persistence call in FormSubmit goes through this injected service. It is the only
        /// place in this class where data leaves the page.
        /// </summary>
        [Inject]
        public LANRAVEX_ChecklistService LANRAVEX_ChecklistService { get; set; }

        /// <summary>
        /// Runs before the first render, so the template form's Visible check (model != null) is
        /// already true and every binding has a live object to read.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The seeded values below are the only defaults this page supplies. Other properties
            // keep whatever the FeederDailyChecklist constructor leaves.
            feederDailyChecklist = new FeederDailyChecklist();
            // Every new record starts with this same fixed ChecklistId. Its form field is hidden,
            // so the user cannot change it here.
            feederDailyChecklist.ChecklistId = "000001";
            // DateTime.Now is local server time and is read separately for each property, so
            // DoneDateTime and ChecklistDate can differ by a few ticks.
            feederDailyChecklist.DoneDateTime = DateTime.Now;
            feederDailyChecklist.ChecklistDate = DateTime.Now;
            // Stores the current local time as 24-hour text. For example, 9:30 pm gives "21:30".
            feederDailyChecklist.TimeSlot = DateTime.Now.ToString("HH:mm");
            // This seeded value is what the hidden field labelled "Status" shows and submits.
            feederDailyChecklist.Remark = "Pending";
        }

        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Wired to the template form's Submit callback, which Radzen raises only after the form's
        /// validators pass. The Save button has no click handler of its own.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                // The dialog is closed only after this await completes. If the call throws, Close
                // is skipped and the form stays open with the user's input intact.
                await LANRAVEX_ChecklistService.CreateFeederDailyChecklist(feederDailyChecklist);
                // The same model object becomes the dialog result, so the caller receives the
                // instance that was just saved.
                DialogService.Close(feederDailyChecklist);
            }
            catch (System.Exception)
            {
                // The exception and its details are discarded. Blazor re-renders after the event
                // handler returns, so the alert with its fixed text appears.
                errorVisible = true;
            }
        }

        /// <summary>
        /// Reads both readings from the model, so it relies on the bound ValueChanged callbacks
        /// having already stored them. If either reading is null, TotalUnits keeps its previous
        /// value.
        /// </summary>
        private void CalculateUnits()
        {
            if (feederDailyChecklist.OpeningReading.HasValue && feederDailyChecklist.ClosingReading.HasValue)
            {
                decimal opening = feederDailyChecklist.OpeningReading.Value;
                decimal closing = feederDailyChecklist.ClosingReading.Value;
                // The default factor is 1, meaning the total is the plain difference between the
                // readings.
                decimal multiplier = 1;

                // This is an exact, case-sensitive string comparison against two entries of
                // panelNames. Any other panel name, or a null one, keeps the factor at 1.
                if (feederDailyChecklist.PanelName == "KWH * 10.000" || feederDailyChecklist.PanelName == "KVAH * 10.000")
                {
                    multiplier = 10000;
                }

                // For example, opening 120.5 and closing 125.75 give 5.25 units, or 52500 when the
                // panel is "KWH * 10.000". A closing reading below the opening reading gives a
                // negative total, because nothing clamps it.
                feederDailyChecklist.TotalUnits = (closing - opening) * multiplier;
            }
        }

        /// <summary>
        /// Closes without saving. Returning null lets the caller tell a cancel apart from a save,
        /// which returns the model.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Blazor diffs renders using these hard-coded sequence numbers. Each number must stay a
        /// constant that is unique and in source order within its builder, otherwise updates can
        /// reuse the wrong frames.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // PageTitle sets the browser document title while this page is shown.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(title => title.AddContent(2, "Add FeederDailyChecklist")));
            builder.CloseComponent();

            // A single full-width column (SizeMD 12) holds the error alert above the form.
            builder.OpenComponent<RadzenColumn>(4);
            builder.AddComponentParameter(5, "SizeMD", (int?)12);
            builder.AddAttribute(6, "ChildContent", new RenderFragment(column =>
            {
                column.OpenComponent<RadzenAlert>(7);
                column.AddComponentParameter(8, "Shade", Shade.Lighter);
                column.AddComponentParameter(9, "Variant", Variant.Flat);
                column.AddComponentParameter(10, "Size", AlertSize.Small);
                column.AddComponentParameter(11, "AlertStyle", AlertStyle.Danger);
                // Takes a snapshot of errorVisible at render time. The alert changes only when the
                // component re-renders.
                column.AddComponentParameter(12, "Visible", errorVisible);
                column.AddAttribute(13, "ChildContent", new RenderFragment(alert => alert.AddContent(14, "Cannot save FeederDailyChecklist")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<FeederDailyChecklist>>(16);
                column.AddComponentParameter(17, "Data", feederDailyChecklist);
                // The model is already set when the first render happens, so this evaluates to
                // true once OnInitializedAsync has run.
                column.AddComponentParameter(18, "Visible", feederDailyChecklist != null);
                // The typed callback wraps the parameterless FormSubmit. FormSubmit works on the
                // field feederDailyChecklist rather than on the argument the form passes.
                column.AddComponentParameter(19, "Submit", EventCallback.Factory.Create<FeederDailyChecklist>(this, FormSubmit));
                // The EditContext argument is ignored. The lambda returns BuildFormContent as the
                // RenderFragment for the form body.
                column.AddAttribute(20, "ChildContent", new RenderFragment<EditContext>(context => BuildFormContent));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out two stacks: the fields first, then a horizontal, right-aligned button row. The
        /// sequence numbers continue from the field builder's range.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder form)
        {
            form.OpenComponent<RadzenStack>(21);
            form.AddAttribute(22, "ChildContent", new RenderFragment(BuildFormFields));
            form.CloseComponent();

            form.OpenComponent<RadzenStack>(187);
            form.AddComponentParameter(188, "Style", "margin-top:1rem;");
            form.AddComponentParameter(189, "Orientation", Orientation.Horizontal);
            form.AddComponentParameter(190, "AlignItems", AlignItems.Center);
            form.AddComponentParameter(191, "JustifyContent", JustifyContent.End);
            form.AddComponentParameter(192, "Gap", "0.5rem");
            form.AddAttribute(193, "ChildContent", new RenderFragment(BuildButtons));
            form.CloseComponent();
        }

        /// <summary>
        /// Every field follows one pattern: a RadzenFormField label wraps an input that takes a
        /// Value, ValueChanged and ValueExpression triple. The triple gives two-way binding to the
        /// model, and ValueExpression lets validators locate the property. The Checklist Id,
        /// Checklist Date, Time Slot, Status, Reviewed By and Reviewed Date Time fields are hidden
        /// with Visible false. Their values still come from the model and are submitted with it.
        /// </summary>
        private void BuildFormFields(RenderTreeBuilder fields)
        {
            fields.OpenComponent<RadzenFormField>(23);
            fields.AddComponentParameter(24, "Text", "Checklist Id");
            fields.AddComponentParameter(25, "Variant", Variant.Outlined);
            fields.AddComponentParameter(26, "Visible", false);
            fields.AddAttribute(27, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenTextBox>(28);
                field.AddComponentParameter(29, "Style", "display: block; width: 100%");
                field.AddComponentParameter(30, "Name", "ChecklistId");
                // Limits the typed length of the ChecklistId to 150 characters.
                field.AddComponentParameter(31, "MaxLength", (long?)150L);
                field.AddComponentParameter(32, "Visible", false);
                field.AddComponentParameter(33, "Value", feederDailyChecklist.ChecklistId);
                field.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => feederDailyChecklist.ChecklistId = value));
                field.AddComponentParameter(35, "ValueExpression", (Expression<Func<string>>)(() => feederDailyChecklist.ChecklistId));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(37);
            fields.AddComponentParameter(38, "Text", "Checklist Date");
            fields.AddComponentParameter(39, "Variant", Variant.Outlined);
            fields.AddComponentParameter(40, "Visible", false);
            fields.AddAttribute(41, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenDatePicker<DateTime>>(42);
                // This picker's format includes hours and minutes, unlike the Done Date Time
                // picker below.
                field.AddComponentParameter(43, "DateFormat", "dd/MM/yyyy HH:mm");
                field.AddComponentParameter(44, "Style", "display: block; width: 100%");
                field.AddComponentParameter(45, "Name", "ChecklistDate");
                field.AddComponentParameter(46, "Visible", false);
                field.AddComponentParameter(47, "Value", feederDailyChecklist.ChecklistDate);
                field.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => feederDailyChecklist.ChecklistDate = value));
                field.AddComponentParameter(49, "ValueExpression", (Expression<Func<DateTime>>)(() => feederDailyChecklist.ChecklistDate));
                field.CloseComponent();
            }));
            // The validator finds its input through the Name "ChecklistDate". Renaming either side
            // breaks the link between them.
            fields.AddAttribute(50, "Helper", new RenderFragment(helper =>
            {
                helper.OpenComponent<RadzenRequiredValidator>(51);
                helper.AddComponentParameter(52, "Component", "ChecklistDate");
                helper.AddComponentParameter(53, "Text", "ChecklistDate is required");
                helper.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(55);
            fields.AddComponentParameter(56, "Text", "Time Slot");
            fields.AddComponentParameter(57, "Variant", Variant.Outlined);
            fields.AddComponentParameter(58, "Visible", false);
            fields.AddAttribute(59, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenDropDown<string>>(60);
                // The options for Time Slot come from the slot list.
                field.AddComponentParameter(61, "Data", slot);
                field.AddComponentParameter(62, "Style", "display: block; width: 100%");
                field.AddComponentParameter(63, "Name", "TimeSlot");
                field.AddAttribute(64, "MaxLength", "50");
                field.AddComponentParameter(65, "Value", feederDailyChecklist.TimeSlot);
                field.AddComponentParameter(66, "ValueChanged", EventCallback.Factory.Create<string>(this, value => feederDailyChecklist.TimeSlot = value));
                field.AddComponentParameter(67, "ValueExpression", (Expression<Func<string>>)(() => feederDailyChecklist.TimeSlot));
                field.CloseComponent();
            }));
            // Linked by the Name "TimeSlot" to the dropdown above, in the same way as the
            // ChecklistDate validator.
            fields.AddAttribute(68, "Helper", new RenderFragment(helper =>
            {
                helper.OpenComponent<RadzenRequiredValidator>(69);
                helper.AddComponentParameter(70, "Component", "TimeSlot");
                helper.AddComponentParameter(71, "Text", "TimeSlot is required");
                helper.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(73);
            fields.AddComponentParameter(74, "Text", "Panel Name");
            fields.AddComponentParameter(75, "Variant", Variant.Outlined);
            fields.AddAttribute(76, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenDropDown<string>>(77);
                // The multiplier depends on the panel name, so picking a different panel
                // recalculates the total from readings already entered.
                field.AddComponentParameter(78, "Change", EventCallback.Factory.Create<object>(this, args => CalculateUnits()));
                // The entries are shown in list order. Two of them switch CalculateUnits to a
                // factor of 10000.
                field.AddComponentParameter(79, "Data", panelNames);
                field.AddComponentParameter(80, "Style", "display: block; width: 100%");
                field.AddComponentParameter(81, "Name", "PanelName");
                field.AddAttribute(82, "MaxLength", "150");
                field.AddComponentParameter(83, "Value", feederDailyChecklist.PanelName);
                field.AddComponentParameter(84, "ValueChanged", EventCallback.Factory.Create<string>(this, value => feederDailyChecklist.PanelName = value));
                field.AddComponentParameter(85, "ValueExpression", (Expression<Func<string>>)(() => feederDailyChecklist.PanelName));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(87);
            fields.AddComponentParameter(88, "Text", "Opening Reading");
            fields.AddComponentParameter(89, "Variant", Variant.Outlined);
            fields.AddAttribute(90, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenNumeric<decimal?>>(91);
                field.AddComponentParameter(92, "Style", "display:block; width:100%");
                // Entering or changing the opening reading recalculates the total. Nothing happens
                // until the closing reading also has a value.
                field.AddComponentParameter(93, "Change", EventCallback.Factory.Create<decimal?>(this, value => CalculateUnits()));
                field.AddComponentParameter(94, "Name", "OpeningReading");
                field.AddComponentParameter(95, "Value", feederDailyChecklist.OpeningReading);
                field.AddComponentParameter(96, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => feederDailyChecklist.OpeningReading = value));
                field.AddComponentParameter(97, "ValueExpression", (Expression<Func<decimal?>>)(() => feederDailyChecklist.OpeningReading));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(99);
            fields.AddComponentParameter(100, "Text", "Closing Reading");
            fields.AddComponentParameter(101, "Variant", Variant.Outlined);
            fields.AddAttribute(102, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenNumeric<decimal?>>(103);
                field.AddComponentParameter(104, "Style", "display:block; width:100%");
                // Mirrors the opening reading. Whichever reading is entered second produces the
                // first total.
                field.AddComponentParameter(105, "Change", EventCallback.Factory.Create<decimal?>(this, value => CalculateUnits()));
                field.AddComponentParameter(106, "Name", "ClosingReading");
                field.AddComponentParameter(107, "Value", feederDailyChecklist.ClosingReading);
                field.AddComponentParameter(108, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => feederDailyChecklist.ClosingReading = value));
                field.AddComponentParameter(109, "ValueExpression", (Expression<Func<decimal?>>)(() => feederDailyChecklist.ClosingReading));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(111);
            fields.AddComponentParameter(112, "Text", "Total Units");
            fields.AddComponentParameter(113, "Variant", Variant.Outlined);
            fields.AddAttribute(114, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenNumeric<decimal?>>(115);
                field.AddComponentParameter(116, "Style", "display:block; width:100%");
                // Users cannot type here. The value changes only through CalculateUnits, and the
                // ValueChanged binding keeps the model in step if the component reports a change.
                field.AddComponentParameter(117, "ReadOnly", true);
                field.AddComponentParameter(118, "Name", "TotalUnits");
                field.AddComponentParameter(119, "Value", feederDailyChecklist.TotalUnits);
                field.AddComponentParameter(120, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => feederDailyChecklist.TotalUnits = value));
                field.AddComponentParameter(121, "ValueExpression", (Expression<Func<decimal?>>)(() => feederDailyChecklist.TotalUnits));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(123);
            // The label says Status, but the bound property is Remark, which is seeded with
            // "Pending".
            fields.AddComponentParameter(124, "Text", "Status");
            fields.AddComponentParameter(125, "Variant", Variant.Outlined);
            fields.AddComponentParameter(126, "Visible", false);
            fields.AddAttribute(127, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenTextBox>(128);
                field.AddComponentParameter(129, "Style", "display: block; width: 100%");
                field.AddComponentParameter(130, "Name", "Status");
                field.AddComponentParameter(131, "Value", feederDailyChecklist.Remark);
                field.AddComponentParameter(132, "ValueChanged", EventCallback.Factory.Create<string>(this, value => feederDailyChecklist.Remark = value));
                field.AddComponentParameter(133, "ValueExpression", (Expression<Func<string>>)(() => feederDailyChecklist.Remark));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(135);
            fields.AddComponentParameter(136, "Text", "Done By");
            fields.AddComponentParameter(137, "Variant", Variant.Outlined);
            fields.AddAttribute(138, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenTextBox>(139);
                field.AddComponentParameter(140, "Style", "display: block; width: 100%");
                field.AddComponentParameter(141, "Name", "DoneBy");
                // Limits the typed length of DoneBy to 100 characters. This is the only free-text
                // field the user can see.
                field.AddComponentParameter(142, "MaxLength", (long?)100L);
                field.AddComponentParameter(143, "Value", feederDailyChecklist.DoneBy);
                field.AddComponentParameter(144, "ValueChanged", EventCallback.Factory.Create<string>(this, value => feederDailyChecklist.DoneBy = value));
                field.AddComponentParameter(145, "ValueExpression", (Expression<Func<string>>)(() => feederDailyChecklist.DoneBy));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(147);
            fields.AddComponentParameter(148, "Text", "Done Date Time");
            fields.AddComponentParameter(149, "Variant", Variant.Outlined);
            fields.AddAttribute(150, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenDatePicker<DateTime?>>(151);
                // This format shows only the date. The time seeded in OnInitializedAsync is kept
                // in the model but is not displayed.
                field.AddComponentParameter(152, "DateFormat", "dd/MM/yyyy");
                field.AddComponentParameter(153, "Style", "display: block; width: 100%");
                field.AddComponentParameter(154, "Name", "DoneDateTime");
                field.AddComponentParameter(155, "Value", feederDailyChecklist.DoneDateTime);
                field.AddComponentParameter(156, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => feederDailyChecklist.DoneDateTime = value));
                field.AddComponentParameter(157, "ValueExpression", (Expression<Func<DateTime?>>)(() => feederDailyChecklist.DoneDateTime));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(159);
            fields.AddComponentParameter(160, "Text", "Reviewed By");
            fields.AddComponentParameter(161, "Variant", Variant.Outlined);
            // This field and Reviewed Date Time are hidden and never set by this page, so they are
            // submitted with whatever values the model already holds.
            fields.AddComponentParameter(162, "Visible", false);
            fields.AddAttribute(163, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenTextBox>(164);
                field.AddComponentParameter(165, "Style", "display: block; width: 100%");
                field.AddComponentParameter(166, "Name", "ReviewedBy");
                field.AddComponentParameter(167, "MaxLength", (long?)100L);
                field.AddComponentParameter(168, "Visible", false);
                field.AddComponentParameter(169, "Value", feederDailyChecklist.ReviewedBy);
                field.AddComponentParameter(170, "ValueChanged", EventCallback.Factory.Create<string>(this, value => feederDailyChecklist.ReviewedBy = value));
                field.AddComponentParameter(171, "ValueExpression", (Expression<Func<string>>)(() => feederDailyChecklist.ReviewedBy));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            fields.OpenComponent<RadzenFormField>(173);
            fields.AddComponentParameter(174, "Text", "Reviewed Date Time");
            fields.AddComponentParameter(175, "Variant", Variant.Outlined);
            fields.AddComponentParameter(176, "Visible", false);
            fields.AddAttribute(177, "ChildContent", new RenderFragment(field =>
            {
                field.OpenComponent<RadzenDatePicker<DateTime?>>(178);
                field.AddComponentParameter(179, "DateFormat", "dd/MM/yyyy");
                field.AddComponentParameter(180, "Style", "display: block; width: 100%");
                field.AddComponentParameter(181, "Name", "ReviewedDateTime");
                field.AddComponentParameter(182, "Visible", false);
                field.AddComponentParameter(183, "Value", feederDailyChecklist.ReviewedDateTime);
                field.AddComponentParameter(184, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => feederDailyChecklist.ReviewedDateTime = value));
                field.AddComponentParameter(185, "ValueExpression", (Expression<Func<DateTime?>>)(() => feederDailyChecklist.ReviewedDateTime));
                field.CloseComponent();
            }));
            fields.CloseComponent();
        }

        /// <summary>
        /// Save is a submit-type button with no Click handler, so it goes through the form's
        /// validation and then FormSubmit. Cancel calls CancelButtonClick directly and skips
        /// validation.
        /// </summary>
        private void BuildButtons(RenderTreeBuilder buttons)
        {
            buttons.OpenComponent<RadzenButton>(194);
            buttons.AddComponentParameter(195, "ButtonStyle", ButtonStyle.Primary);
            buttons.AddComponentParameter(196, "ButtonType", ButtonType.Submit);
            buttons.AddComponentParameter(197, "Icon", "save");
            buttons.AddComponentParameter(198, "Text", "Save");
            buttons.AddComponentParameter(199, "Variant", Variant.Flat);
            buttons.CloseComponent();

            buttons.OpenComponent<RadzenButton>(201);
            buttons.AddComponentParameter(202, "ButtonStyle", ButtonStyle.Light);
            buttons.AddComponentParameter(203, "Text", "Cancel");
            buttons.AddComponentParameter(204, "Variant", Variant.Flat);
            buttons.AddComponentParameter(205, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
            buttons.CloseComponent();
        }

        private List<string> type = new List<string> { "O2", "LEL", "CO2", "H2" };
        /// <summary>
        /// The order of this list is the order the Panel Name dropdown shows. The two "* 10.000"
        /// entries must match the literals in CalculateUnits exactly.
        /// </summary>
        private List<string> panelNames = new List<string>
        {
            "Sprinkler Panel Pump Room",
            "C-Block LANRAVEX AHU / ACU Panel",
            "E-Block PCC Panel",
            "LT Room D-Block Critical Panel Terrace",
            "Utility Panel MCT Room",
            "LANRAVEX Raw Power Panel C-Block Terrace",
            "LT Room Critical UPS Panel",
            "Air Cooling Exhaust Panel A-Block Terrace",
            "AC Panel - Admin Block",
            "Air Cooling & Exhaust Panel B-Block Terrace",
            "Chiller Panel B-Block Terrace",
            "Raw Power Panel B-Block Terrace",
            "Source -2 E Block Temporary",
            "LT Room Non Critical UPS Panel",
            "Raw Power Panel A-Block Terrace",
            "C B-Block Terrace LT Room D-Block Non Critical Panel",
            "Main Lighting Panel",
            "C-Block Lighting Panel",
            "Data Center -01",
            "Data Center -02",
            "D Block Non Critical",
            "D Block Critical",
            "ADTL Load",
            "D NON Block Critical",
            "APSL Business Block",
            "NMR 600",
            "ETP KWH(A)",
            "APSL Store (Diff-A)",
            "Pump Room Water",
            "E Block G/F",
            "Harlow Side AHU",
            "Terrace Lighting Panel",
            "KWH * 10.000",
            "KVAH * 10.000",
            "LT Panel KWH",
            "LT Panel KVA (1485)",
            "A Block Solar Panel KWH",
            "D Block Solar Panel KWH"
        };
        private List<string> yesNo = new List<string> { "Yes", "No" };
        private List<string> freq = new List<string> { "1 Hr", "2 Hr", "4 Hr", "8 Hr", "12 Hr", "24 Hr" };
        /// <summary>
        /// Holds the same six entries as freq and supplies the options for the hidden Time Slot
        /// dropdown.
        /// </summary>
        private List<string> slot = new List<string> { "1 Hr", "2 Hr", "4 Hr", "8 Hr", "12 Hr", "24 Hr" };
    }
}
