/*
 * Renders a printable preventive-maintenance checklist report for the execution whose id comes
 * from the route. OnInitializedAsync fills the shared fields: the execution, the checklist
 * master's name and numbers, the matching equipment record, and a list of row view-models built
 * from the execution details and the item masters. BuildRenderTree and its Build helpers then read
 * only those fields to write the header, information tables, detail rows, notes and signature
 * blocks by hand with RenderTreeBuilder. The component finishes by appending an inline style block
 * that holds all the report's layout.
 */
#pragma warning disable 1591

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using BriviTro.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Radzen;
using Radzen.Blazor;
using Microsoft.JSInterop;
using BriviTro.Models;
using BriviTro.Models.AOL_MASTER_CHECKLIST;

namespace BriviTro.Components.Pages
{
    /// <summary>
    /// The int route constraint means ExecutionId is always an integer, so the filter strings built
    /// from it below hold only a numeric comparison.
    /// </summary>
    [Route("/checklistmaster-view/{ExecutionId:int}")]
    public class ChecklistmasterView : ComponentBase
    {
        [Inject] 
        private IJSRuntime JS { get; set; }
        /// <summary>
        /// This starts as an empty object rather than null, so a render that happens while
        /// initialization is still awaiting shows the report layout with blank values. Only a
        /// failed lookup sets it to null, which hides every section.
        /// </summary>
        protected ChecklistExecution Execution = new ChecklistExecution();
        /// <summary>
        /// This can become null when no equipment row matches, which is why every read of it in
        /// BuildEquipmentInformation uses null-conditional access.
        /// </summary>
        protected ChecklistMasterEquipment checklistMasterEquipment = new ChecklistMasterEquipment();
        /// <summary>
        /// One entry per execution detail, in the order the service returns them.
        /// BuildExecutionDetails renders these rows.
        /// </summary>
        protected List<ChecklistExecutionItemVM> ExecutionItems = new List<ChecklistExecutionItemVM>();
        protected string ChecklistName;
        protected string ChecklistNumber;
        protected string SOPNumber;
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }
        [Inject]
        protected NavigationManager NavigationManager { get; set; }
        [Inject]
        protected NotificationService NotificationService { get; set; }
        [Inject]
        public AOL_MASTER_CHECKLISTService LANRAVEX_MASTER_CHECKLISTService { get; set; }
        [Parameter]
        public int ExecutionId { get; set; }
        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Initialization runs once per component instance, so a later change of ExecutionId on the
        /// same instance does not reload the data. Each service call is awaited in turn, and the
        /// execution lookup must come first because the later lookups key off its ChecklistId and
        /// ChecklistEquipmentId.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var exec = await LANRAVEX_MASTER_CHECKLISTService
                .GetChecklistExecutions(new Query
                {
                    Filter = $"i => i.ExecutionId == {ExecutionId}"
                });

            // Only the first match is used. An empty result leaves Execution null.
            Execution = exec.FirstOrDefault();

            // Returning here leaves the name fields, equipment and items at their current values.
            // BuildRenderTree's null check on Execution then renders only the empty container and
            // styles.
            if (Execution == null)
            {
                NotificationService.Notify(NotificationSeverity.Error, "Error", "Checklist execution not found");
                return;
            }


            // Every master is loaded and matched in memory. If nothing matches, ChecklistName,
            // ChecklistNumber and SOPNumber stay null and their cells render empty.
            var masters = await LANRAVEX_MASTER_CHECKLISTService.GetChecklistMasters(null);
            var master = masters.FirstOrDefault(x => x.ChecklistId == Execution.ChecklistId);
            if (master != null)
            {
                ChecklistName = master.ChecklistName;
                ChecklistNumber = master.ChecklistNumber;
                SOPNumber = master.Sopnumber;
            }

            var masterEquipments = await LANRAVEX_MASTER_CHECKLISTService.GetChecklistMasterEquipments(null);
            checklistMasterEquipment = masterEquipments
                .FirstOrDefault(x => x.ChecklistEquipmentId == Execution.ChecklistEquipmentId);

            // Item masters are loaded in full once and then searched per detail row below, instead
            // of being queried for each row.
            var itemMasters = await LANRAVEX_MASTER_CHECKLISTService.GetChecklistItemMasters(null);

            var details = await LANRAVEX_MASTER_CHECKLISTService
                .GetChecklistExecutionDetails(new Query
                {
                    Filter = $"i => i.ExecutionId == {ExecutionId}"
                });

