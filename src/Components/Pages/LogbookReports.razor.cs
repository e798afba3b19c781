/*
 * A routable Blazor page that draws a report filter form by building its render tree by hand from
 * Radzen components: two date pickers, two dropdowns and a submit button. Each picker and dropdown
 * is bound two-way to a private field through a Value, ValueChanged and ValueExpression trio, so
 * whatever the user picks is written back into fromDate, toDate, selectedLogbookType or
 * selectedRecord. Clicking Submit calls GenerateReport, which reads those four fields and writes
 * them to the console.
 */
using BriviTro.Data;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// The page answers at /logbook-reports, and the Authorize attribute limits it to signed-in
    /// users under the default policy.
    /// </summary>
    [Route("/logbook-reports")]
    [Authorize]
    public class LogbookReports : ComponentBase
    {
        /// <summary>
        /// Both dates start as null and stay null until a date is picked; GenerateReport prints a
        /// null date as an empty string after its label.
        /// </summary>
        DateTime? fromDate;
        DateTime? toDate;

        /// <summary>
        /// These strings are the options of the Logbook Type dropdown, so the selected value is
        /// always one of them or null.
        /// </summary>
        List<string> logbookTypes = new List<string>
{
    "Vehicle Logbook",
    "Maintenance Logbook",
    "Operator Logbook"
};

        /// <summary>
        /// Null until a choice is made, and while it is null the dropdown shows its "Select
        /// Logbook" placeholder.
        /// </summary>
        string selectedLogbookType;

        /// <summary>
        /// These strings are the options of the Record Type dropdown, which binds to
        /// selectedRecord.
        /// </summary>
        List<string> recordTypes = new List<string>
{
    "All Records",
    "Entry Records",
    "Exit Records"
};

        /// <summary>
        /// Null until chosen; concatenating null in GenerateReport prints just "Record: ".
        /// </summary>
        string selectedRecord;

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
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Each integer passed to Open/AddAttribute is a sequence number that Blazor's diffing uses
        /// to match frames between renders, so numbers must stay fixed literals that rise in source
        /// order; gaps such as 3, 13 and 23 are allowed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // ChildContent is passed as a RenderFragment lambda that receives its own builder, and
            // its sequence numbers carry on from the outer ones.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "Logbook Reports");
            }));
            builder.CloseComponent();

            // The heading row holds one full-width column, Size 12 of Radzen's 12-column grid.
            builder.OpenComponent<RadzenRow>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(6);
                row.AddAttribute(7, "Size", (int?)12);
                row.AddAttribute(8, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenText>(9);
                    column.AddAttribute(10, "Text", "Logbook Reports");
                    column.AddAttribute(11, "TextStyle", TextStyle.H4);
                    column.AddAttribute(12, "TagName", TagName.H1);
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            // Each of the four filter columns is Size 12 on small screens and SizeMD 3 from medium
            // width up, so 4 × 3 = 12 places them side by side on one line there and stacks them
            // otherwise.
            builder.OpenComponent<RadzenRow>(14);
            builder.AddAttribute(15, "Style", "margin-top:20px");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(17);
                row.AddAttribute(18, "Size", (int?)12);
                row.AddAttribute(19, "SizeMD", (int?)3);
                row.AddAttribute(20, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenLabel>(21);
                    column.AddAttribute(22, "Text", "From Date");
                    column.CloseComponent();

                    column.OpenComponent<RadzenDatePicker<DateTime?>>(24);
                    column.AddAttribute(25, "Style", "width:100%");
                    column.AddAttribute(26, "Value", fromDate);
                    // The callback is created with this component as receiver, so after it stores
                    // the new value Blazor re-renders the page and the next Value passed in is the
                    // picked date.
                    column.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => fromDate = value));
                    // Together with Value and ValueChanged, this expression is the hand-written
                    // form of @bind-Value and tells the picker which field it is bound to.
                    column.AddAttribute(28, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime?>>)(() => fromDate));
                    column.CloseComponent();
                }));
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(30);
                row.AddAttribute(31, "Size", (int?)12);
                row.AddAttribute(32, "SizeMD", (int?)3);
                row.AddAttribute(33, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenLabel>(34);
                    column.AddAttribute(35, "Text", "To Date");
                    column.CloseComponent();

                    column.OpenComponent<RadzenDatePicker<DateTime?>>(37);
                    column.AddAttribute(38, "Style", "width:100%");
                    column.AddAttribute(39, "Value", toDate);
                    column.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => toDate = value));
                    column.AddAttribute(41, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime?>>)(() => toDate));
                    column.CloseComponent();
                }));
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(43);
                row.AddAttribute(44, "Size", (int?)12);
                row.AddAttribute(45, "SizeMD", (int?)3);
                row.AddAttribute(46, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenLabel>(47);
                    column.AddAttribute(48, "Text", "Logbook Type");
                    column.CloseComponent();

                    column.OpenComponent<RadzenDropDown<string>>(50);
                    column.AddAttribute(51, "Data", logbookTypes);
                    column.AddAttribute(52, "Placeholder", "Select Logbook");
                    column.AddAttribute(53, "Style", "width:100%");
                    column.AddAttribute(54, "Value", selectedLogbookType);
                    // Picking an option stores the string and triggers a re-render, the same
                    // pattern as the date pickers.
                    column.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedLogbookType = value));
                    column.AddAttribute(56, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => selectedLogbookType));
                    column.CloseComponent();
                }));
                row.CloseComponent();

                row.OpenComponent<RadzenColumn>(58);
                row.AddAttribute(59, "Size", (int?)12);
                row.AddAttribute(60, "SizeMD", (int?)3);
                row.AddAttribute(61, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenLabel>(62);
                    column.AddAttribute(63, "Text", "Record Type");
                    column.CloseComponent();

                    column.OpenComponent<RadzenDropDown<string>>(65);
                    column.AddAttribute(66, "Data", recordTypes);
                    column.AddAttribute(67, "Placeholder", "Select Record");
                    column.AddAttribute(68, "Style", "width:100%");
                    column.AddAttribute(69, "Value", selectedRecord);
                    column.AddAttribute(70, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedRecord = value));
                    column.AddAttribute(71, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => selectedRecord));
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(73);
            builder.AddAttribute(74, "Style", "margin-top:25px");
            builder.AddAttribute(75, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<RadzenColumn>(76);
                row.AddAttribute(77, "Size", (int?)12);
                row.AddAttribute(78, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<RadzenButton>(79);
                    column.AddAttribute(80, "Text", "Submit");
                    column.AddAttribute(81, "Icon", "search");
                    // GenerateReport takes no parameters, so the MouseEventArgs of the click is
                    // discarded.
                    column.AddAttribute(82, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, GenerateReport));
                    column.AddAttribute(83, "ButtonStyle", ButtonStyle.Primary);
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Reads the four bound fields as they stand at click time and writes them to the console.
        /// For example, with only the Logbook Type set to "Vehicle Logbook", it prints "From: ",
        /// "To: ", "Logbook: Vehicle Logbook" and "Record: ".
        /// </summary>
        void GenerateReport()
        {
            Console.WriteLine($"From: {fromDate}");
            Console.WriteLine($"To: {toDate}");

            Console.WriteLine("Logbook: " + selectedLogbookType);
            Console.WriteLine("Record: " + selectedRecord);
        }
    }
}
