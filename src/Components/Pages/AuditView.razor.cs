/*
 * Shows one audit action record as a read-only detail page for authorized users, keyed by the
 * integer in the route. OnInitializedAsync fetches the record once through the injected service
 * into the auditAction field, and BuildRenderTree reads that field: it shows a progress bar while
 * the field is null and eight titled cards built by Section once it is set. Section turns a list
 * of label/value pairs into a card whose grid columns all share one width. The style block emitted
 * at the end supplies the label and value classes those cards use.
 */
using BriviTro.Models.AOL_AuditActions;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Json;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users reach this page, and the route constraint means only integer Id
    /// segments match it.
    /// </summary>
    [Authorize]
    [Route("/audit-view/{Id:int}")]
    public class AuditView : ComponentBase
    {
        /// <summary>
        /// Inline style shared by every card that Section builds.
        /// </summary>
        private const string CardStyle = "padding:25px; border-radius:14px; box-shadow:0 4px 10px rgba(0,0,0,0.08)";

        /// <summary>
        /// Defines the label and value CSS classes that Section puts on each field; it is emitted
        /// on every render, whether the record has loaded or not.
        /// </summary>
        private const string PageStyles = "<style>\r\n    .label {\r\n        font-size: 13px;\r\n        color: #6b7280;\r\n        margin-bottom: 5px;\r\n    }\r\n\r\n    .value {\r\n        font-size: 15px;\r\n        font-weight: 500;\r\n        color: #111827;\r\n        background: #f9fafb;\r\n        padding: 8px 10px;\r\n        border-radius: 6px;\r\n    }\r\n</style>";

        /// <summary>
        /// Null until the fetch completes; BuildRenderTree chooses between the progress bar and the
        /// cards based on this field.
        /// </summary>
        private AuditAction auditAction;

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

        [Parameter]
        public int Id { get; set; }

        [Inject]
        public AOL_AuditActionsService AOL_AuditActionsService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Blazor renders once before this await finishes, so the render path must cope with a
            // null auditAction, and it renders again afterwards. If the service hands back null,
            // the indeterminate progress bar stays on screen.
            auditAction = await AOL_AuditActionsService.GetAuditActionById(Id);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Audit Details")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenText>(3);
            // The null-conditional keeps the heading renderable before load; until then nothing
            // follows the dash.
            builder.AddComponentParameter(4, "Text", $"Audit Action Detailed View - {auditAction?.Id}");
            builder.AddComponentParameter(5, "TextStyle", TextStyle.H4);
            builder.AddComponentParameter(6, "Style", "margin-bottom:25px; font-weight:600");
            builder.CloseComponent();

            if (auditAction == null)
            {
                builder.OpenComponent<RadzenProgressBar>(7);
                builder.AddComponentParameter(8, "Mode", ProgressBarMode.Indeterminate);
                builder.CloseComponent();
            }
            else
            {
                // All sections sit in one vertical stack spaced 20 apart, and each Section result
                // is added to it as a fragment.
                builder.OpenComponent<RadzenStack>(9);
                builder.AddComponentParameter(10, "Gap", "20");
                builder.AddAttribute(11, "ChildContent", (RenderFragment)(stack =>
                {
                    // Column size is out of Radzen's 12-column grid, so 4 gives three fields per
                    // row and these six fields fill two rows.
                    stack.AddContent(12, Section("📌 Basic Information", 4,
                        ("Organization", auditAction.Organization),
                        ("Site", auditAction.Site),
                        ("Audit Date", auditAction.ActionDate),
                        ("Audit Type", auditAction.AuditType),
                        ("Audit Group", auditAction.AuditTypeGroup),
                        ("Auditor", auditAction.Auditor)));

                    stack.AddContent(13, Section("👤 Responsibility", 4,
                        ("Responsible Person", auditAction.ResponsiblePerson),
                        ("Responsible SSO", auditAction.ResponsibleSso),
                        ("Contractor", auditAction.ContractorName)));

                    stack.AddContent(14, Section("📝 Action Details", 6,
                        ("Title", auditAction.ActionTitle),
                        ("Category", auditAction.ActionCategory),
                        ("Observation", auditAction.Observation),
                        ("Action", auditAction.Action)));

                    stack.AddContent(15, Section("⚠\uFE0F Risk & Cause", 4,
                        ("Risk", auditAction.NatureOfRisk),
                        ("Immediate Cause", auditAction.ImmediateCause),
                        ("Root Cause", auditAction.RootCause)));

                    // Size 3 fits all four location fields on one row, while size 6 in other
                    // sections gives two fields per row.
                    stack.AddContent(16, Section("📍 Location Details", 3,
                        ("Country", auditAction.Country),
                        ("Region", auditAction.WorldRegion),
                        ("Zone", auditAction.Zone),
                        ("Area", auditAction.Area)));

                    stack.AddContent(17, Section("📊 Status & Closure", 4,
                        ("Status", auditAction.ActionStatus),
                        ("Due Date", auditAction.ClosureDueDate),
                        ("Closed Date", auditAction.DateClosed),
                        ("Closed By", auditAction.ClosedBy),
                        ("Days Open", auditAction.DaysOpen),
                        ("Days Overdue", auditAction.DaysPastClosureDue)));

                    stack.AddContent(18, Section("💬 Comments & Notes", 6,
                        ("WIP Notes", auditAction.WorkInProgressNotes),
                        ("Closure Comment", auditAction.ClosureComment)));

                    stack.AddContent(19, Section("✅ Verification", 4,
                        ("Status", auditAction.ClosureVerificationStatus),
                        ("Verified By", auditAction.ClosureVerificationBy),
                        ("Date", auditAction.ClosureVerifiedDate)));
                }));
                builder.CloseComponent();
            }

            builder.AddMarkupContent(20, PageStyles);
        }

        /// <summary>
        /// Sequence numbers restart at 0 here because each fragment writes through its own builder,
        /// so they don't clash with the page's numbers.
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
                    // Every pass reuses sequence numbers 9 to 15, which is the usual Blazor loop
                    // pattern; without keys, the fields are matched by position when the page is
                    // diffed.
                    foreach (var field in fields)
                    {
                        row.OpenComponent<RadzenColumn>(9);
                        row.AddComponentParameter(10, "Size", (int?)columnSize);
                        row.AddAttribute(11, "ChildContent", (RenderFragment)(column =>
                        {
                            // The label is written as raw markup, so its text goes in unescaped.
                            // The value below goes through AddContent and is rendered as text,
                            // with null showing as an empty box and dates and numbers in their
                            // default string form.
                            column.AddMarkupContent(12, $"<div class=\"label\">{field.Label}</div>");
                            column.OpenElement(13, "div");
                            column.AddAttribute(14, "class", "value");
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
