/*
 * Renders an authorized add form for one static switch checklist and, on a successful save, closes
 * the Radzen dialog that hosts it with the new record as the dialog result. OnInitializedAsync
 * creates the model and seeds default values. BuildRenderTree then binds each form input to one
 * property of that same model through Value/ValueChanged pairs. The model object and the
 * errorVisible flag are the only state shared between rendering and the two handlers. FormSubmit
 * passes the model to the checklist service. A thrown exception turns on the danger alert instead
 * of closing the dialog, and Cancel closes the dialog with a null result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;
using BriviTro;
using BriviTro.Data;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Authorize keeps users who are not signed in from reaching the form through the router. Route
    /// makes the same component reachable by URL, although both handlers below expect to be running
    /// inside a Radzen dialog.
    /// </summary>
    [Authorize]
    [Route("/add-static-switch-checklist")]

    public class AddStaticSwitchChecklist : ComponentBase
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
        /// Persistence goes through this service: FormSubmit awaits its CreateStaticSwitchChecklist
        /// with the bound model, and nothing else in this component writes data.
        /// </summary>
        [Inject]
        public LANRAVEX_ChecklistService AOL_ChecklistService { get; set; }

        /// <summary>
        /// No await runs before the model is assigned, so the method finishes synchronously and the
        /// model exists before the first BuildRenderTree. That matters because the form's field
        /// lambdas dereference the model without a null check.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            staticSwitchChecklist = new BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist();
            staticSwitchChecklist.ChecklistDate = DateTime.Now;
            staticSwitchChecklist.TechnicianDateTime = DateTime.Now;
            // The custom format gives 24-hour hours and minutes, for example 14:05 when the local
            // clock reads five past two in the afternoon, assuming a culture whose time separator
            // is a colon. The string is taken from the clock of the process running the component,
            // not chosen from the slot list.
            staticSwitchChecklist.TimeSlot = DateTime.Now.ToString("HH:mm");
            // "1 Hr" is the first entry of freq, so the Frequency dropdown starts on a value it
            // can show. Its field is hidden, so this default is what gets saved.
            staticSwitchChecklist.Frequency = "1 Hr";
            // ChecklistId and Remark are bound only to hidden fields. The user cannot change them,
            // so these literal values are saved as they stand.
            staticSwitchChecklist.ChecklistId = "000001";
            staticSwitchChecklist.Remark = "Pending";
        }
        /// <summary>
        /// Read by the danger alert on every render. Only the catch in FormSubmit sets it, and
        /// nothing here resets it, so once shown the alert stays up until a later save succeeds and
        /// the dialog closes.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The single model instance that every input writes into and that FormSubmit saves. It is
        /// also passed to the template form as Data, so the form and the handlers act on the same
        /// object.
        /// </summary>
        protected BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist staticSwitchChecklist;

        [Inject]
        protected SecurityService Security { get; set; }

        private List<string> type = new List<string> { "Refrigerator", "Freezer", "Incubators" };
        /// <summary>
        /// Items for the Frequency dropdown. The dropdown has no text or value property set, so the
        /// chosen string itself is stored in Frequency.
        /// </summary>
        private List<string> freq = new List<string> { "1 Hr", "2 Hr", "4 Hr", "8 Hr", "12 Hr", "24 Hr" };
        /// <summary>
        /// Items for the Time Slot dropdown. TimeSlot is seeded with a clock time such as 14:05
        /// rather than one of these entries, and the field is disabled and hidden.
        /// </summary>
        private List<string> slot = new List<string> { "1 Hr", "2 Hr", "4 Hr", "8 Hr", "12 Hr", "24 Hr" };
        /// <summary>
        /// Shared by both the Input1 and Input2 status dropdowns, so each of those properties ends
        /// up holding one of these two strings, or null if left unselected.
        /// </summary>
        private List<string> yesNo = new List<string> { "Green", "Red" };
        /// <summary>
        /// Items for the Output Source dropdown; the selected string is stored verbatim in
        /// OutputSource.
        /// </summary>
        private List<string> Out = new List<string> { "Input 1", "Input 2" };

        /// <summary>
        /// Items for the Location dropdown. Each full label, parentheses included, becomes the
        /// Location value, so renaming an entry changes what new records store.
        /// </summary>
        private List<string> locations = new List<string>
    {
        "LC/MS 1 (A-Block Terrace)",
        "LC/MS 2 (A-Block Terrace)",
        "(DPMK 02) 1 (A-Block Terrace)",
        "(DMPK-02) 2 (A-Block Terrace)",
        "(DMPK-02) 3 (A-Block Terrace)",
        "NMR-600 (A-Block Terrace)",
        "Ana -1 (B-Block Terrace)",
        "PRE-Ana -2 (B-Block Terrace)",
        "ARD -3 (B-Block Terrace)"
    };

        /// <summary>
        /// Wired to the form's Submit callback. The model the form would pass in is ignored because
        /// this method reads the field, which is the same object. A successful create closes the
        /// dialog. Any exception from the service is swallowed and only flips errorVisible, which
        /// the alert shows on the re-render that follows the callback.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                await AOL_ChecklistService.CreateStaticSwitchChecklist(staticSwitchChecklist);
                // Close comes after the awaited create, so the dialog only closes once the service
                // call has returned without throwing. The caller receives the saved model as the
                // dialog result.
                DialogService.Close(staticSwitchChecklist);
            }
            catch (Exception)
            {
                // The EventCallback was created with this component as receiver, so Blazor
                // re-renders it after the handler returns and the alert appears without an
                // explicit StateHasChanged.
                errorVisible = true;
            }
        }

        /// <summary>
        /// Closes the hosting dialog with a null result, which is how a caller can tell cancel
        /// apart from a save. The model is left unsaved.
        /// </summary>
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Hand-written render tree equivalent to markup. The integer passed to each call is a
        /// sequence number that Blazor's diff uses to match frames between renders. Each must stay
        /// a fixed literal in ascending source order; gaps are harmless, but computing them or
        /// reusing one breaks the diff.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle sets the browser document title from this child content.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Add StaticSwitchChecklist")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(4);
            // 12 spans the full width of Radzen's 12-column grid from the medium breakpoint
            // upward.
            builder.AddComponentParameter(5, "SizeMD", (int?)12);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(7);
                column.AddComponentParameter(8, "Shade", Shade.Lighter);
                column.AddComponentParameter(9, "Variant", Variant.Flat);
                column.AddComponentParameter(10, "Size", AlertSize.Small);
                column.AddComponentParameter(11, "AlertStyle", AlertStyle.Danger);
                // Bound to errorVisible at render time. A failed save shows the alert above the
                // form, and the form stays filled so the user can retry.
                column.AddComponentParameter(12, "Visible", errorVisible);
                column.AddAttribute(13, "ChildContent", (RenderFragment)(alert => alert.AddContent(14, "Cannot save StaticSwitchChecklist")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist>>(16);
                column.AddComponentParameter(17, "Data", staticSwitchChecklist);
                // Hides the whole form if the model is null. After OnInitializedAsync it is always
                // set, so in practice the form renders.
                column.AddComponentParameter(18, "Visible", staticSwitchChecklist != null);
                // The Create overload used here takes a parameterless Func<Task>, which is why
                // FormSubmit can be passed directly. Radzen invokes Submit only when form
                // validation passes.
                column.AddComponentParameter(19, "Submit", EventCallback.Factory.Create<BriviTro.Models.LANRAVEX_Checklist.StaticSwitchChecklist>(this, FormSubmit));
                // The form supplies its EditContext to this template. The inputs below register
                // with it through their ValueExpression, and validators find them by their Name.
                column.AddAttribute(20, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<RadzenStack>(21);
                    form.AddAttribute(22, "ChildContent", (RenderFragment)(stack =>
                    {
                        stack.OpenComponent<RadzenFormField>(23);
                        stack.AddComponentParameter(24, "Text", "Checklist Id");
                        stack.AddComponentParameter(25, "Variant", Variant.Outlined);
                        // Hidden at both the field and the textbox level, so the value seeded in
                        // OnInitializedAsync is what gets submitted.
                        stack.AddComponentParameter(26, "Visible", false);
                        stack.AddAttribute(27, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenTextBox>(28);
                            field.AddComponentParameter(29, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(30, "Name", "ChecklistId");
                            field.AddComponentParameter(31, "MaxLength", (long?)50);
                            field.AddComponentParameter(32, "Visible", false);
                            field.AddComponentParameter(33, "Value", staticSwitchChecklist.ChecklistId);
                            field.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => staticSwitchChecklist.ChecklistId = value));
                            // ValueExpression tells the EditContext which model property this
                            // input represents, so validation state and messages attach to the
                            // right field. Each bound input below repeats the same Value,
                            // ValueChanged and ValueExpression triple.
                            field.AddComponentParameter(35, "ValueExpression", (Expression<Func<string>>)(() => staticSwitchChecklist.ChecklistId));
                            field.CloseComponent();
                        }));
                        stack.AddAttribute(36, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(37);
                            // The validator locates its input by this string, which must match the
                            // Name given to the textbox; renaming one without the other detaches
                            // the check.
                            helper.AddComponentParameter(38, "Component", "ChecklistId");
                            helper.AddComponentParameter(39, "Text", "ChecklistId is required");
                            helper.CloseComponent();
                        }));
                        stack.CloseComponent();

                        stack.OpenComponent<RadzenFormField>(41);
                        stack.AddComponentParameter(42, "Text", "Checklist Date");
                        stack.AddComponentParameter(43, "Variant", Variant.Outlined);
                        // Hidden, so ChecklistDate keeps the moment set in OnInitializedAsync. The
                        // picker is the non-nullable DateTime variant, matching a property that
                        // always has a value.
                        stack.AddComponentParameter(44, "Visible", false);
                        stack.AddAttribute(45, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDatePicker<DateTime>>(46);
                            // Shows day, month, four-digit year and 24-hour time, unlike the
                            // date-only pickers further down.
                            field.AddComponentParameter(47, "DateFormat", "dd/MM/yyyy HH:mm");
                            field.AddComponentParameter(48, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(49, "Name", "ChecklistDate");
                            field.AddComponentParameter(50, "Visible", false);
                            field.AddComponentParameter(51, "Value", staticSwitchChecklist.ChecklistDate);
                            field.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => staticSwitchChecklist.ChecklistDate = value));
                            field.AddComponentParameter(53, "ValueExpression", (Expression<Func<DateTime>>)(() => staticSwitchChecklist.ChecklistDate));
                            field.CloseComponent();
                        }));
                        stack.AddAttribute(54, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(55);
                            helper.AddComponentParameter(56, "Component", "ChecklistDate");
                            helper.AddComponentParameter(57, "Text", "ChecklistDate is required");
                            helper.CloseComponent();
                        }));
                        stack.CloseComponent();

                        stack.OpenComponent<RadzenFormField>(59);
                        stack.AddComponentParameter(60, "Text", "Frequency");
                        stack.AddComponentParameter(61, "Variant", Variant.Outlined);
                        // Hidden, so Frequency is always the "1 Hr" default from initialization.
                        stack.AddComponentParameter(62, "Visible", false);
                        stack.AddAttribute(63, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(64);
                            field.AddComponentParameter(65, "Data", freq);
                            field.AddComponentParameter(66, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(67, "Name", "Frequency");
                            field.AddAttribute(68, "MaxLength", "20");
                            field.AddComponentParameter(69, "Value", staticSwitchChecklist.Frequency);
                            field.AddComponentParameter(70, "ValueChanged", EventCallback.Factory.Create<string>(this, value => staticSwitchChecklist.Frequency = value));
                            field.AddComponentParameter(71, "ValueExpression", (Expression<Func<string>>)(() => staticSwitchChecklist.Frequency));
                            field.CloseComponent();
                        }));
                        stack.CloseComponent();

                        stack.OpenComponent<RadzenFormField>(73);
                        stack.AddComponentParameter(74, "Text", "Time Slot");
                        stack.AddComponentParameter(75, "Variant", Variant.Outlined);
                        // Hidden and also disabled below, so TimeSlot keeps the HH:mm string
                        // captured at initialization.
                        stack.AddComponentParameter(76, "Visible", false);
                        stack.AddAttribute(77, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(78);
                            field.AddComponentParameter(79, "Data", slot);
                            field.AddComponentParameter(80, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(81, "Name", "TimeSlot");
                            field.AddAttribute(82, "MaxLength", "50");
                            field.AddComponentParameter(83, "Disabled", true);
                            field.AddComponentParameter(84, "Value", staticSwitchChecklist.TimeSlot);
                            field.AddComponentParameter(85, "ValueChanged", EventCallback.Factory.Create<string>(this, value => staticSwitchChecklist.TimeSlot = value));
                            field.AddComponentParameter(86, "ValueExpression", (Expression<Func<string>>)(() => staticSwitchChecklist.TimeSlot));
                            field.CloseComponent();
                        }));
                        stack.AddAttribute(87, "Helper", (RenderFragment)(helper =>
                        {
                            helper.OpenComponent<RadzenRequiredValidator>(88);
                            helper.AddComponentParameter(89, "Component", "TimeSlot");
                            helper.AddComponentParameter(90, "Text", "TimeSlot is required");
                            helper.CloseComponent();
                        }));
                        stack.CloseComponent();

                        // One of the six visible fields. It is free text capped at 100 characters
                        // and has no validator, so it can be submitted empty as far as this form
                        // is concerned.
                        stack.OpenComponent<RadzenFormField>(92);
                        stack.AddComponentParameter(93, "Text", "Equipment Name");
                        stack.AddComponentParameter(94, "Variant", Variant.Outlined);
                        stack.AddAttribute(95, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenTextBox>(96);
                            field.AddComponentParameter(97, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(98, "Name", "EquipmentName");
                            field.AddComponentParameter(99, "MaxLength", (long?)100);
                            field.AddComponentParameter(100, "Value", staticSwitchChecklist.EquipmentName);
                            field.AddComponentParameter(101, "ValueChanged", EventCallback.Factory.Create<string>(this, value => staticSwitchChecklist.EquipmentName = value));
                            field.AddComponentParameter(102, "ValueExpression", (Expression<Func<string>>)(() => staticSwitchChecklist.EquipmentName));
                            field.CloseComponent();
                        }));
                        stack.CloseComponent();

                        stack.OpenComponent<RadzenFormField>(104);
                        stack.AddComponentParameter(105, "Text", "Location");
                        stack.AddComponentParameter(106, "Variant", Variant.Outlined);
                        stack.AddAttribute(107, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(108);
                            // Location can only be one of the fixed labels in locations, or null
                            // if nothing is picked.
                            field.AddComponentParameter(109, "Data", locations);
                            field.AddComponentParameter(110, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(111, "Name", "Location");
                            field.AddAttribute(112, "MaxLength", "100");
                            field.AddComponentParameter(113, "Value", staticSwitchChecklist.Location);
                            field.AddComponentParameter(114, "ValueChanged", EventCallback.Factory.Create<string>(this, value => staticSwitchChecklist.Location = value));
                            field.AddComponentParameter(115, "ValueExpression", (Expression<Func<string>>)(() => staticSwitchChecklist.Location));
                            field.CloseComponent();
                        }));
                        stack.CloseComponent();

                        stack.OpenComponent<RadzenFormField>(117);
                        stack.AddComponentParameter(118, "Text", "Input1 Status");
                        stack.AddComponentParameter(119, "Variant", Variant.Outlined);
                        stack.AddAttribute(120, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(121);
                            // Same yesNo list as the Input2 dropdown below, so both status
                            // properties share one value set.
                            field.AddComponentParameter(122, "Data", yesNo);
                            field.AddComponentParameter(123, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(124, "Name", "Input1Status");
                            field.AddAttribute(125, "MaxLength", "20");
                            field.AddComponentParameter(126, "Value", staticSwitchChecklist.Input1Status);
                            field.AddComponentParameter(127, "ValueChanged", EventCallback.Factory.Create<string>(this, value => staticSwitchChecklist.Input1Status = value));
                            field.AddComponentParameter(128, "ValueExpression", (Expression<Func<string>>)(() => staticSwitchChecklist.Input1Status));
                            field.CloseComponent();
                        }));
                        stack.CloseComponent();

                        stack.OpenComponent<RadzenFormField>(130);
                        stack.AddComponentParameter(131, "Text", "Input2 Status");
                        stack.AddComponentParameter(132, "Variant", Variant.Outlined);
                        stack.AddAttribute(133, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(134);
                            field.AddComponentParameter(135, "Data", yesNo);
                            field.AddComponentParameter(136, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(137, "Name", "Input2Status");
                            field.AddAttribute(138, "MaxLength", "20");
                            field.AddComponentParameter(139, "Value", staticSwitchChecklist.Input2Status);
                            field.AddComponentParameter(140, "ValueChanged", EventCallback.Factory.Create<string>(this, value => staticSwitchChecklist.Input2Status = value));
                            field.AddComponentParameter(141, "ValueExpression", (Expression<Func<string>>)(() => staticSwitchChecklist.Input2Status));
                            field.CloseComponent();
                        }));
                        stack.CloseComponent();

                        stack.OpenComponent<RadzenFormField>(143);
                        stack.AddComponentParameter(144, "Text", "Output Source");
                        stack.AddComponentParameter(145, "Variant", Variant.Outlined);
                        stack.AddAttribute(146, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDropDown<string>>(147);
                            // Offers only the two entries of Out, so OutputSource holds one of
                            // them or null.
                            field.AddComponentParameter(148, "Data", Out);
                            field.AddComponentParameter(149, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(150, "Name", "OutputSource");
                            field.AddAttribute(151, "MaxLength", "20");
                            field.AddComponentParameter(152, "Value", staticSwitchChecklist.OutputSource);
                            field.AddComponentParameter(153, "ValueChanged", EventCallback.Factory.Create<string>(this, value => staticSwitchChecklist.OutputSource = value));
                            field.AddComponentParameter(154, "ValueExpression", (Expression<Func<string>>)(() => staticSwitchChecklist.OutputSource));
                            field.CloseComponent();
                        }));
                        stack.CloseComponent();

                        stack.OpenComponent<RadzenFormField>(156);
                        stack.AddComponentParameter(157, "Text", "Status");
                        stack.AddComponentParameter(158, "Variant", Variant.Outlined);
                        // Labelled and named Status, but it reads and writes the Remark property,
                        // so the hidden "Pending" default is what reaches Remark.
                        stack.AddComponentParameter(159, "Visible", false);
                        stack.AddAttribute(160, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenTextBox>(161);
                            field.AddComponentParameter(162, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(163, "Name", "Status");
                            field.AddComponentParameter(164, "Value", staticSwitchChecklist.Remark);
                            field.AddComponentParameter(165, "ValueChanged", EventCallback.Factory.Create<string>(this, value => staticSwitchChecklist.Remark = value));
                            field.AddComponentParameter(166, "ValueExpression", (Expression<Func<string>>)(() => staticSwitchChecklist.Remark));
                            field.CloseComponent();
                        }));
                        stack.CloseComponent();

                        // Visible free-text field with a 100-character cap. It is the only
                        // user-entered identity on the record; TechnicianDateTime is filled
                        // automatically.
                        stack.OpenComponent<RadzenFormField>(168);
                        stack.AddComponentParameter(169, "Text", "Technician Name");
                        stack.AddComponentParameter(170, "Variant", Variant.Outlined);
                        stack.AddAttribute(171, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenTextBox>(172);
                            field.AddComponentParameter(173, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(174, "Name", "TechnicianName");
                            field.AddComponentParameter(175, "MaxLength", (long?)100);
                            field.AddComponentParameter(176, "Value", staticSwitchChecklist.TechnicianName);
                            field.AddComponentParameter(177, "ValueChanged", EventCallback.Factory.Create<string>(this, value => staticSwitchChecklist.TechnicianName = value));
                            field.AddComponentParameter(178, "ValueExpression", (Expression<Func<string>>)(() => staticSwitchChecklist.TechnicianName));
                            field.CloseComponent();
                        }));
                        stack.CloseComponent();

                        stack.OpenComponent<RadzenFormField>(180);
                        stack.AddComponentParameter(181, "Text", "Technician Date Time");
                        stack.AddComponentParameter(182, "Variant", Variant.Outlined);
                        // Hidden, so TechnicianDateTime keeps the time set in OnInitializedAsync.
                        // The nullable picker matches a property that can hold null.
                        stack.AddComponentParameter(183, "Visible", false);
                        stack.AddAttribute(184, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenDatePicker<DateTime?>>(185);
                            // Date-only display format. The bound value still carries the time of
                            // day taken from the clock at initialization.
                            field.AddComponentParameter(186, "DateFormat", "dd/MM/yyyy");
                            field.AddComponentParameter(187, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(188, "Name", "TechnicianDateTime");
                            field.AddComponentParameter(189, "Value", staticSwitchChecklist.TechnicianDateTime);
                            field.AddComponentParameter(190, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => staticSwitchChecklist.TechnicianDateTime = value));
                            field.AddComponentParameter(191, "ValueExpression", (Expression<Func<DateTime?>>)(() => staticSwitchChecklist.TechnicianDateTime));
                            field.CloseComponent();
                        }));
                        stack.CloseComponent();

                        stack.OpenComponent<RadzenFormField>(193);
                        stack.AddComponentParameter(194, "Text", "Reviewed Name");
                        stack.AddComponentParameter(195, "Variant", Variant.Outlined);
                        // Hidden and never seeded in OnInitializedAsync, so ReviewedName keeps
                        // whatever the new model's constructor leaves in it.
                        stack.AddComponentParameter(196, "Visible", false);
                        stack.AddAttribute(197, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<RadzenTextBox>(198);
                            field.AddComponentParameter(199, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(200, "Name", "ReviewedName");
                            field.AddComponentParameter(201, "MaxLength", (long?)100);
                            field.AddComponentParameter(202, "Visible", false);
                            field.AddComponentParameter(203, "Value", staticSwitchChecklist.ReviewedName);
                            field.AddComponentParameter(204, "ValueChanged", EventCallback.Factory.Create<string>(this, value => staticSwitchChecklist.ReviewedName = value));
                            field.AddComponentParameter(205, "ValueExpression", (Expression<Func<string>>)(() => staticSwitchChecklist.ReviewedName));
                            field.CloseComponent();
                        }));
                        stack.CloseComponent();

                        stack.OpenComponent<RadzenFormField>(207);
                        stack.AddComponentParameter(208, "Text", "Reviewed Date Time");
                        stack.AddComponentParameter(209, "Variant", Variant.Outlined);
                        stack.AddComponentParameter(210, "Visible", false);
                        stack.AddAttribute(211, "ChildContent", (RenderFragment)(field =>
                        {
                            // Hidden nullable picker. Like ReviewedName, ReviewedDateTime is not
                            // set by this component, so a new record carries the model's initial
                            // value.
                            field.OpenComponent<RadzenDatePicker<DateTime?>>(212);
                            field.AddComponentParameter(213, "DateFormat", "dd/MM/yyyy");
                            field.AddComponentParameter(214, "Style", "display: block; width: 100%");
                            field.AddComponentParameter(215, "Name", "ReviewedDateTime");
                            field.AddComponentParameter(216, "Visible", false);
                            field.AddComponentParameter(217, "Value", staticSwitchChecklist.ReviewedDateTime);
                            field.AddComponentParameter(218, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => staticSwitchChecklist.ReviewedDateTime = value));
                            field.AddComponentParameter(219, "ValueExpression", (Expression<Func<DateTime?>>)(() => staticSwitchChecklist.ReviewedDateTime));
                            field.CloseComponent();
                        }));
                        stack.CloseComponent();
                    }));
                    form.CloseComponent();

                    // Button row placed after the field stack and aligned to the end of the line
                    // with a small gap between buttons.
                    form.OpenComponent<RadzenStack>(221);
                    form.AddComponentParameter(222, "Style", "margin-top:1rem;");
                    form.AddComponentParameter(223, "Orientation", Orientation.Horizontal);
                    form.AddComponentParameter(224, "AlignItems", AlignItems.Center);
                    form.AddComponentParameter(225, "JustifyContent", JustifyContent.End);
                    form.AddComponentParameter(226, "Gap", "0.5rem");
                    form.AddAttribute(227, "ChildContent", (RenderFragment)(buttons =>
                    {
                        buttons.OpenComponent<RadzenButton>(228);
                        buttons.AddComponentParameter(229, "ButtonStyle", ButtonStyle.Primary);
                        // Submit type makes this button trigger the form's validation and, if it
                        // passes, the Submit callback that runs FormSubmit.
                        buttons.AddComponentParameter(230, "ButtonType", ButtonType.Submit);
                        buttons.AddComponentParameter(231, "Icon", "save");
                        buttons.AddComponentParameter(232, "Text", "Save");
                        buttons.AddComponentParameter(233, "Variant", Variant.Flat);
                        buttons.CloseComponent();

                        buttons.OpenComponent<RadzenButton>(235);
                        buttons.AddComponentParameter(236, "ButtonStyle", ButtonStyle.Light);
                        buttons.AddComponentParameter(237, "Text", "Cancel");
                        buttons.AddComponentParameter(238, "Variant", Variant.Flat);
                        // Cancel has no Submit type, so clicking it skips validation and goes
                        // straight to CancelButtonClick.
                        buttons.AddComponentParameter(239, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                        buttons.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
