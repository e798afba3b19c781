/*
 * Renders a read-only report page for one project, chosen by the integer in the route. On
 * initialization it loads the master record, and only if that comes back does it load the
 * approval, validation and closure records by the master's ProjectId. The markup is built by hand
 * with RenderTreeBuilder. While the master is null, a loading bar is shown. Otherwise the page
 * shows a header, a summary card and a stack of section cards assembled from small RenderFragment
 * helpers: Section wraps Row, Row wraps Column, and Column wraps RenderItem. Approval, validation
 * and closure sections appear only for records that were found.
 */
using System;
using System.Threading.Tasks;
using BriviTro.Models.AOL_Project;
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
    /// The :int route constraint lets only integer segments match this page, and the matched value
    /// is bound to Id.
    /// </summary>
    [Authorize]
    [Route("/project-view/{Id:int}")]
    public class ProjectView : ComponentBase
    {
        /// <summary>
        /// Null both while loading and when GetProjectsMasterById finds nothing; BuildRenderTree
        /// treats either case as the loading state.
        /// </summary>
        protected ProjectsMaster projectsMaster;
        /// <summary>
        /// Each of these three stays null unless the master was found and the service returned a
        /// record, and a null one leaves its section out of RenderSections.
        /// </summary>
        protected ProjectApproval projectApproval;
        protected ProjectValidation projectValidation;
        protected ProjectClosure projectClosure;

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

        [Parameter]
        public int Id { get; set; }

        /// <summary>
        /// Source of all four lookups made in OnInitializedAsync.
        /// </summary>
        [Inject]
        public AOL_ProjectService AOL_ProjectService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// The lookups run one after another. Blazor renders once when the first await does not
        /// complete at once, which is when the loading view appears; it renders again after this
        /// method finishes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            projectsMaster = await AOL_ProjectService.GetProjectsMasterById(Id);
            if (projectsMaster != null)
            {
                // The child records are keyed by the loaded master's ProjectId, not by the route
                // Id. The route Id is only used to find the master record.
                projectApproval = await AOL_ProjectService.GetProjectApprovalByProjectId(projectsMaster.ProjectId);
                projectValidation = await AOL_ProjectService.GetProjectValidationByProjectId(projectsMaster.ProjectId);
                projectClosure = await AOL_ProjectService.GetProjectClosureByProjectId(projectsMaster.ProjectId);
            }
        }

        /// <summary>
        /// Returns an empty string for a missing date, so a timeline card shows its title over a
        /// blank value. In the format string, "/" is the culture's date separator, so cultures with
        /// another separator print that one instead of a slash.
        /// </summary>
        protected string FormatDate(DateTime? value)
        {
            if (!value.HasValue)
            {
                return "";
            }
            return value.Value.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Sequence numbers are fixed per source line so the diff can match frames across renders.
        /// The two branches use separate ranges (2–7 and 10–16), and the stylesheet takes 20.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle sets the browser tab title from its child content.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Project View")));
            builder.CloseComponent();

            if (projectsMaster == null)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "loading-container");
                builder.OpenComponent<RadzenProgressBar>(4);
                builder.AddComponentParameter(5, "Mode", ProgressBarMode.Indeterminate);
                builder.AddComponentParameter(6, "Style", "height:8px;");
                builder.CloseComponent();
                builder.AddMarkupContent(7, "<div class=\"loading-text\">Loading Project Report...</div>");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "report-container");
                // The header and summary helpers each take one sequence number and open a region
                // with it. Their inner numbering restarts at 0 without clashing with this method's
                // numbers.
                RenderHeader(builder, 12);
                RenderSummary(builder, 13);
                builder.OpenComponent<RadzenStack>(14);
                builder.AddComponentParameter(15, "Gap", "22px");
                // RenderSections is passed as a method group. It runs when the stack renders its
                // child content and writes into the stack's builder, not this one.
                builder.AddAttribute(16, "ChildContent", (RenderFragment)RenderSections);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Emitted after both branches, so the styles are present during loading as well.
            builder.AddMarkupContent(20, Styles);
        }

        /// <summary>
        /// Reads projectsMaster without a null check; it is only reached from the branch where the
        /// master has loaded.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "report-header");

            builder.OpenElement(2, "div");
            builder.OpenElement(3, "h1");
            builder.AddAttribute(4, "class", "report-title");
            // AddContent writes the title as encoded text, not markup.
            builder.AddContent(5, projectsMaster.ProjectTitle);
            builder.CloseElement();
            builder.AddMarkupContent(6, "<div class=\"report-subtitle\">Enterprise Project Detailed Report</div>");
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "header-badges");
            // The badges reuse RenderItem with badge classes. The status badge adds a second class
            // on top of report-badge to change its background.
            RenderItem(builder, 9, "report-badge", "badge-label", "badge-value", "Priority", projectsMaster.Priority);
            RenderItem(builder, 10, "report-badge status-badge", "badge-label", "badge-value", "Project Status", projectsMaster.ProjectStatus);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The card's child content is a lambda that reads projectsMaster when the card renders it,
        /// not when RenderSummary runs.
        /// </summary>
        private void RenderSummary(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenCard>(0);
            builder.AddComponentParameter(1, "class", "summary-card");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "class", "summary-grid");
                // Values are passed as object, so ProjectId and the string fields go through the
                // same RenderItem path.
                RenderItem(content, 2, "summary-item", "summary-label", "summary-value", "Project ID", projectsMaster.ProjectId);
                RenderItem(content, 3, "summary-item", "summary-label", "summary-value", "Category", projectsMaster.ProjectCategory);
                RenderItem(content, 4, "summary-item", "summary-label", "summary-value", "Owner", projectsMaster.ProjectOwner);
                RenderItem(content, 5, "summary-item", "summary-label", "summary-value", "Department", projectsMaster.RequestingDepartment);
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Each section has its own sequence number (0–7). An absent conditional section just skips
        /// its number, so the others keep stable positions between renders.
        /// </summary>
        private void RenderSections(RenderTreeBuilder builder)
        {
            // The row uses a 12-column grid, so six fields of size 4 wrap into two lines of three.
            builder.AddContent(0, Section("📌", "General Information", "Core project details and ownership", Row(
                Field(4, "Project ID", projectsMaster.ProjectId),
                Field(4, "Project Title", projectsMaster.ProjectTitle),
                Field(4, "Project Type", projectsMaster.ProjectType),
                Field(4, "Category", projectsMaster.ProjectCategory),
                Field(4, "Priority", projectsMaster.Priority),
                Field(4, "Project Owner", projectsMaster.ProjectOwner))));

            // Two size-6 columns fill one line side by side.
            builder.AddContent(1, Section("📍", "Location & Department", "Organizational and site information", Row(
                Field(6, "Location", projectsMaster.Location),
                Field(6, "Requesting Department", projectsMaster.RequestingDepartment))));

            // Timeline columns are fixed at size 3, so the four dates share one line.
            builder.AddContent(2, Section("📅", "Project Timeline", "Planned and expected milestones", Row(
                Timeline("Baseline Start", FormatDate(projectsMaster.BaselineStartDate)),
                Timeline("Baseline End", FormatDate(projectsMaster.BaselineEndDate)),
                Timeline("Expected Start", FormatDate(projectsMaster.ExpectedStartDate)),
                Timeline("Expected Completion", FormatDate(projectsMaster.ExpectedCompletion)))));

            // The budget and documentation bodies are method groups rather than Row fragments,
            // because they lay out their own elements.
            builder.AddContent(3, Section("💰", "Budget Analysis", "Financial allocation and utilization", RenderBudget));

            builder.AddContent(4, Section("📝", "Project Documentation", "Description, business need and risks", RenderDocumentation));

            if (projectApproval != null)
            {
                // Sizes 4, 4, 4 fill the first line (12) and 6, 6 fill the second.
                builder.AddContent(5, Section("✅", "Approval & Feasibility", "Technical and departmental approvals", Row(
                    Status(4, "Technical Feasibility", projectApproval.TechnicalFeasibility),
                    Status(4, "Space Feasibility", projectApproval.SpaceFeasibility),
                    Status(4, "Utility Feasibility", projectApproval.UtilityFeasibility),
                    Status(6, "Feasibility Status", projectApproval.FeasibilityStatus),
                    Status(6, "Department Approved By", projectApproval.DeptApprovedBy))));
            }

            if (projectValidation != null)
            {
                // Same 4, 4, 4, 6, 6 layout as the approval section.
                builder.AddContent(6, Section("🧪", "Validation & Commissioning", "FAT, SAT and commissioning status", Row(
                    Status(4, "Installation Status", projectValidation.InstallationStatus),
                    Status(4, "FAT Status", projectValidation.FatStatus),
                    Status(4, "SAT Status", projectValidation.SatStatus),
                    Status(6, "Validation Status", projectValidation.ValidationStatus),
                    Status(6, "Commissioning Status", projectValidation.CommissioningStatus))));
            }

            if (projectClosure != null)
            {
                // Three size-4 statuses fill one line. Lessons Learned then uses Column directly
                // at size 12, with content-block classes, so it spans the full width below them.
                builder.AddContent(7, Section("🏁", "Project Closure", "Final review and lessons learned", Row(
                    Status(4, "Closure Status", projectClosure.ClosureStatus),
                    Status(4, "Final Cost", projectClosure.FinalCost),
                    Status(4, "Project Rating", projectClosure.ProjectRating),
                    Column(12, "content-block", "content-title", "content-value", "Lessons Learned", projectClosure.LessonsLearned))));
            }
        }

        /// <summary>
        /// The three amounts are written as they are, through AddContent's string conversion, with
        /// no currency formatting here. The second class on each box (estimated, approved, actual)
        /// picks its gradient.
        /// </summary>
        private void RenderBudget(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "budget-grid");
            RenderItem(builder, 2, "budget-box estimated", "budget-label", "budget-value", "Estimated Budget", projectsMaster.EstimatedBudget);
            RenderItem(builder, 3, "budget-box approved", "budget-label", "budget-value", "Approved Budget", projectsMaster.ApprovedBudget);
            RenderItem(builder, 4, "budget-box actual", "budget-label", "budget-value", "Actual Budget", projectsMaster.ActualBudget);
            builder.CloseElement();
        }

        /// <summary>
        /// Writes three blocks straight into the card body at sequences 0–2, with no wrapping
        /// element.
        /// </summary>
        private void RenderDocumentation(RenderTreeBuilder builder)
        {
            RenderItem(builder, 0, "content-block", "content-title", "content-value", "Description", projectsMaster.Description);
            RenderItem(builder, 1, "content-block", "content-title", "content-value", "Justification", projectsMaster.Justification);
            RenderItem(builder, 2, "content-block", "content-title", "content-value", "Risk Summary", projectsMaster.RiskSummary);
        }

        /// <summary>
        /// Static and stateless, so it returns a new fragment each call. The header is emitted as
        /// one markup frame built by concatenation, while body is added as a nested fragment at
        /// sequence 1 inside the card's child content.
        /// </summary>
        private static RenderFragment Section(string icon, string title, string subtitle, RenderFragment body) => builder =>
        {
            builder.OpenComponent<RadzenCard>(0);
            builder.AddComponentParameter(1, "class", "modern-card");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(0,
                    "<div class=\"section-header\"><div class=\"section-icon\">" + icon + "</div>" +
                    "<div><div class=\"section-title\">" + title + "</div>" +
                    "<div class=\"section-subtitle\">" + subtitle + "</div></div></div>");
                content.AddContent(1, body);
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Uses each column's index as its sequence number. As long as a call site passes the same
        /// argument list, each column keeps the same sequence across renders.
        /// </summary>
        private static RenderFragment Row(params RenderFragment[] columns) => builder =>
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddComponentParameter(1, "RowGap", "18px");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                // An empty columns array renders an empty row.
                for (var i = 0; i < columns.Length; i++)
                {
                    content.AddContent(i, columns[i]);
                }
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Field and Status share the label and value classes and differ only in the card class;
        /// Timeline also fixes the size at 3.
        /// </summary>
        private static RenderFragment Field(int size, string label, object value)
            => Column(size, "field-card", "label", "value", label, value);

        private static RenderFragment Status(int size, string label, object value)
            => Column(size, "status-card", "label", "value", label, value);

        private static RenderFragment Timeline(string label, string value)
            => Column(3, "timeline-card", "timeline-title", "timeline-date", label, value);

        /// <summary>
        /// Size is passed as a nullable int for RadzenColumn's Size parameter. The item inside is
        /// rendered at sequence 0 of the column's child content.
        /// </summary>
        private static RenderFragment Column(int size, string cssClass, string labelClass, string valueClass, string label, object value) => builder =>
        {
            builder.OpenComponent<RadzenColumn>(0);
            builder.AddComponentParameter(1, "Size", (int?)size);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => RenderItem(content, 0, cssClass, labelClass, valueClass, label, value)));
            builder.CloseComponent();
        };

        /// <summary>
        /// Wraps its frames in a region opened with the caller's sequence, so callers spend one
        /// number per item while the inner numbers run 0–5. The label is inserted as markup and the
        /// value as text. A null value leaves the value div empty, and any other object is shown by
        /// its string form.
        /// </summary>
        private static void RenderItem(RenderTreeBuilder builder, int sequence, string cssClass, string labelClass, string valueClass, string label, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddMarkupContent(2, "<div class=\"" + labelClass + "\">" + label + "</div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", valueClass);
            builder.AddContent(5, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// One global style block, including a body rule. While this component is on the page,
        /// these class rules and the page background apply to any matching element, not only this
        /// report's markup.
        /// </summary>
        private const string Styles = @"<style>

    body{
        background:#f4f7fb;
    }

    .report-container{
        padding:20px;
        max-width:1500px;
        margin:auto;
    }

    .report-header{
        display:flex;
        justify-content:space-between;
        align-items:center;
        margin-bottom:25px;
        background:linear-gradient(135deg,#1e3a8a,#2563eb);
        padding:30px;
        border-radius:18px;
        color:white;
        box-shadow:0 10px 25px rgba(37,99,235,0.25);
    }

    .report-title{
        margin:0;
        font-size:32px;
        font-weight:700;
    }

    .report-subtitle{
        margin-top:8px;
        opacity:0.9;
        font-size:14px;
    }

    .report-badge{
        background:rgba(255,255,255,0.15);
        backdrop-filter:blur(8px);
        padding:18px 25px;
        border-radius:14px;
        text-align:center;
        min-width:140px;
    }

    .header-badges{
    display:flex;
    gap:15px;
    align-items:center;
    }

    .status-badge{
        background:rgba(16,185,129,0.18);
        border:1px solid rgba(255,255,255,0.15);
    }

    .badge-label{
        font-size:12px;
        opacity:0.8;
        margin-bottom:6px;
    }

    .badge-value{
        font-size:22px;
        font-weight:700;
    }

    .summary-card{
        padding:22px;
        margin-bottom:22px;
        border-radius:18px !important;
        border:none !important;
        background:white;
        box-shadow:0 4px 14px rgba(0,0,0,0.06);
    }

    .summary-grid{
        display:grid;
        grid-template-columns:repeat(auto-fit,minmax(220px,1fr));
        gap:18px;
    }

    .summary-item{
        padding:16px;
        border-radius:12px;
        background:#f8fafc;
    }

    .summary-label{
        color:#64748b;
        font-size:13px;
        margin-bottom:6px;
    }

    .summary-value{
        font-size:18px;
        font-weight:600;
        color:#0f172a;
    }

    .modern-card{
        padding:28px !important;
        border:none !important;
        border-radius:20px !important;
        background:white !important;
        box-shadow:0 4px 18px rgba(15,23,42,0.06);
    }

    .section-header{
        display:flex;
        align-items:center;
        gap:16px;
        margin-bottom:24px;
        padding-bottom:18px;
        border-bottom:1px solid #e5e7eb;
    }

    .section-icon{
        width:54px;
        height:54px;
        border-radius:14px;
        background:#eff6ff;
        display:flex;
        align-items:center;
        justify-content:center;
        font-size:24px;
    }

    .section-title{
        font-size:22px;
        font-weight:700;
        color:#111827;
    }

    .section-subtitle{
        font-size:13px;
        color:#6b7280;
        margin-top:4px;
    }

    .field-card,
    .status-card{
        background:#f9fafb;
        border:1px solid #eef2f7;
        border-radius:14px;
        padding:16px;
        height:100%;
        transition:0.2s ease;
    }

    .field-card:hover,
    .status-card:hover{
        transform:translateY(-2px);
        box-shadow:0 6px 14px rgba(0,0,0,0.05);
    }

    .label{
        font-size:12px;
        color:#6b7280;
        margin-bottom:8px;
        text-transform:uppercase;
        letter-spacing:0.4px;
        font-weight:600;
    }

    .value{
        font-size:16px;
        font-weight:600;
        color:#111827;
        line-height:1.5;
        word-break:break-word;
    }

    .timeline-card{
        background:linear-gradient(135deg,#eff6ff,#ffffff);
        border:1px solid #dbeafe;
        border-radius:16px;
        padding:20px;
        text-align:center;
        height:100%;
    }

    .timeline-title{
        font-size:13px;
        color:#64748b;
        margin-bottom:10px;
        font-weight:600;
    }

    .timeline-date{
        font-size:18px;
        font-weight:700;
        color:#1d4ed8;
    }

    .budget-grid{
        display:grid;
        grid-template-columns:repeat(auto-fit,minmax(250px,1fr));
        gap:20px;
    }

    .budget-box{
        padding:28px;
        border-radius:18px;
        color:white;
        position:relative;
        overflow:hidden;
    }

    .budget-box::after{
        content:'';
        position:absolute;
        top:-30px;
        right:-30px;
        width:120px;
        height:120px;
        background:rgba(255,255,255,0.08);
        border-radius:50%;
    }

    .estimated{
        background:linear-gradient(135deg,#0ea5e9,#0284c7);
    }

    .approved{
        background:linear-gradient(135deg,#10b981,#059669);
    }

    .actual{
        background:linear-gradient(135deg,#f59e0b,#d97706);
    }

    .budget-label{
        font-size:13px;
        opacity:0.9;
        margin-bottom:10px;
    }

    .budget-value{
        font-size:28px;
        font-weight:700;
    }

    .content-block{
        background:#f8fafc;
        border-left:5px solid #2563eb;
        border-radius:10px;
        padding:18px 20px;
        margin-bottom:18px;
    }

    .content-title{
        font-size:15px;
        font-weight:700;
        color:#1e3a8a;
        margin-bottom:10px;
    }

    .content-value{
        font-size:15px;
        line-height:1.8;
        color:#334155;
    }

    .loading-container{
        padding:40px;
    }

    .loading-text{
        margin-top:12px;
        color:#64748b;
        font-size:14px;
    }

</style>";
    }
}
