/*
 * Shows a deviation dashboard page whose layout is built in C# render-tree code rather than
 * markup. On initialization it loads every deviation record through the deviation service with an
 * empty query. From that list it derives four counters by substring matching on WorkflowStatus,
 * and it projects the five highest-Id records into display objects. BuildRenderTree then lays out
 * rows of Radzen components: a header card, counter buttons, quick actions, a heading and one card
 * per recent record. AddColumn and AddText wrap the repeated component setup. Every button
 * navigates to another page, and the counter buttons pass a type query value to the deviation
 * grid.
 */
using BriviTro.Models.AOL_Deviation;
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
    [Authorize]
    [Route("/deviation-home")]
    public class DeviationHome : ComponentBase
    {
        /// <summary>
        /// Holds the full result of the load. It stays null until OnInitializedAsync receives it
        /// and is read only inside that method.
        /// </summary>
        protected IEnumerable<BriviTro.Models.AOL_Deviation.DeviationMasterTable> deviationList;

        /// <summary>
        /// These counters start at zero, so a render that happens before the load finishes shows
        /// zeros on the counter buttons.
        /// </summary>
        protected int TotalDeviation;
        protected int UnderReviewDeviation;
        protected int ApprovedDeviation;
        protected int OverdueDeviation;

        [Inject] protected IJSRuntime JSRuntime { get; set; }
        [Inject] protected NavigationManager NavigationManager { get; set; }
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected TooltipService TooltipService { get; set; }
        [Inject] protected ContextMenuService ContextMenuService { get; set; }
        [Inject] protected NotificationService NotificationService { get; set; }
        [Inject] public AOL_DeviationService AOL_DeviationService { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }


        protected override async Task OnInitializedAsync()
        {
            deviationList = await AOL_DeviationService.GetDeviationMasterTables(new Query());

            TotalDeviation = deviationList.Count();

            // Matching uses case-sensitive substring checks and skips records whose status is
            // null. The categories can overlap, so a status containing both "Review" and
            // "Approved" is counted in both, and the four counters need not add up to
            // TotalDeviation.
            UnderReviewDeviation = deviationList.Count(x =>
                x.WorkflowStatus != null &&
                (x.WorkflowStatus.Contains("Review")
                || x.WorkflowStatus.Contains("Pending")
                || x.WorkflowStatus.Contains("Open")));

            ApprovedDeviation = deviationList.Count(x =>
                x.WorkflowStatus != null &&
                (x.WorkflowStatus.Contains("Approved")
                || x.WorkflowStatus.Contains("Closed")));

            // Compares calendar dates only, so a closure date of yesterday counts while any time
            // earlier today does not. A null status with a past date counts as overdue, and so
            // does a past-due "Approved" record, which is then counted in both ApprovedDeviation
            // and OverdueDeviation.
            OverdueDeviation = deviationList.Count(x =>
                x.ClosureDate.HasValue &&
                x.ClosureDate.Value.Date < DateTime.Today &&
                (x.WorkflowStatus == null || !x.WorkflowStatus.Contains("Closed")));


            // Takes the five records with the highest Id, on the assumption that a higher Id means
            // a newer record. The badge conditions are checked in order, so a status such as
            // "Approved - Closed" gets Success because "Closed" is tested first. Null, "Pending",
            // "Open" and any unmatched status fall through to Danger.
            RecentDeviation = deviationList
                .OrderByDescending(x => x.Id)
                .Take(5)
                .Select(x => new RecentDeviationDto
                {
                    CCFNumber = x.DeviationNumber,
                    Description = x.DeviationDescription,
                    Status = x.WorkflowStatus,
                    DueDate = x.ClosureDate,
                    BadgeStyle =
                        x.WorkflowStatus != null && x.WorkflowStatus.Contains("Closed") ? BadgeStyle.Success :
                        x.WorkflowStatus != null && x.WorkflowStatus.Contains("Approved") ? BadgeStyle.Info :
                        x.WorkflowStatus != null && x.WorkflowStatus.Contains("Review") ? BadgeStyle.Warning :
                        BadgeStyle.Danger
                })
                .ToList();
        }



        /// <summary>
        /// The type value goes into the query string as given. The counter buttons supply total,
        /// review, approved or overdue.
        /// </summary>
        protected void NavigateToGrid(string type)
        {
            NavigationManager.NavigateTo($"/deviation-master-tables?type={type}");
        }


        protected void master()
        {
            NavigationManager.NavigateTo("/deviation-master-tables");
        }

        protected void Assigned()
        {
            NavigationManager.NavigateTo("/deviation-master-tables?type=assigned");
        }

        protected void add()
        {
            NavigationManager.NavigateTo("/add-deviation-master-table");
        }

        /// <summary>
        /// Each AddColumn call takes the sequence numbers from sequence to sequence+4. Calls that
        /// share one builder are therefore spaced at least five apart, so their ranges never
        /// overlap.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddComponentParameter(1, "Style", "margin-bottom:20px");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
                AddColumn(row, 0, null, null, RenderHeaderCard)));
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(3);
            builder.AddComponentParameter(4, "Gap", "20px");
            builder.AddComponentParameter(5, "Style", "margin-bottom:25px; width: 100%;");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(row =>
            {
                // The counter buttons use sequences 0, 5, 10 and 15 because each AddColumn call
                // claims five consecutive sequence numbers. The interpolated counts are read at
                // render time, so they show the values set during initialization.
                AddCounterButton(row, 0, $"TOTAL DEVIATION ({TotalDeviation})", "total", ButtonStyle.Info);
                AddCounterButton(row, 5, $"UNDER REVIEW ({UnderReviewDeviation})", "review", ButtonStyle.Warning);
                AddCounterButton(row, 10, $"APPROVED ({ApprovedDeviation})", "approved", ButtonStyle.Success);
                AddCounterButton(row, 15, $"OVERDUE ({OverdueDeviation})", "overdue", ButtonStyle.Danger);
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(7);
            builder.AddComponentParameter(8, "Style", "margin-bottom:30px");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(row =>
                AddColumn(row, 0, null, null, RenderQuickActionsCard)));
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(10);
            builder.AddComponentParameter(11, "Style", "margin-bottom:10px");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(row =>
                AddColumn(row, 0, null, null, column =>
                    AddText(column, 0, "Recent Deviation (Last 10)", TextStyle.H5, null))));
            builder.CloseComponent();

            builder.OpenComponent<RadzenRow>(13);
            builder.AddComponentParameter(14, "Gap", "16px");
            // The method group is passed directly as the row's child content. The recent cards are
            // therefore rebuilt from RecentDeviation whenever the row renders.
            builder.AddAttribute(15, "ChildContent", (RenderFragment)RenderRecentDeviations);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds a card that splits 8/4 on medium screens and wider, and stacks to full width
        /// below that. The title and subtitle sit on the left and a button that opens the add page
        /// sits on the right.
        /// </summary>
        private void RenderHeaderCard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCard>(0);
            builder.AddComponentParameter(1, "Style", "padding: 20px; border-radius: 14px");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<RadzenRow>(0);
                card.AddComponentParameter(1, "AlignItems", AlignItems.Center);
                card.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
                {
                    AddColumn(row, 0, 8, null, column =>
                    {
                        AddText(column, 0, "Deviation Dashboard", TextStyle.H4, null);
                        // Uses sequence 4 because the preceding AddText call takes sequences 0
                        // through 3.
                        AddText(column, 4, "Monitor, track and manage Deviation", null, "color:#6b7280");
                    });
                    AddColumn(row, 5, 4, "text-align: right", column =>
                    {
                        column.OpenComponent<RadzenButton>(0);
                        column.AddComponentParameter(1, "Icon", "add_circle");
                        column.AddComponentParameter(2, "Text", "Create New");
                        column.AddComponentParameter(3, "ButtonStyle", ButtonStyle.Primary);
                        column.AddComponentParameter(4, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, add));
                        column.CloseComponent();
                    });
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Holds two outlined buttons: one opens the unfiltered grid and one opens the grid with
        /// type=assigned.
        /// </summary>
        private void RenderQuickActionsCard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCard>(0);
            builder.AddComponentParameter(1, "Style", "padding:20px; border-radius:14px;");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
            {
                AddText(card, 0, "Quick Actions", TextStyle.H6, null);

                card.OpenComponent<RadzenRow>(4);
                card.AddComponentParameter(5, "Gap", "15px");
                card.AddComponentParameter(6, "Style", "margin-top:15px");
                card.AddAttribute(7, "ChildContent", (RenderFragment)(row =>
                {
                    AddActionButton(row, 0, "All Deviation", master);
                    AddActionButton(row, 5, "Assigned To Me", Assigned);
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderRecentDeviations(RenderTreeBuilder builder)
        {
            // Each card's lambdas capture ccf. A foreach loop gives every iteration its own
            // variable, so each card shows its own record. Every item reuses sequence 0, which is
            // allowed because the frames are emitted one after another in the same fragment.
            foreach (var ccf in RecentDeviation)
            {
                AddColumn(builder, 0, null, null, column =>
                {
                    column.OpenComponent<RadzenCard>(0);
                    column.AddComponentParameter(1, "Style", "border-radius:14px; padding:16px;");
                    column.AddAttribute(2, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<RadzenRow>(0);
                        card.AddComponentParameter(1, "AlignItems", AlignItems.Center);
                        card.AddAttribute(2, "ChildContent", (RenderFragment)(row =>
                        {
                            AddColumn(row, 0, 8, null, left =>
                            {
                                AddText(left, 0, ccf.CCFNumber, TextStyle.H6, null);
                                AddText(left, 4, ccf.Description, null, "color:#6b7280; margin-top:4px");
                            });
                            AddColumn(row, 5, 4, "text-align:right", right =>
                            {
                                right.OpenComponent<RadzenBadge>(0);
                                // A null Status is passed through unchanged, so the badge receives
                                // null text.
                                right.AddComponentParameter(1, "Text", ccf.Status);
                                right.AddComponentParameter(2, "BadgeStyle", ccf.BadgeStyle);
                                right.CloseComponent();

                                // When DueDate is null, the interpolation formats it as an empty
                                // string and the line reads just "Due: ".
                                AddText(right, 3, $"Due: {ccf.DueDate:dd-MMM-yyyy}", null, "display:block; color:#374151");
                            });
                        }));
                        card.CloseComponent();
                    }));
                    column.CloseComponent();
                });
            }
        }

        /// <summary>
        /// Each button is sized 3 of 12 on medium screens and wider, so the four counters share one
        /// row. The type argument is captured by the click lambda, which gives each button its own
        /// grid filter.
        /// </summary>
        private void AddCounterButton(RenderTreeBuilder builder, int sequence, string text, string type, ButtonStyle buttonStyle)
        {
            AddColumn(builder, sequence, 3, null, column =>
            {
                column.OpenComponent<RadzenButton>(0);
                column.AddComponentParameter(1, "Text", text);
                column.AddComponentParameter(2, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToGrid(type)));
                column.AddComponentParameter(3, "ButtonStyle", buttonStyle);
                column.AddComponentParameter(4, "Style", "width: 100%; min-height: 100px; font-weight: bold; white-space: nowrap; border-radius: 8px");
                column.CloseComponent();
            });
        }

        /// <summary>
        /// Wraps the Action in an EventCallback with this component as the receiver. The component
        /// is then re-rendered after the handler runs.
        /// </summary>
        private void AddActionButton(RenderTreeBuilder builder, int sequence, string text, Action onClick)
        {
            AddColumn(builder, sequence, 3, null, column =>
            {
                column.OpenComponent<RadzenButton>(0);
                column.AddComponentParameter(1, "Style", "width: 100%; height: 50px");
                column.AddComponentParameter(2, "Icon", "list");
                column.AddComponentParameter(3, "Text", text);
                column.AddComponentParameter(4, "Variant", Variant.Outlined);
                column.AddComponentParameter(5, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                column.CloseComponent();
            });
        }

        /// <summary>
        /// Size 12 makes the column full width on small screens, and SizeMD is set only when a
        /// value is supplied. When SizeMD or Style is omitted, its sequence slot is skipped. That
        /// is valid because sequence numbers only need to increase in code order.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, int? sizeMD, string style, RenderFragment content)
        {
            builder.OpenComponent<RadzenColumn>(sequence);
            builder.AddComponentParameter(sequence + 1, "Size", 12);
            if (sizeMD.HasValue)
                builder.AddComponentParameter(sequence + 2, "SizeMD", sizeMD.Value);
            if (style != null)
                builder.AddComponentParameter(sequence + 3, "Style", style);
            builder.AddAttribute(sequence + 4, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Claims sequences sequence through sequence+3. TextStyle and Style are added only when
        /// they are supplied, so the component keeps its own defaults otherwise.
        /// </summary>
        private static void AddText(RenderTreeBuilder builder, int sequence, string text, TextStyle? textStyle, string style)
        {
            builder.OpenComponent<RadzenText>(sequence);
            builder.AddComponentParameter(sequence + 1, "Text", text);
            if (textStyle.HasValue)
                builder.AddComponentParameter(sequence + 2, "TextStyle", textStyle.Value);
            if (style != null)
                builder.AddComponentParameter(sequence + 3, "Style", style);
            builder.CloseComponent();
        }

        /// <summary>
        /// A flattened view of one deviation for a recent card. BadgeStyle is computed once during
        /// initialization, so rendering does not repeat the status matching.
        /// </summary>
        public class RecentDeviationDto
        {
            public string CCFNumber { get; set; }
            public string Description { get; set; }
            public string Status { get; set; }
            public DateTime? DueDate { get; set; }
            public BadgeStyle BadgeStyle { get; set; }
        }

        /// <summary>
        /// Starts as an empty list, so RenderRecentDeviations can iterate safely during any render
        /// that happens before OnInitializedAsync finishes.
        /// </summary>
        protected List<RecentDeviationDto> RecentDeviation = new List<RecentDeviationDto>();
    }
}
