/*
 * Loads one change control record by the Id in the route, then loads its action rows by that
 * record's CcfNumber, and renders both. BuildRenderTree draws a header with the CCF number and a
 * Print button. It then shows a progress bar while the record is null, and otherwise a stack of
 * Section cards with the ActionPlan table placed among them. The styles string is emitted last; it
 * styles the label and value boxes and hides the Print button when printing. Section and
 * ActionPlan share CardStyle, so all cards look alike.
 */
using BriviTro.Models.AOLCCF;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    // Read-only, printable view of one CCF with its action plan (the Print button of ChangeControlMasters).
    [Authorize]
    [Route("/viewccf/{Id:int}")]
    public class CCFView : ComponentBase
    {
        private const string CardStyle = "padding:25px; border-radius:14px; box-shadow:0 4px 10px rgba(0,0,0,0.08)";

        /// <summary>
        /// Defines the label and value classes that Section's markup uses. It also holds a
        /// print-only rule that hides anything with the no-print class, which here is the Print
        /// button.
        /// </summary>
        private const string PageStyles = "<style>\r\n    .label {\r\n        font-size: 13px;\r\n        color: #6b7280;\r\n        margin-bottom: 5px;\r\n    }\r\n\r\n    .value {\r\n        font-size: 15px;\r\n        font-weight: 500;\r\n        color: #111827;\r\n        background: #f9fafb;\r\n        padding: 8px 10px;\r\n        border-radius: 6px;\r\n    }\r\n\r\n    @media print {\r\n        .no-print {\r\n            display: none;\r\n        }\r\n    }\r\n</style>";

        /// <summary>
        /// Stays null until OnInitializedAsync finishes, and stays null when no record matches Id;
        /// BuildRenderTree shows the progress bar in both cases.
        /// </summary>
        private ChangeControlMaster changeControlMaster;
        /// <summary>
        /// Starts as an empty list rather than null, so ActionPlan can loop over it before loading
        /// finishes or when no record was found.
        /// </summary>
        private List<ChangeControlAction> actionPlans = new();

        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Filled from the route. The int constraint means a path segment that is not an integer
        /// does not match this page.
        /// </summary>
        [Parameter]
        public int Id { get; set; }

        [Inject]
        public AOLCCFService AOLCCFService { get; set; }

        /// <summary>
        /// Blazor renders once when the first await yields and again when the method completes, so
        /// the first render sees a null record. The action lookup needs the CcfNumber from the
        /// first result, so the two calls run in sequence, and the lookup is skipped when no record
        /// is found.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            changeControlMaster = await AOLCCFService.GetChangeControlMasterById(Id);
            if (changeControlMaster != null)
            {
                actionPlans = await AOLCCFService.GetActionsByCcfNumber(changeControlMaster.CcfNumber);
            }
        }

        protected async Task Print()
        {
            // Opens the browser's print dialog through JS interop; the no-print rule in PageStyles
            // keeps the button itself off the printout.
            await JSRuntime.InvokeVoidAsync("window.print");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "CCF View")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(3);
            builder.AddComponentParameter(4, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(5, "JustifyContent", JustifyContent.SpaceBetween);
            builder.AddComponentParameter(6, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(7, "Style", "margin-bottom:25px");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<RadzenText>(0);
                // The read is null-conditional because the header renders before the record loads;
                // until then the interpolated null leaves the text ending in a dash and a space.
                header.AddComponentParameter(1, "Text", $"Change Control Form - {changeControlMaster?.CcfNumber}");
                header.AddComponentParameter(2, "TextStyle", TextStyle.H4);
                header.AddComponentParameter(3, "Style", "margin:0; font-weight:600");
                header.CloseComponent();

                header.OpenComponent<RadzenButton>(4);
                header.AddComponentParameter(5, "Icon", "print");
                header.AddComponentParameter(6, "Text", "Print");
                // Set as a plain class attribute so that the print media rule in PageStyles can
                // hide the button.
                header.AddAttribute(7, "class", "no-print");
                // Print takes no arguments, and Factory.Create accepts it for a MouseEventArgs
                // callback by ignoring the event data.
                header.AddComponentParameter(8, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Print));
                header.CloseComponent();
            }));
            builder.CloseComponent();

            // With no record, the page keeps showing the indeterminate bar, so a missing record
            // and one that is still loading look the same.
            if (changeControlMaster == null)
            {
                builder.OpenComponent<RadzenProgressBar>(9);
                builder.AddComponentParameter(10, "Mode", ProgressBarMode.Indeterminate);
                builder.CloseComponent();
            }
            else
            {
                var m = changeControlMaster;
                builder.OpenComponent<RadzenStack>(11);
                builder.AddComponentParameter(12, "Gap", "20");
                builder.AddAttribute(13, "ChildContent", (RenderFragment)(stack =>
                {
                    // Initiation Details uses column size 4, giving three fields per row of the
                    // 12-unit grid, while the review sections below use 3, giving four per row.
                    // Values are passed as object, so strings, dates and other types share one
                    // parameter and are shown through their default text form.
                    stack.AddContent(14, Section("Initiation Details", 4,
                        ("CCF Number", m.CcfNumber),
                        ("Site", m.Site),
                        ("Initiation Department", m.InitiationDepartment),
                        ("Project Name", m.ProjectName),
                        ("Document Number", m.ReferenceNumber),
                        ("Document Title", m.DocumentTitle),
                        ("Change Related To", m.ChangeRelatedTo),
                        ("Change Category", m.ChangeCategory),
                        ("Linked Deviation/CAPA", m.LinkedDeviationCapa),
                        ("Existing Procedure", m.ExistingProcedure),
                        ("Proposed Change", m.ProposedChange),
                        ("Reason for Change", m.ChangeReason),
                        ("Initiator", m.InitiatorName),
                        ("Initiator Sign Date", m.InitiatorSignDate),
                        ("Impact Assessment", m.InitiatorImpactAssessment)));

                    stack.AddContent(15, Section("Department Head Review", 3,
                        ("Assigned To", m.DeptHeadAssignedTo),
                        ("Review Status", m.DeptHeadReviewStatus),
                        ("Reviewed By", m.DeptHeadReviewedBy),
                        ("Review Date", m.DeptHeadReviewDatetime),
                        ("Comments", m.DeptHeadReviewComments)));

                    stack.AddContent(16, Section("DQA Review", 3,
                        ("Assigned To", m.DqaAssignedTo),
                        ("Review Status", m.DqaReviewStatus),
                        ("Reviewed By", m.DqaReviewedBy),
                        ("Review Date", m.DqaReviewDatetime),
                        ("Change Implementable", m.ChangeImplementable),
                        ("Comments", m.DqaReviewComments)));

                    stack.AddContent(17, Section("CFT Review", 3,
                        ("CFT Required", m.CftRequired),
                        ("Assigned To", m.CftAssignedTo),
                        ("Review Status", m.CftReviewStatus),
                        ("Reviewed By", m.CftReviewedBy),
                        ("Review Date", m.CftReviewDatetime),
                        ("Decision", m.CftDecision),
                        ("Change Level", m.ChangeLevel),
                        ("Closure Timeline", m.ClosureTimeline),
                        ("Remarks", m.CftRemarks)));

                    // The action plan sits between the CFT review and the classification card. It
                    // is the only card built from the loaded list rather than from the record.
                    stack.AddContent(18, ActionPlan());

                    stack.AddContent(19, Section("Classification & Extensions", 3,
                        ("Post Implementation Review", m.PostImplementationReview),
                        ("Extension1 Required", m.Extension1Required),
                        ("Extension1 Justification", m.Extension1Justification),
                        ("Extension1 Target Date", m.Extension1TargetDate),
                        ("Extension1 Approved By", m.Extension1ApprovedBy),
                        ("Extension2 Required", m.Extension2Required),
                        ("Extension2 Justification", m.Extension2Justification),
                        ("Extension2 Target Date", m.Extension2TargetDate),
                        ("Extension2 Approved By", m.Extension2ApprovedBy),
                        ("Extension3 Required", m.Extension3Required),
                        ("Extension3 Justification", m.Extension3Justification),
                        ("Extension3 Target Date", m.Extension3TargetDate),
                        ("Extension3 Approved By", m.Extension3ApprovedBy)));

                    stack.AddContent(20, Section("Final Approval & Closure", 3,
                        ("Final Approval Assigned To", m.FinalApprovalAssignedTo),
                        ("Final Approval Status", m.FinalApprovalStatus),
                        ("Final Approval By", m.FinalApprovalReviewedBy),
                        ("Final Approval Date", m.FinalApprovalReviewDatetime),
                        ("Final Approval Comments", m.FinalApprovalComments),
                        ("Initiator Closing Comments", m.InitiatorClosingComments),
                        ("Documents Updated", m.DocumentsUpdated),
                        ("Training Completed", m.TrainingCompleted),
                        ("Closed Within Timeline", m.ClosedWithinTimeline),
                        ("Delay Justification", m.DelayJustification),
                        ("Final DQA Comments", m.FinalDqaComments),
                        ("Final Conclusion", m.FinalConclusion),
                        ("Workflow Status", m.WorkflowStatus),
                        ("Created Date", m.CreatedDate),
                        ("Closure Date", m.ClosureDate)));
                }));
                builder.CloseComponent();
            }

            // Emitted on every render, after all content. Being a markup block, it is inserted as
            // raw HTML, so the style element reaches the page as written.
            builder.AddMarkupContent(21, PageStyles);
        }

        /// <summary>
        /// An instance method rather than a static one because it reads the actionPlans field.
        /// </summary>
        private RenderFragment ActionPlan() => card =>
        {
            card.OpenComponent<RadzenCard>(0);
            card.AddComponentParameter(1, "Style", CardStyle);
            card.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<RadzenText>(3);
                content.AddComponentParameter(4, "Text", "Action Plan");
                content.AddComponentParameter(5, "Style", "font-weight:600; font-size:18px; margin-bottom:20px");
                content.CloseComponent();

                content.OpenElement(6, "table");
                content.AddAttribute(7, "class", "rz-grid-table");
                content.AddAttribute(8, "style", "width:100%");
                // The header cells are fixed markup. Each action then becomes one tr with six td
                // cells in the same column order.
                content.AddMarkupContent(9, "<tr><th>Action</th><th>Department</th><th>Responsible</th><th>Target Date</th><th>Completion Date</th><th>Status</th></tr>");
                foreach (var action in actionPlans)
                {
                    content.OpenElement(10, "tr");
                    // Dates are formatted as a two-digit day, the month name abbreviated in the
                    // current culture and a four-digit year. A null date stays null and gives an
                    // empty cell.
                    foreach (var value in new object[] { action.ActionDescription, action.ResponsibleDepartment, action.ResponsiblePerson,
                        action.TargetDate?.ToString("dd-MMM-yyyy"), action.CompletionDate?.ToString("dd-MMM-yyyy"), action.ActionStatus })
                    {
                        // The sequence numbers repeat on every loop pass, which is how Blazor
                        // expects repeated content emitted from one source position.
                        content.OpenElement(11, "td");
                        content.AddContent(12, value);
                        content.CloseElement();
                    }
                    content.CloseElement();
                }
                content.CloseElement();
            }));
            card.CloseComponent();
        };

        /// <summary>
        /// Static because it uses only its arguments and CardStyle. columnSize is each field's
        /// share of 12; for example, 15 fields at size 4 make five full rows.
        /// </summary>
        private static RenderFragment Section(string title, int columnSize, params (string Label, object Value)[] fields) => card =>
        {
            card.OpenComponent<RadzenCard>(0);
            card.AddComponentParameter(1, "Style", CardStyle);
            card.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<RadzenText>(3);
                content.AddComponentParameter(4, "Text", title);
                content.AddComponentParameter(5, "Style", "font-weight:600; font-size:18px; margin-bottom:20px");
                content.CloseComponent();

                content.OpenComponent<RadzenRow>(6);
                content.AddComponentParameter(7, "Style", "row-gap:15px");
                content.AddAttribute(8, "ChildContent", (RenderFragment)(row =>
                {
                    foreach (var field in fields)
                    {
                        row.OpenComponent<RadzenColumn>(9);
                        row.AddComponentParameter(10, "Size", (int?)columnSize);
                        row.AddAttribute(11, "ChildContent", (RenderFragment)(column =>
                        {
                            // The label goes in as raw markup through string interpolation, while
                            // the value below is added as text content.
                            column.AddMarkupContent(12, $"<div class=\"label\">{field.Label}</div>");
                            column.OpenElement(13, "div");
                            column.AddAttribute(14, "class", "value");
                            // AddContent with an object writes the value's string form, and a null
                            // value leaves the value box empty.
                            column.AddContent(15, field.Value);
                            column.CloseElement();
                        }));
                        row.CloseComponent();
                    }
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();
        };
    }
}
