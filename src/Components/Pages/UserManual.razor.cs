/*
 * Builds a sign-in-only help page entirely in C# with a RenderTreeBuilder. The page has a browser
 * title, a header card and a tab strip of per-module guides. BuildRenderTree lays out these three
 * blocks and then appends one style block. RenderTabs fills the strip by nesting helpers: Tab
 * wraps accordion sections, Section wraps one collapsible panel, and Steps turns a list of HTML
 * strings into numbered rows. Both Steps and RenderCreateTicketSteps number their rows through
 * StepMarkup, so every step uses one template, and the CSS classes that template and the step
 * texts use are defined in ManualStyles. The helpers are static and the page keeps no state, so
 * every render produces the same tree.
 */
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Authorize makes the router's authorization check require a signed-in user before this page
    /// renders. Route binds the page to the /user-manual address.
    /// </summary>
    [Authorize]
    [Route("/user-manual")]
    public class UserManual : ComponentBase
    {
        /// <summary>
        /// Blazor's injector sets each of these properties before the first render; the default!
        /// initialisers only silence nullable warnings and are never the value read at run time.
        /// </summary>
        [Inject]
        protected IJSRuntime JSRuntime { get; set; } = default!;
        [Inject]
        protected NavigationManager NavigationManager { get; set; } = default!;
        [Inject]
        protected DialogService DialogService { get; set; } = default!;
        [Inject]
        protected TooltipService TooltipService { get; set; } = default!;
        [Inject]
        protected ContextMenuService ContextMenuService { get; set; } = default!;
        [Inject]
        protected NotificationService NotificationService { get; set; } = default!;
        [Inject]
        protected SecurityService Security { get; set; } = default!;

        /// <summary>
        /// The sequence numbers 0 to 11 are fixed literals in source order. Blazor's diff matches
        /// frames across renders by these numbers, so they must stay constant per code position
        /// rather than be computed or reused for different content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The lambda is cast to RenderFragment because AddAttribute takes an object and cannot
            // infer a delegate type; PageTitle then writes "User Manual" into the document title.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "User Manual")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenCard>(2);
            builder.AddComponentParameter(3, "Variant", Variant.Filled);
            builder.AddComponentParameter(4, "Class", "rz-background-color-primary-lighter rz-p-4 rz-mb-4 rz-text-align-center");
            // RenderHeader has the void(RenderTreeBuilder) shape, so it converts straight to a
            // RenderFragment without a wrapping lambda.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderHeader);
            builder.CloseComponent();

            builder.OpenComponent<RadzenTabs>(6);
            builder.AddComponentParameter(7, "TabPosition", TabPosition.TopRight);
            // Client render mode builds all seven tabs' content up front and switches between them
            // in the browser, so the whole manual is in the page markup from the first render.
            builder.AddComponentParameter(8, "RenderMode", TabRenderMode.Client);
            builder.AddComponentParameter(9, "Class", "rz-shadow-2 rz-border-radius-2");
            // The tab items are supplied through the Tabs parameter rather than ChildContent,
            // which is where RadzenTabs expects its RadzenTabsItem children.
            builder.AddAttribute(10, "Tabs", (RenderFragment)RenderTabs);
            builder.CloseComponent();

            // The raw style block is added after the tabs. It is not scoped to this component, so
            // its rules reach every matching element on the page while the manual is shown.
            builder.AddMarkupContent(11, ManualStyles);
        }

        /// <summary>
        /// Emits the header card's content: a centred horizontal row of icon and title, followed by
        /// a subtitle line beneath it.
        /// </summary>
        private static void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(2, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(3, "JustifyContent", JustifyContent.Center);
            builder.AddComponentParameter(4, "Gap", "1rem");
            // The nested fragment gets its own builder scope, so its sequence numbers restart at 0
            // without clashing with the outer 0 to 9.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenIcon>(0);
                stack.AddComponentParameter(1, "Icon", "help_outline");
                stack.AddComponentParameter(2, "Style", "font-size: 2rem;");
                stack.AddComponentParameter(3, "Class", "rz-color-primary");
                stack.CloseComponent();

                stack.OpenComponent<RadzenText>(4);
                stack.AddComponentParameter(5, "Text", "Bradavel TRAC - Digital User Manual");
                stack.AddComponentParameter(6, "TextStyle", TextStyle.H4);
                stack.AddComponentParameter(7, "Class", "rz-m-0 rz-color-primary");
                stack.AddComponentParameter(8, "Style", "font-weight: 700;");
                stack.CloseComponent();
            }));
            builder.CloseComponent();

            // This subtitle sits outside the stack, so it renders under the icon-and-title row
            // instead of beside it.
            builder.OpenComponent<RadzenText>(6);
            builder.AddComponentParameter(7, "Text", "Select a module below to view detailed workflow step-by-step instructions.");
            builder.AddComponentParameter(8, "TextStyle", TextStyle.Body2);
            builder.AddComponentParameter(9, "Class", "rz-mt-2 rz-color-neutral-700");
            builder.CloseComponent();
        }

        /// <summary>
        /// Each AddContent call inlines one Tab fragment, and the call order sets the order of the
        /// tabs from left to right. Adding a tab means giving it the next unused sequence number
        /// here.
        /// </summary>
        private static void RenderTabs(RenderTreeBuilder builder)
        {
            // Step strings contain inline span tags whose classes (badge-nav, badge-btn-*,
            // field-ref, action-highlight) are styled by ManualStyles. The strings reach the page
            // as markup, so these tags render as formatting rather than as text.
            builder.AddContent(0, Tab("WorkLog Module", "assignment",
                Section("1. Add New Work", "add_circle_outline", Steps(
                    "Go to the <span class=\"badge-nav\">Work Logs</span> page.",
                    "Click the <span class=\"badge-btn-success\">ADD WORK</span> button.",
                    "Fill out the details: Select <span class=\"field-ref\">Date</span>, <span class=\"field-ref\">Work Type</span>, and <span class=\"field-ref\">Work Category</span>.",
                    "Provide a clear <span class=\"field-ref\">Work Description</span> and select the initial <span class=\"field-ref\">Work Status</span>.",
                    "Enter your name in the <span class=\"field-ref\">Updated By</span> input box.",
                    "Upload any supporting reference files if required.",
                    "Finalize by clicking <span class=\"badge-btn-primary\">SAVE</span>.")),
                Section("2. Edit Existing WorkLog", "edit", Steps(
                    "Go to the running <span class=\"badge-nav\">Work Logs</span> data list.",
                    "<span class=\"action-highlight\">Double-click</span> the specific record you wish to modify.",
                    "Modify the target text input fields or drop-downs.",
                    "Replace or append files if required.",
                    "Commit edits by clicking <span class=\"badge-btn-primary\">Update / Save</span>.")),
                Section("3. View WorkLogs Grid", "grid_on", Steps(
                    "Click the primary <span class=\"badge-btn-primary\">WORKLOGS</span> landing button.",
                    "View, track, and monitor all operational records inside the interactive data grid.",
                    "Narrow down records instantly using top-aligned row search and filter panels."))));

            // The first ticket section passes the RenderCreateTicketSteps method group instead of
            // a Steps call, because its body mixes an alert component and a bullet list between
            // the numbered steps.
            builder.AddContent(1, Tab("Tickets Module", "confirmation_number",
                Section("1. Create New Ticket", "note_add", RenderCreateTicketSteps),
                Section("2. Edit Ticket Details", "edit_note", Steps(
                    "Open the primary tickets monitoring board.",
                    "Locate and <span class=\"action-highlight\">Double-click</span> the item profile block.",
                    "Alter relevant fields (Priority flags, task scopes, or text entries).",
                    "Click the form panel <span class=\"badge-btn-primary\">Save</span> action button.")),
                Section("3. Assign Ticket Ownership", "person_add", Steps(
                    "Drill down into an unassigned active incident ticket.",
                    "Click the <span class=\"field-ref\">Assigned User</span> selection dropdown.",
                    "Switch the runtime workflow <span class=\"field-ref\">Status</span> explicitly to <b>Assigned</b>.",
                    "Click <span class=\"badge-btn-primary\">Save</span> to alert the selected engineer.")),
                Section("4. Close Ticket Lifecycle", "check_circle_outline", Steps(
                    "Enter an in-progress assigned ticket interface.",
                    "Change the field state values of <span class=\"field-ref\">Status</span> directly to <b>Closed</b>.",
                    "Write operational resolution summaries inside the closing remarks textbox.",
                    "Upload engineering fix photos if compliance protocols require it.",
                    "Click <span class=\"badge-btn-success\">Save</span> to freeze data modifications.")),
                Section("5. Filter & View Tickets Grid", "visibility", Steps(
                    "Access the <span class=\"badge-nav\">Tickets List</span> control board dashboard.",
                    "Browse historical grid pipelines. Use top filters to isolate items by specific <b>Status</b> or <b>Priority</b> values."))));

            // Sections in one tab share a single accordion, and each Steps call numbers its own
            // list from 1. The six update steps here therefore show as 1 to 6, independent of the
            // other sections.
            builder.AddContent(2, Tab("Calibration / PM Module", "construction",
                Section("1. Update PM / Calibration", "update", Steps(
                    "Go directly to the central <span class=\"badge-nav\">PM/Calibration Home</span> workspace.",
                    "Click on the <span class=\"badge-btn-primary\">Pending / Upcoming Dues</span> action link.",
                    "Update the field value detailing the specific <span class=\"field-ref\">Done Date</span>.",
                    "Verify the automatically calculated <span class=\"field-ref\">Due Date</span> or adjust it manually if required.",
                    "Navigate to the next <span class=\"badge-nav\">Attachment</span> tab workspace panel.",
                    "Upload your compliance document and click <span class=\"badge-btn-success\">Save</span> to submit.")),
                Section("2. View / Export Due", "download", Steps(
                    "Go directly to the central <span class=\"badge-nav\">PM/Calibration Home</span> workspace.",
                    "Locating the main interface controls, click the primary <span class=\"badge-btn-primary\">Export</span> action button.",
                    "Select the dedicated <span class=\"badge-btn-secondary\">Upcoming Due</span> configuration option.",
                    "The target operational calendar records will download automatically as an Excel spreadsheet list.")),
                Section("3. Fast Certificate Upload Option", "upload_file", Steps(
                    "Access the dashboard directly inside the <span class=\"badge-nav\">PM/Calibration Home</span> workspace view.",
                    "Locate the inline direct attachment tools available natively on the landing window grid.",
                    "Process your external file validation records rapidly without opening deep records."))));

            builder.AddContent(3, Tab("Equipment Master", "precision_manufacturing",
                Section("1. Add New Equipment", "add_circle", Steps(
                    "Go directly to the central <span class=\"badge-nav\">Equipment Management</span> workspace.",
                    "Click the inline header action marked <span class=\"badge-btn-primary\">Add New</span>.",
                    "Key in all profile fields and configuration details for the industrial instrument.",
                    "Click <span class=\"badge-btn-success\">Save</span> to catalog the trackable asset into the ledger.")),
                Section("2. Update Equipment Data", "edit_note", Steps(
                    "Go directly to the central <span class=\"badge-nav\">Equipment Master</span> interface view.",
                    "Use the search filters to isolate your target records by <span class=\"field-ref\">Equipment ID</span>.",
                    "Double-click the targeted asset record row selection to open the editing window.",
                    "Modify the required instrumentation data fields inside the profile forms.",
                    "Click <span class=\"badge-btn-success\">Save</span> to commit updates to the master database entry.")),
                Section("3. View Equipment Details", "visibility", Steps(
                    "Go directly to the central <span class=\"badge-nav\">Equipment Master</span> interface view.",
                    "Use the search filters to isolate your target records by <span class=\"field-ref\">Equipment ID</span>.",
                    "Click the dedicated <span class=\"badge-btn-secondary\">Print</span> action button to display the equipment datasheet.",
                    "Tap the primary <span class=\"badge-btn-primary\">View</span> action button to fetch and display the asset QR code."))));

            // This tab has only two sections; Tab takes any number of sections through its params
            // array.
            builder.AddContent(4, Tab("PR/PO Module", "shopping_cart",
                Section("1. Upload PR/PO Details", "cloud_upload", Steps(
                    "Go directly to the central <span class=\"badge-nav\">PR/PO Home</span> workspace view.",
                    "Click the inline header action marked <span class=\"badge-btn-primary\">Upload</span>.",
                    "Select and upload the raw tracking spreadsheet file downloaded from your SAP platform.")),
                Section("2. View / Export PR/PO Details", "pageview", Steps(
                    "Go directly to the central <span class=\"badge-nav\">PR/PO Home</span> workspace view.",
                    "Open the consolidated interface window where your complete <span class=\"badge-nav\">All / Pending List</span> loads.",
                    "Click the dedicated <span class=\"badge-btn-secondary\">View</span> action button on a record row to display its complete transaction details.",
                    "Alternatively, click the primary <span class=\"badge-btn-success\">Export</span> action button to download the PR/PO data tracking file."))));

            builder.AddContent(5, Tab("Safety Records", "gavel",
                Section("1. Upload Safety Compliance Records", "upload_file", Steps(
                    "Go directly to the central <span class=\"badge-nav\">Quality Records</span> workspace view.",
                    "Select the dedicated <span class=\"badge-nav\">Safety Compliance</span> option from the submenu list.",
                    "Click the primary inline action marked <span class=\"badge-btn-primary\">Upload</span>.",
                    "Select and submit your tracking Excel spreadsheet to update the compliance log.")),
                Section("2. View / Export Safety Details", "preview", Steps(
                    "Go directly to the central <span class=\"badge-nav\">Quality Records</span> workspace view.",
                    "Open the dedicated <span class=\"badge-nav\">Safety Compliance</span> interface dashboard.",
                    "Click the targeted record inline action button to display the updated audit details.",
                    "Click the primary <span class=\"badge-btn-success\">Export</span> action button to download the updated history log file."))));

            builder.AddContent(6, Tab("Inventory Module", "inventory_2",
                Section("1. Item Code Creation", "qr_code_2", Steps(
                    "Go directly to the central <span class=\"badge-nav\">Inventory Management</span> workspace.",
                    "Select the dedicated <span class=\"badge-nav\">Itemcode Master</span> option from the menu list.",
                    "Click the primary inline action marked <span class=\"badge-btn-primary\">Create New Item Code</span>.",
                    "Populate the form fields with all necessary master configuration details.",
                    "Click <span class=\"badge-btn-success\">Save</span> to catalog the asset identity entry.")),
                Section("2. Inventory Usage", "fact_check", Steps(
                    "Go directly to the central <span class=\"badge-nav\">Inventory Management</span> workspace.",
                    "Select the operational tracking option labeled <span class=\"badge-nav\">Inventory Usage</span>.",
                    "Tap the inline header action marked <span class=\"badge-btn-primary\">Add</span>.",
                    "Complete the record details by updating all required data input fields.",
                    "Click <span class=\"badge-btn-success\">Save</span> to commit updates to the stock ledger."))));
        }

        /// <summary>
        /// Hand-builds the ticket-creation body because it has an info alert and a form-zone list
        /// between step 2 and step 3. The step numbers 1 to 4 are passed literally, so inserting or
        /// removing a step means renumbering the later calls by hand.
        /// </summary>
        private static void RenderCreateTicketSteps(RenderTreeBuilder builder)
        {
            // The wrapping div uses the same rz-p-2 padding that Steps gives its lists, so this
            // section lines up with the sections built by Steps.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "rz-p-2");
            builder.AddMarkupContent(2, StepMarkup(1, "Navigate to the core <span class=\"badge-nav\">Tickets</span> section."));
            builder.AddMarkupContent(3, StepMarkup(2, "Click the top-right <span class=\"badge-btn-primary\">Create Ticket</span> button."));

            // The alert is a real component rather than markup, so it is opened on the builder
            // between the markup rows, inside the still-open div.
            builder.OpenComponent<RadzenAlert>(4);
            builder.AddComponentParameter(5, "AlertStyle", AlertStyle.Info);
            builder.AddComponentParameter(6, "ShowIcon", true);
            builder.AddComponentParameter(7, "Variant", Variant.Flat);
            builder.AddComponentParameter(8, "Shade", Shade.Darker);
            builder.AddComponentParameter(9, "Class", "rz-my-3");
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(alert =>
                alert.AddMarkupContent(0, "Fill out the form panel parameters across the following four zones:")));
            builder.CloseComponent();

            // The four form zones are one static markup string; the form-sections-list class in
            // ManualStyles indents it and sets square bullets.
            builder.AddMarkupContent(11,
                "<ul class=\"form-sections-list\">" +
                "<li><b>Contact & Location:</b> Enter Requester Name, Phone Number, Department, and Lab/Room Location.</li>" +
                "<li><b>Equipment Details:</b> Link the target Equipment Name, Equipment ID, and verified Make/Model details.</li>" +
                "<li><b>Work Details:</b> Assign appropriate Work Type, Priority mapping, and detailed problem symptoms.</li>" +
                "<li><b>Permit & CCF Flags:</b> Toggle required compliance checkboxes safely.</li>" +
                "</ul>");

            builder.AddMarkupContent(12, StepMarkup(3, "Confirm the system <span class=\"field-ref\">Ticket Status</span> defaults explicitly to <b>Open</b>."));
            builder.AddMarkupContent(13, StepMarkup(4, "Press <span class=\"badge-btn-success\">SAVE TICKET</span> to deploy."));
            // This closes the div opened at the start; every OpenElement needs a matching
            // CloseElement, or the tree is unbalanced.
            builder.CloseElement();
        }

        /// <summary>
        /// Returns a fragment that captures the label, icon and section fragments, and it runs
        /// again on each render. The tab's content is one accordion holding every section in the
        /// order given; with no sections, the accordion renders empty.
        /// </summary>
        private static RenderFragment Tab(string text, string icon, params RenderFragment[] sections) => builder =>
        {
            builder.OpenComponent<RadzenTabsItem>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Icon", icon);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<RadzenAccordion>(0);
                // Multiple lets several sections stay expanded at once, instead of opening one
                // collapsing the others.
                content.AddComponentParameter(1, "Multiple", true);
                content.AddAttribute(2, "Items", (RenderFragment)(items =>
                {
                    // Every section is added with sequence 0, which is the usual Blazor loop
                    // pattern. The diff then relies on position, which holds because the sections
                    // array is fixed when Tab is called.
                    foreach (var section in sections)
                    {
                        items.AddContent(0, section);
                    }
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Wraps an arbitrary fragment in one collapsible accordion panel, so a section body can
        /// come from Steps or from a hand-written method such as RenderCreateTicketSteps.
        /// </summary>
        private static RenderFragment Section(string text, string icon, RenderFragment content) => builder =>
        {
            builder.OpenComponent<RadzenAccordionItem>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Icon", icon);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
        };

        /// <summary>
        /// Numbers the steps from their 1-based position and joins them into a single markup block
        /// inside a padded div. For example, three strings give rows numbered 1, 2 and 3, and no
        /// strings give an empty padded div. The strings are inserted without HTML encoding, so
        /// their tags render as markup and a stray angle bracket would be read as a tag.
        /// </summary>
        private static RenderFragment Steps(params string[] steps) => builder =>
            builder.AddMarkupContent(0,
                "<div class=\"rz-p-2\">" +
                string.Concat(steps.Select((step, index) => StepMarkup(index + 1, step))) +
                "</div>");

        /// <summary>
        /// Formats one step row. For example, StepMarkup(2, "Click Save") yields a manual-step div
        /// that holds a step-num span containing 2, followed by a space and "Click Save".
        /// </summary>
        private static string StepMarkup(int number, string text) =>
            $"<div class=\"manual-step\"><span class=\"step-num\">{number}</span> {text}</div>";

        /// <summary>
        /// Page-wide CSS for the step rows and inline badges. manual-step is a wrapping flex row
        /// with a coloured left border, and step-num draws the number as a 22px circle. The rz-
        /// variables tie the colours to the active Radzen theme, while the badge colours are fixed
        /// values.
        /// </summary>
        private const string ManualStyles = @"<style>
    .manual-step {
        display: flex;
        align-items: center;
        flex-wrap: wrap;
        gap: 6px;
        padding: 10px 12px;
        margin-bottom: 8px;
        background-color: var(--rz-neutral-100);
        border-left: 4px solid var(--rz-primary);
        border-radius: 0 6px 6px 0;
        font-size: 0.95rem;
        color: var(--rz-neutral-900);
    }
    .step-num {
        display: inline-flex;
        align-items: center;
        justify-content: center;
        background: var(--rz-primary);
        color: white;
        font-weight: bold;
        width: 22px;
        height: 22px;
        border-radius: 50%;
        font-size: 0.75rem;
        margin-right: 4px;
    }
    .badge-nav {
        background-color: #e0f2fe;
        color: #0369a1;
        padding: 2px 6px;
        font-weight: 600;
        border-radius: 4px;
        font-family: monospace;
    }
    .field-ref {
        background-color: #f3f4f6;
        color: #1f2937;
        padding: 2px 6px;
        border: 1px solid #d1d5db;
        font-weight: 500;
        border-radius: 4px;
    }
    .badge-btn-primary { background: #0332ff; color: white; padding: 2px 8px; border-radius: 4px; font-weight: bold; font-size: 0.8rem; }
    .badge-btn-success { background: #22c55e; color: white; padding: 2px 8px; border-radius: 4px; font-weight: bold; font-size: 0.8rem; }
    .badge-btn-danger  { background: #ef4444; color: white; padding: 2px 8px; border-radius: 4px; font-weight: bold; font-size: 0.8rem; }

    .action-highlight {
        color: #d97706;
        font-weight: bold;
        text-decoration: underline;
    }
    .form-sections-list {
        margin: 0 0 12px 36px;
        padding: 0;
        list-style-type: square;
    }
    .form-sections-list li {
        margin-bottom: 6px;
        font-size: 0.9rem;
    }
</style>";
    }
}
