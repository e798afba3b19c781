/*
 * Builds an authenticated dashboard page for Change Control Forms from one list fetched through
 * AOLCCFService when the component initializes. OnInitializedAsync derives four counters and a
 * ten-item recent list from that list and stores them in fields. BuildRenderTree reads only those
 * fields, so what it shows reflects the data as of initialization. The rendered page has a header
 * card with a create button, four counter buttons that open the grid with a type filter, a row of
 * quick-action buttons, and one card per recent form. Navigation is done by the small handler
 * methods, which all go through NavigationManager.
 */
using BriviTro.Data;
using BriviTro.Models.AOLCCF;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Unauthenticated users are blocked by the authorization layer before the component runs; the
    /// route makes this a routable page at "/cc-f-home".
    /// </summary>
    [Authorize]
    [Route("/cc-f-home")]
    public class CCFHome : ComponentBase
    {
        /// <summary>
        /// Holds the full result of the single fetch; every counter and the recent list below are
        /// computed in memory from it.
        /// </summary>
        protected IEnumerable<ChangeControlMaster> ccfList;
        /// <summary>
        /// These four counters are set once in OnInitializedAsync and are only read by
        /// BuildRenderTree for the counter button captions; they stay 0 on any render that happens
        /// before the fetch completes.
        /// </summary>
        protected int TotalCCF;
        protected int UnderReviewCCF;
        protected int ApprovedCCF;
        protected int OverdueCCF;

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
        /// Supplies the change control data; it is the only injected service whose calls appear in
        /// this class besides NavigationManager.
        /// </summary>
        [Inject]
        public AOLCCFService AOLCCFService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Blazor can render the page once while the await below is pending, which is why
        /// RecentCCFs starts as an empty list and the counters default to 0. Once the method
        /// completes, the framework renders again with the filled fields.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // An empty Query is passed, so no filter, order or paging is set here and all counting
            // happens on the returned sequence.
            ccfList = await AOLCCFService.GetChangeControlMasters(new Query { });

            // An empty result gives 0 for every counter and an empty recent list; nothing here
            // throws on zero items.
            TotalCCF = ccfList.Count();

            // Matching uses string.Contains, which is ordinal and case-sensitive, so "in review"
            // does not match. A form matches if its status contains any one of the three words;
            // for example "Pending Approval" counts here because of "Pending" and is also counted
            // as approved below, so the four counters are not mutually exclusive and need not add
            // up to TotalCCF.
            UnderReviewCCF = ccfList.Count(x =>
                x.WorkflowStatus != null &&
                (
                    x.WorkflowStatus.Contains("Review") ||
                    x.WorkflowStatus.Contains("Pending") ||
                    x.WorkflowStatus.Contains("Open")
                ));

            // A status containing "Closed" counts as approved even without the word "Approved";
            // null statuses are excluded by the null check, as in the counter above.
            ApprovedCCF = ccfList.Count(x =>
                x.WorkflowStatus != null &&
                (
                    x.WorkflowStatus.Contains("Approved") ||
                    x.WorkflowStatus.Contains("Closed")
                ));

            // The cutoff is today minus two calendar months, and the comparison drops the time of
            // day, so a form created exactly two months ago already counts. AddMonths clamps to
            // the last valid day, so on the 31st the cutoff falls on the target month's last day.
            // A form with a null or empty status counts as overdue if it is old enough, while one
            // whose status contains "Closed" never does; forms with no CreatedDate are skipped.
            OverdueCCF = ccfList.Count(x =>
                x.CreatedDate != null &&
                x.CreatedDate.Value.Date <= DateTime.Today.AddMonths(-2) &&
                (string.IsNullOrEmpty(x.WorkflowStatus) || !x.WorkflowStatus.Contains("Closed")));
            // Recency is taken from the highest Id values, not from CreatedDate, so the list order
            // follows Id even if dates disagree. With fewer than ten forms, Take returns all of
            // them.
            RecentCCFs = ccfList
     .OrderByDescending(x => x.Id)
     .Take(10)
     .Select(x => new RecentCCFDto
     {
         CCFNumber = x.CcfNumber,
         Description = x.ChangeReason,
         Status = x.WorkflowStatus,
         CreateDate = x.CreatedDate,
         BadgeStyle =
             x.WorkflowStatus != null && x.WorkflowStatus.Contains("Closed")
                 ? BadgeStyle.Success
             : x.WorkflowStatus != null && x.WorkflowStatus.Contains("Approved")
                 ? BadgeStyle.Info
             : x.WorkflowStatus != null && x.WorkflowStatus.Contains("Review")
                 ? BadgeStyle.Warning
                 : BadgeStyle.Danger
     })
     .ToList();
        }

        /// <summary>
        /// Starts empty rather than null so that the foreach in BuildRenderTree works on the render
        /// that runs before the fetch finishes.
        /// </summary>
        protected List<RecentCCFDto> RecentCCFs = new();
        /// <summary>
        /// Flattened view of one form for the recent list, with its badge style already chosen so
        /// the render code only copies values.
        /// </summary>
        public class RecentCCFDto
        {
            public string CCFNumber { get; set; }
            public string Description { get; set; }
            public string Status { get; set; }
            /// <summary>
            /// Nullable; when null, the interpolated date in the card renders as an empty string
            /// after the label.
            /// </summary>
            public DateTime? CreateDate { get; set; }
            public BadgeStyle BadgeStyle { get; set; }
        }
        /// <summary>
        /// The type value goes into the query string as given; the only callers here pass the
        /// literals "total", "review", "approved" and "overdue".
        /// </summary>
        protected void NavigateToCCFGrid(string type)
        {
            NavigationManager.NavigateTo($"/change-control-masters?type={type}");
        }

        /// <summary>
        /// Opens the grid with no type filter.
        /// </summary>
        protected void ccfmaster()
        {
            NavigationManager.NavigateTo("/change-control-masters");
        }
        /// <summary>
        /// Uses the same query parameter as NavigateToCCFGrid with the value "assigned".
        /// </summary>
        protected void Assigned()
        {
            NavigationManager.NavigateTo("/change-control-masters?type=assigned");
        }

        /// <summary>
        /// Opens the page for adding a new form.
        /// </summary>
        protected void addccf()
        {
            NavigationManager.NavigateTo("/add-change-control-master");
        }

        /// <summary>
        /// The integer arguments are Blazor sequence numbers that identify each frame when renders
        /// are compared, so each call site keeps a fixed literal. Inserting or moving a call should
        /// use a new unused number rather than renumbering the rest; computed numbers would defeat
        /// diffing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Shared inline styles: the first for the four counter buttons, the second for the
            // four quick-action buttons.
            const string statButtonStyle = "width: 100%; height: 100px; font-weight: bold; border-radius: 8px";
            const string actionButtonStyle = "width: 100%; height: 50px";

            // Sets the browser tab title through the framework's PageTitle component.
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "CCF Home")));
            builder.CloseComponent();

            // Header card
            builder.OpenComponent<RadzenRow>(4);
            builder.AddComponentParameter(5, "Style", "margin-bottom:20px");
            // Child content is passed as a RenderFragment lambda that receives its own builder.
            // Each nested level below uses that builder and must close every component it opens
            // before the lambda returns.
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(headerRow =>
            {
                headerRow.OpenComponent<RadzenColumn>(7);
                headerRow.AddComponentParameter(8, "Size", (int?)12);
                headerRow.AddAttribute(9, "ChildContent", (RenderFragment)(headerColumn =>
                {
                    headerColumn.OpenComponent<RadzenCard>(10);
                    headerColumn.AddComponentParameter(11, "Style", "padding:20px; border-radius:14px;");
                    headerColumn.AddAttribute(12, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<RadzenRow>(13);
                        card.AddComponentParameter(14, "AlignItems", AlignItems.Center);
                        card.AddAttribute(15, "ChildContent", (RenderFragment)(cardRow =>
                        {
                            cardRow.OpenComponent<RadzenColumn>(16);
                            cardRow.AddComponentParameter(17, "Size", (int?)12);
                            // Responsive split: on small screens both columns take all 12 grid
                            // units and stack, and from the medium breakpoint they split 8 and 4.
                            cardRow.AddComponentParameter(18, "SizeMD", (int?)8);
                            cardRow.AddAttribute(19, "ChildContent", (RenderFragment)(titleColumn =>
                            {
                                titleColumn.OpenComponent<RadzenText>(20);
                                titleColumn.AddComponentParameter(21, "Text", "Change Control Dashboard");
                                titleColumn.AddComponentParameter(22, "TextStyle", TextStyle.H4);
                                titleColumn.CloseComponent();

                                titleColumn.OpenComponent<RadzenText>(24);
                                titleColumn.AddComponentParameter(25, "Text", "Monitor, track and manage Change Control Forms (CCF)");
                                titleColumn.AddComponentParameter(26, "Style", "color:#6b7280");
                                titleColumn.CloseComponent();
                            }));
                            cardRow.CloseComponent();

                            cardRow.OpenComponent<RadzenColumn>(28);
                            cardRow.AddComponentParameter(29, "Size", (int?)12);
                            cardRow.AddComponentParameter(30, "SizeMD", (int?)4);
                            cardRow.AddComponentParameter(31, "Style", "text-align:right");
                            cardRow.AddAttribute(32, "ChildContent", (RenderFragment)(buttonColumn =>
                            {
                                buttonColumn.OpenComponent<RadzenButton>(33);
                                buttonColumn.AddComponentParameter(34, "Icon", "add_circle");
                                buttonColumn.AddComponentParameter(35, "Text", "Create CCF");
                                buttonColumn.AddComponentParameter(36, "ButtonStyle", ButtonStyle.Primary);
                                // Passing this as the receiver makes the component re-render after
                                // the click handler runs.
                                buttonColumn.AddComponentParameter(37, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, addccf));
                                buttonColumn.CloseComponent();
                            }));
                            cardRow.CloseComponent();
                        }));
                        card.CloseComponent();
                    }));
                    headerColumn.CloseComponent();
                }));
                headerRow.CloseComponent();
            }));
            builder.CloseComponent();

            // Status counters
            builder.OpenComponent<RadzenRow>(39);
            // The four counter cells below are plain divs with the rz-col class rather than
            // RadzenColumn components, so they share the row width equally.
            builder.AddComponentParameter(40, "Gap", "20px");
            builder.AddComponentParameter(41, "Style", "margin-bottom:25px");
            builder.AddComponentParameter(42, "className", "rz-w-100");
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(statsRow =>
            {
                statsRow.OpenElement(44, "div");
                statsRow.AddAttribute(45, "class", "rz-col");
                statsRow.OpenComponent<RadzenButton>(46);
                // The caption embeds the counter value, so it only changes when the component
                // renders again.
                statsRow.AddComponentParameter(47, "Text", $"TOTAL CCF ({TotalCCF})");
                // The lambda fixes the filter literal for this button; the other three counters
                // follow the same pattern with their own literals.
                statsRow.AddComponentParameter(48, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToCCFGrid("total")));
                statsRow.AddComponentParameter(49, "ButtonStyle", ButtonStyle.Info);
                statsRow.AddComponentParameter(50, "Style", statButtonStyle);
                statsRow.CloseComponent();
                statsRow.CloseElement();

                statsRow.OpenElement(52, "div");
                statsRow.AddAttribute(53, "class", "rz-col");
                statsRow.OpenComponent<RadzenButton>(54);
                statsRow.AddComponentParameter(55, "Text", $"UNDER REVIEW ({UnderReviewCCF})");
                statsRow.AddComponentParameter(56, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToCCFGrid("review")));
                statsRow.AddComponentParameter(57, "ButtonStyle", ButtonStyle.Warning);
                statsRow.AddComponentParameter(58, "Style", statButtonStyle);
                statsRow.CloseComponent();
                statsRow.CloseElement();

                statsRow.OpenElement(60, "div");
                statsRow.AddAttribute(61, "class", "rz-col");
                statsRow.OpenComponent<RadzenButton>(62);
                statsRow.AddComponentParameter(63, "Text", $"APPROVED ({ApprovedCCF})");
                statsRow.AddComponentParameter(64, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToCCFGrid("approved")));
                statsRow.AddComponentParameter(65, "ButtonStyle", ButtonStyle.Success);
                statsRow.AddComponentParameter(66, "Style", statButtonStyle);
                statsRow.CloseComponent();
                statsRow.CloseElement();

                statsRow.OpenElement(68, "div");
                statsRow.AddAttribute(69, "class", "rz-col");
                statsRow.OpenComponent<RadzenButton>(70);
                // OVERDUE counts forms older than two months that are not closed; see the rule in
                // OnInitializedAsync.
                statsRow.AddComponentParameter(71, "Text", $"OVERDUE ({OverdueCCF})");
                statsRow.AddComponentParameter(72, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToCCFGrid("overdue")));
                statsRow.AddComponentParameter(73, "ButtonStyle", ButtonStyle.Danger);
                statsRow.AddComponentParameter(74, "Style", statButtonStyle);
                statsRow.CloseComponent();
                statsRow.CloseElement();
            }));
            builder.CloseComponent();

            // Quick actions
            builder.OpenComponent<RadzenRow>(76);
            builder.AddComponentParameter(77, "Style", "margin-bottom:30px");
            builder.AddAttribute(78, "ChildContent", (RenderFragment)(actionsRow =>
            {
                actionsRow.OpenComponent<RadzenColumn>(79);
                actionsRow.AddComponentParameter(80, "Size", (int?)12);
                actionsRow.AddAttribute(81, "ChildContent", (RenderFragment)(actionsColumn =>
                {
                    actionsColumn.OpenComponent<RadzenCard>(82);
                    actionsColumn.AddComponentParameter(83, "Style", "padding:20px; border-radius:14px;");
                    actionsColumn.AddAttribute(84, "ChildContent", (RenderFragment)(actionsCard =>
                    {
                        actionsCard.OpenComponent<RadzenText>(85);
                        actionsCard.AddComponentParameter(86, "Text", "Quick Actions");
                        actionsCard.AddComponentParameter(87, "TextStyle", TextStyle.H6);
                        actionsCard.CloseComponent();

                        actionsCard.OpenComponent<RadzenRow>(89);
                        actionsCard.AddComponentParameter(90, "Gap", "15px");
                        actionsCard.AddComponentParameter(91, "Style", "margin-top:15px");
                        actionsCard.AddAttribute(92, "ChildContent", (RenderFragment)(buttonsRow =>
                        {
                            // Four columns at SizeMD 3 fill the 12-unit row at medium width and
                            // above, and stack at full width below it.
                            buttonsRow.OpenComponent<RadzenColumn>(93);
                            buttonsRow.AddComponentParameter(94, "Size", (int?)12);
                            buttonsRow.AddComponentParameter(95, "SizeMD", (int?)3);
                            buttonsRow.AddAttribute(96, "ChildContent", (RenderFragment)(column =>
                            {
                                column.OpenComponent<RadzenButton>(97);
                                column.AddComponentParameter(98, "Style", actionButtonStyle);
                                column.AddComponentParameter(99, "Icon", "list");
                                column.AddComponentParameter(100, "Text", "All CCFs");
                                column.AddComponentParameter(101, "Variant", Variant.Outlined);
                                column.AddComponentParameter(102, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ccfmaster));
                                column.CloseComponent();
                            }));
                            buttonsRow.CloseComponent();

                            buttonsRow.OpenComponent<RadzenColumn>(104);
                            buttonsRow.AddComponentParameter(105, "Size", (int?)12);
                            buttonsRow.AddComponentParameter(106, "SizeMD", (int?)3);
                            buttonsRow.AddAttribute(107, "ChildContent", (RenderFragment)(column =>
                            {
                                column.OpenComponent<RadzenButton>(108);
                                column.AddComponentParameter(109, "Style", actionButtonStyle);
                                column.AddComponentParameter(110, "Icon", "fact_check");
                                column.AddComponentParameter(111, "Text", "Assigned to Me");
                                column.AddComponentParameter(112, "Variant", Variant.Outlined);
                                column.AddComponentParameter(113, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Assigned));
                                column.CloseComponent();
                            }));
                            buttonsRow.CloseComponent();

                            buttonsRow.OpenComponent<RadzenColumn>(115);
                            buttonsRow.AddComponentParameter(116, "Size", (int?)12);
                            buttonsRow.AddComponentParameter(117, "SizeMD", (int?)3);
                            buttonsRow.AddAttribute(118, "ChildContent", (RenderFragment)(column =>
                            {
                                column.OpenComponent<RadzenButton>(119);
                                column.AddComponentParameter(120, "Style", actionButtonStyle);
                                column.AddComponentParameter(121, "Icon", "schedule");
                                column.AddComponentParameter(122, "Text", "Pending Extensions");
                                column.AddComponentParameter(123, "Variant", Variant.Outlined);
                                column.CloseComponent();
                            }));
                            buttonsRow.CloseComponent();

                            buttonsRow.OpenComponent<RadzenColumn>(125);
                            buttonsRow.AddComponentParameter(126, "Size", (int?)12);
                            buttonsRow.AddComponentParameter(127, "SizeMD", (int?)3);
                            buttonsRow.AddAttribute(128, "ChildContent", (RenderFragment)(column =>
                            {
                                column.OpenComponent<RadzenButton>(129);
                                column.AddComponentParameter(130, "Style", actionButtonStyle);
                                column.AddComponentParameter(131, "Icon", "analytics");
                                column.AddComponentParameter(132, "Text", "Reports");
                                column.AddComponentParameter(133, "Variant", Variant.Outlined);
                                column.CloseComponent();
                            }));
                            buttonsRow.CloseComponent();
                        }));
                        actionsCard.CloseComponent();
                    }));
                    actionsColumn.CloseComponent();
                }));
                actionsRow.CloseComponent();
            }));
            builder.CloseComponent();

            // Recent forms heading
            builder.OpenComponent<RadzenRow>(135);
            builder.AddComponentParameter(136, "Style", "margin-bottom:10px");
            builder.AddAttribute(137, "ChildContent", (RenderFragment)(headingRow =>
            {
                headingRow.OpenComponent<RadzenColumn>(138);
                headingRow.AddComponentParameter(139, "Size", (int?)12);
                headingRow.AddAttribute(140, "ChildContent", (RenderFragment)(headingColumn =>
                {
                    headingColumn.OpenComponent<RadzenText>(141);
                    // The heading states ten because RecentCCFs is capped by Take(10) in
                    // OnInitializedAsync.
                    headingColumn.AddComponentParameter(142, "Text", "Recent Change Control Forms (Last 10)");
                    headingColumn.AddComponentParameter(143, "TextStyle", TextStyle.H5);
                    headingColumn.CloseComponent();
                }));
                headingRow.CloseComponent();
            }));
            builder.CloseComponent();

            // Recent forms list
            builder.OpenComponent<RadzenRow>(145);
            builder.AddComponentParameter(146, "Gap", "16px");
            builder.AddAttribute(147, "ChildContent", (RenderFragment)(listRow =>
            {
                // Runs once per recent form with the same sequence numbers on each pass; without
                // keys, Blazor matches cards by position between renders. The foreach variable is
                // a fresh variable each time, so each nested lambda keeps its own form.
                foreach (var ccf in RecentCCFs)
                {
                    listRow.OpenComponent<RadzenColumn>(148);
                    listRow.AddComponentParameter(149, "Size", (int?)12);
                    listRow.AddAttribute(150, "ChildContent", (RenderFragment)(itemColumn =>
                    {
                        itemColumn.OpenComponent<RadzenCard>(151);
                        itemColumn.AddComponentParameter(152, "Style", "border-radius:14px; padding:16px;");
                        itemColumn.AddAttribute(153, "ChildContent", (RenderFragment)(itemCard =>
                        {
                            itemCard.OpenComponent<RadzenRow>(154);
                            itemCard.AddComponentParameter(155, "AlignItems", AlignItems.Center);
                            itemCard.AddAttribute(156, "ChildContent", (RenderFragment)(itemRow =>
                            {
                                itemRow.OpenComponent<RadzenColumn>(157);
                                itemRow.AddComponentParameter(158, "Size", (int?)12);
                                itemRow.AddComponentParameter(159, "SizeMD", (int?)8);
                                itemRow.AddAttribute(160, "ChildContent", (RenderFragment)(infoColumn =>
                                {
                                    infoColumn.OpenComponent<RadzenText>(161);
                                    // The form number is shown as a heading, with the change
                                    // reason below it as the description.
                                    infoColumn.AddComponentParameter(162, "Text", ccf.CCFNumber);
                                    infoColumn.AddComponentParameter(163, "TextStyle", TextStyle.H6);
                                    infoColumn.CloseComponent();

                                    infoColumn.OpenComponent<RadzenText>(165);
                                    infoColumn.AddComponentParameter(166, "Text", ccf.Description);
                                    infoColumn.AddComponentParameter(167, "Style", "color:#6b7280; margin-top:4px");
                                    infoColumn.CloseComponent();
                                }));
                                itemRow.CloseComponent();

                                itemRow.OpenComponent<RadzenColumn>(169);
                                itemRow.AddComponentParameter(170, "Size", (int?)12);
                                itemRow.AddComponentParameter(171, "SizeMD", (int?)4);
                                itemRow.AddComponentParameter(172, "Style", "text-align:right");
                                itemRow.AddAttribute(173, "ChildContent", (RenderFragment)(statusColumn =>
                                {
                                    statusColumn.OpenComponent<RadzenBadge>(174);
                                    // The status is shown exactly as stored, while its colour
                                    // comes from the BadgeStyle chosen when the DTO was built.
                                    statusColumn.AddComponentParameter(175, "Text", ccf.Status);
                                    statusColumn.AddComponentParameter(176, "BadgeStyle", ccf.BadgeStyle);
                                    statusColumn.CloseComponent();

                                    statusColumn.OpenComponent<RadzenText>(178);
                                    // The format gives a two-digit day, abbreviated month name and
                                    // four-digit year, with the month name taken from the current
                                    // culture.
                                    statusColumn.AddComponentParameter(179, "Text", $"Created Date: {ccf.CreateDate:dd-MMM-yyyy}");
                                    statusColumn.AddComponentParameter(180, "Style", "display:block; color:#374151");
                                    statusColumn.CloseComponent();
                                }));
                                itemRow.CloseComponent();
                            }));
                            itemCard.CloseComponent();
                        }));
                        itemColumn.CloseComponent();
                    }));
                    listRow.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