            // The details are materialized once so the indexed Select below numbers a fixed list.
            var detailsList = details.ToList();

            // SequenceNo comes from the row's position, not from ItemId. For example, three
            // details with ItemIds 7, 2 and 9 get serial numbers 1, 2 and 3 in returned order.
            ExecutionItems = detailsList.Select((x, index) =>
            {
                // If several item masters share the ItemId, the first one wins. If there is no
                // match, CheckPoint is null and the cell renders empty.
                var item = itemMasters.FirstOrDefault(i => i.ItemId == x.ItemId);

                return new ChecklistExecutionItemVM
                {
                    DetailId = x.DetailId,
                    ItemId = x.ItemId,
                    SequenceNo = index + 1,
                    CheckPoint = item?.CheckPoints,
                    Observation = x.Observation,
                    Remarks = x.Remarks,
                    Completed = x.Completed
                };
            }).ToList();
        }

        /// <summary>
        /// Sequence numbers here are 0 to 11. Each section helper restarts its own numbering at 0
        /// inside a separate region, so the helpers cannot collide with this method's numbers or
        /// with each other.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "PM Checklist Report")));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "id", "checklistReport");
            builder.AddAttribute(5, "class", "document-container");

            // This guard is why the helpers can read Execution's members without null checks. Only
            // checklistMasterEquipment still needs them.
            if (Execution != null)
            {
                builder.OpenRegion(6);
                BuildHeader(builder);
                builder.CloseRegion();

                builder.OpenRegion(7);
                BuildExecutionInformation(builder);
                builder.CloseRegion();

                builder.OpenRegion(8);
                BuildEquipmentInformation(builder);
                builder.CloseRegion();

                builder.OpenRegion(9);
                BuildExecutionDetails(builder);
                builder.CloseRegion();

                builder.OpenRegion(10);
                BuildRemarksAndSignatures(builder);
                builder.CloseRegion();
            }

            builder.CloseElement();
            // The style markup is added after the container closes, so it is re-emitted on every
            // render even when Execution is null.
            builder.AddMarkupContent(11, ReportStyles);
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "doc-header");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "header-top");
            builder.AddMarkupContent(4, "<div class=\"logo-section\"><img src=\"images/lanravex.png\" alt=\"Logo\" class=\"company-logo\" style=\"width: 250px; height: 60px\"></div>");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "header-right");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "execution-no");
            builder.AddMarkupContent(9, "<strong>Execution No :</strong> ");
            // A null, empty or whitespace-only execution number is shown as "NA".
            builder.AddContent(10, string.IsNullOrWhiteSpace(Execution.ExecutionNumber) ? "NA" : Execution.ExecutionNumber);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "print-date");
            builder.AddContent(13, "Printed : ");
            // The printed date is the server's current local time at render time, formatted as
            // two-digit day, two-digit month and four-digit year.
            builder.AddContent(14, DateTime.Now.ToString("dd-MM-yyyy"));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(15, "<div class=\"title-section\"><div class=\"doc-title\">PM CHECKLIST</div></div>");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "title-section");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "checklist-title");
            builder.AddContent(20, ChecklistName);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildExecutionInformation(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h2 class=\"section-title\">1. Checklist Execution Information</h2>");
            builder.OpenElement(1, "table");
            builder.AddAttribute(2, "class", "doc-table-grid");

            builder.OpenElement(3, "tr");
            // Each AddLabelValue call uses four sequence numbers, so the starting numbers step by
            // four (4, 8, then 12 for the next row).
            AddLabelValue(builder, 4, "SOP Number", SOPNumber);
            AddLabelValue(builder, 8, "Checklist Number", ChecklistNumber);
            builder.CloseElement();

            builder.OpenElement(12, "tr");
            AddLabelValue(builder, 13, "Performed By", Execution.PerformedBy);
            // Performed Date goes through FormatDate, but Start Time and End Time below are passed
            // as-is and so use the value's default string conversion.
            AddLabelValue(builder, 17, "Performed Date", FormatDate(Execution.PerformedDate));
            builder.CloseElement();

            builder.OpenElement(21, "tr");
            AddLabelValue(builder, 22, "Start Time", Execution.ExtraDate1);
            AddLabelValue(builder, 26, "End Time", Execution.ExtraDate2);
            builder.CloseElement();

            builder.OpenElement(30, "tr");
            AddLabelValue(builder, 31, "Approved By", Execution.ApprovedBy);
            AddLabelValue(builder, 35, "Approval Status", Execution.ApprovalStatus);
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildEquipmentInformation(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h2 class=\"section-title\">2. Equipment Information</h2>");
            builder.OpenElement(1, "table");
            builder.AddAttribute(2, "class", "doc-table-grid");

            builder.OpenElement(3, "tr");
            // The Equipment ID row has a single label/value pair, so it spans only two of the four
            // columns that the other rows use.
            AddLabelValue(builder, 4, "Equipment ID", checklistMasterEquipment?.EquipmentCode);
            builder.CloseElement();

            builder.OpenElement(8, "tr");
            AddLabelValue(builder, 9, "Equipment Name", checklistMasterEquipment?.EquipmentName);
            AddLabelValue(builder, 13, "Frequency", checklistMasterEquipment?.Frequency);
            builder.CloseElement();

            builder.OpenElement(17, "tr");
            // Both PM dates pass through FormatDate, so a missing equipment record or a null date
            // yields an empty cell rather than an exception.
            AddLabelValue(builder, 18, "PM Date", FormatDate(checklistMasterEquipment?.Pmdate));
            AddLabelValue(builder, 22, "Next PM Date", FormatDate(checklistMasterEquipment?.NextPmdate));
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildExecutionDetails(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h2 class=\"section-title\">3. Checklist Execution Details</h2>");
            builder.OpenElement(1, "table");
            builder.AddAttribute(2, "class", "schedule-matrix-table");
            builder.AddMarkupContent(3, "<thead><tr><th style=\"width:8%\">Sl</th><th style=\"width:45%\">Check Point</th><th style=\"width:20%\">Observation</th><th style=\"width:27%\">Remarks</th></tr></thead>");

            builder.OpenElement(4, "tbody");
            // Every row reuses the same sequence numbers 5 to 15, which is the normal pattern for
            // loops in a render tree. Rows have no keys, so the diff matches them by position.
            foreach (var item in ExecutionItems)
            {
                builder.OpenElement(5, "tr");

                builder.OpenElement(6, "td");
                builder.AddAttribute(7, "class", "date-val");
                // The serial, observation and remarks values go through AddContent, which writes
                // them as text rather than markup.
                builder.AddContent(8, item.SequenceNo);
                builder.CloseElement();

                builder.OpenElement(9, "td");
                builder.AddContent(10, item.CheckPoint);
                builder.CloseElement();

                builder.OpenElement(11, "td");
                builder.AddAttribute(12, "class", "date-val");
                builder.AddContent(13, item.Observation);
                builder.CloseElement();

                builder.OpenElement(14, "td");
                builder.AddContent(15, item.Remarks);
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        private void BuildRemarksAndSignatures(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "overall-remarks-section");
            builder.AddMarkupContent(2, "<h2 class=\"section-title\">4. Overall Commands / Notes</h2>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "overall-remarks-content");
            // A null, empty or whitespace-only ExtraText1 is replaced by an "NA" span.
            if (!string.IsNullOrWhiteSpace(Execution.ExtraText1))
            {
                builder.AddContent(5, Execution.ExtraText1);
            }
            else
            {
                builder.AddMarkupContent(6, "<span>NA</span>");
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "doc-footer");
            // Each AddSignature call uses six sequence numbers (9 to 14, then 15 to 20). The dates
            // are passed unformatted, so they use the value's default string form rather than
            // FormatDate's pattern.
            AddSignature(builder, 9, "Prepared By", Execution.PerformedBy, Execution.PerformedDate);
            AddSignature(builder, 15, "Approved By", Execution.ApprovedBy, Execution.ApprovedDate);
            builder.CloseElement();
        }

        /// <summary>
        /// Writes one label cell and one value cell, using sequence through sequence+3. The label
        /// is inserted as raw markup, so only fixed literal labels are passed. The value goes
        /// through AddContent and is written as text, with null rendering as an empty cell.
        /// </summary>
        private static void AddLabelValue(RenderTreeBuilder builder, int sequence, string label, object value)
        {
            builder.AddMarkupContent(sequence, $"<td class=\"lbl\">{label}</td>");
            builder.OpenElement(sequence + 1, "td");
            builder.AddAttribute(sequence + 2, "class", "val");
            builder.AddContent(sequence + 3, value);
            builder.CloseElement();
        }

        /// <summary>
        /// Writes one signature block: a blank rule line, the title, the name and the date,
        /// separated by line breaks. It uses sequence through sequence+5, so callers space their
        /// starting numbers by six.
        /// </summary>
        private static void AddSignature(RenderTreeBuilder builder, int sequence, string title, object name, object date)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "signature-line");
            builder.AddMarkupContent(sequence + 2, $"<div class=\"line\"></div>{title}<br>");
            builder.AddContent(sequence + 3, name);
            builder.AddMarkupContent(sequence + 4, "<br>");
            builder.AddContent(sequence + 5, date);
            builder.CloseElement();
        }

        /// <summary>
        /// Returns null for a null input, which AddContent renders as an empty cell. Otherwise it
        /// returns day, month and four-digit year separated by hyphens.
        /// </summary>
        private static string FormatDate(DateTime? value)
        {
            return value?.ToString("dd-MM-yyyy");
        }

        /// <summary>
        /// All report styling lives in this constant. The class names must match the ones written
        /// by the Build helpers, such as lbl, val, date-val and signature-line.
        /// </summary>
        private const string ReportStyles = @"<style>
    .document-container {
        max-width: 900px;
        margin: 20px auto;
        padding: 40px;
        background: #ffffff;
        border: 1px solid #e5e7eb;
        box-shadow: 0 2px 6px rgba(0,0,0,.08);
        font-family: -apple-system, BlinkMacSystemFont, ""Segoe UI"", Roboto, Arial;
        color: #1f2937;
    }

    .doc-header {
        border-bottom: 2px solid #111827;
        padding-bottom: 18px;
        margin-bottom: 30px;
    }

    .header-top {
        display: flex;
        justify-content: space-between;
        align-items: flex-start;
    }

    .logo-section {
        width: 220px;
    }

    .company-logo {
        width: 180px;
        height: auto;
    }

    .header-right {
        text-align: right;
    }

    .execution-no {
        font-size: 16px;
        font-weight: 700;
        color: #111827;
        margin-bottom: 6px;
    }

    .print-date {
        font-size: 13px;
        color: #6b7280;
    }

    .title-section {
        text-align: center;
        margin-top: 18px;
    }

    .doc-title {
        font-size: 24px;
        font-weight: 700;
        letter-spacing: 1px;
        color: #111827;
        text-transform: uppercase;
    }

    .checklist-title {
        margin-top: 8px;
        font-size: 20px;
        font-weight: 700;
        color: #1f2937;
    }

    .section-title {
        font-size: 15px;
        font-weight: 700;
        text-transform: uppercase;
        color: #374151;
        border-bottom: 1px solid #d1d5db;
        padding-bottom: 6px;
        margin-top: 28px;
        margin-bottom: 12px;
    }

    .doc-table-grid {
        width: 100%;
        border-collapse: collapse;
        margin-bottom: 20px;
    }

        .doc-table-grid td {
            padding: 9px 10px;
            border: 1px solid #e5e7eb;
            font-size: 14px;
        }

        .doc-table-grid .lbl {
            width: 20%;
            font-weight: 600;
            background: #f9fafb;
            color: #374151;
        }

        .doc-table-grid .val {
            width: 30%;
            color: #111827;
        }

    .schedule-matrix-table {
        width: 100%;
        border-collapse: collapse;
        margin-top: 10px;
        font-size: 13px;
    }

        .schedule-matrix-table th {
            background: #f3f4f6;
            color: #374151;
            border: 1px solid #d1d5db;
            padding: 10px;
            text-align: center;
            font-weight: 700;
        }

        .schedule-matrix-table td {
            border: 1px solid #e5e7eb;
            padding: 9px;
        }

        .schedule-matrix-table tbody tr:nth-child(even) {
            background: #fafafa;
        }

        .schedule-matrix-table td:first-child {
            text-align: center;
            width: 60px;
            font-weight: 600;
        }

    .date-val {
        text-align: center;
    }

    .doc-footer {
        margin-top: 70px;
        display: flex;
        justify-content: space-between;
    }

    .signature-line {
        width: 240px;
        text-align: center;
        font-size: 13px;
        color: #4b5563;
    }

        .signature-line .line {
            height: 45px;
            border-bottom: 1px solid #9ca3af;
            margin-bottom: 8px;
        }
</style>";
    }
}
