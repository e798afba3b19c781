/*
 * Shows one equipment record as read-only cards, built in code through RenderTreeBuilder. A header
 * row with the equipment number and a Print button always renders. The four cards render only when
 * equipmentMaster is set, and Section produces each one from a title, a column width and
 * label/value pairs. The label and value classes those cards use come from the style block
 * appended at the end, and Print hands the page to the browser's print dialog.
 */
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    // Read-only view of one equipment (dialog opened by the View button of EquipmentMasters and EquipmentMasterDetails).
    public class EquipmentView : ComponentBase
    {
        /// <summary>
        /// Shared by every card Section produces.
        /// </summary>
        private const string CardStyle = "padding:25px; border-radius:14px; box-shadow:0 4px 10px rgba(0,0,0,0.08)";

        /// <summary>
        /// Emitted as a plain style element, so these rules apply to the whole page and not just
        /// this component; the class names must match the ones Section assigns.
        /// </summary>
        private const string PageStyles = "<style>\r\n    .label {\r\n        font-size: 13px;\r\n        color: #6b7280;\r\n        margin-bottom: 5px;\r\n    }\r\n\r\n    .value {\r\n        font-size: 15px;\r\n        font-weight: 500;\r\n        color: #111827;\r\n        background: #f9fafb;\r\n        padding: 8px 10px;\r\n        border-radius: 6px;\r\n        min-height: 20px;\r\n    }\r\n</style>";

        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Parameter]
        public EquipmentMaster equipmentMaster { get; set; }

        /// <summary>
        /// Calls the browser's window.print, which prints the page as rendered, including anything
        /// around this dialog.
        /// </summary>
        protected async Task Print()
        {
            await JSRuntime.InvokeVoidAsync("window.print");
        }

        /// <summary>
        /// A null date gives null, which prints as empty. The "/" in the format is the culture's
        /// date separator, so output can differ by culture. With both dates null, a "Done / Due"
        /// cell reads " / ".
        /// </summary>
        private static string Date(DateTime? date) => date?.ToString("dd/MM/yyyy");

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "Orientation", Orientation.Horizontal);
            builder.AddComponentParameter(2, "JustifyContent", JustifyContent.SpaceBetween);
            builder.AddComponentParameter(3, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(4, "Style", "margin-bottom:25px");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<RadzenText>(6);
                // The null-conditional keeps the header rendering, with an empty number, when no
                // equipment is passed.
                header.AddComponentParameter(7, "Text", $"Equipment Detailed View - {equipmentMaster?.EquipmentNumber}");
                header.AddComponentParameter(8, "TextStyle", TextStyle.H4);
                header.AddComponentParameter(9, "Style", "margin:0; font-weight:600");
                header.CloseComponent();

                header.OpenComponent<RadzenButton>(10);
                header.AddComponentParameter(11, "Icon", "print");
                header.AddComponentParameter(12, "Text", "Print");
                header.AddComponentParameter(13, "Variant", Variant.Flat);
                header.AddComponentParameter(14, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Print));
                header.CloseComponent();
            }));
            builder.CloseComponent();

            // Without a record, only the header and the style block render.
            if (equipmentMaster != null)
            {
                var e = equipmentMaster;
                builder.OpenComponent<RadzenStack>(15);
                builder.AddComponentParameter(16, "Gap", "20");
                builder.AddAttribute(17, "ChildContent", (RenderFragment)(stack =>
                {
                    // AddContent places each fragment in its own region, so Section's sequence
                    // numbers starting at 0 do not clash with 18 to 21. Every value must be a
                    // string because the tuple element is string, so dates go through Date first.
                    stack.AddContent(18, Section("📌 Equipment Details", 4,
                        ("Equipment Name", e.EquipmentName), ("Equipment Number", e.EquipmentNumber), ("Master ID", e.ExtraInput1),
                        ("Block", e.SiteName), ("Location Area", e.LocationArea), ("Lab Name", e.LabName),
                        ("Asset Number", e.AssetNumber), ("Serial Number", e.SerialNumber), ("Make", e.Make),
                        ("Model", e.Model), ("Specifications", e.Specifications), ("Installation Date", Date(e.InstallationDate)),
                        ("Equipment Owner", e.ExtraInput2), ("Is Active", e.IsActive)));

                    stack.AddContent(19, Section("🛠 PM / Calibration", 4,
                        ("Priority", e.Priority), ("PM / Calibration", e.PmorCalibrationRequired), ("PM / Calibration Type", e.PmorCalibrationType),
                        ("Frequency", e.Frequency), ("Weekly Done / Due", $"{Date(e.WeeklyCalibrationDate)} / {Date(e.WeeklyCalibrationDue)}"),
                        ("15 Days Done / Due", $"{Date(e.ExtraDate1)} / {Date(e.ExtraDate2)}"),
                        ("Monthly Done / Due", $"{Date(e.MonthlyCalibrationDate)} / {Date(e.MonthlyCalibrationDue)}"),
                        ("2 Months Done / Due", $"{Date(e.ExtraDate3)} / {Date(e.ExtraDate4)}"),
                        ("Quarterly Done / Due", $"{Date(e.QuarterlyCalibrationDate)} / {Date(e.QuarterlyCalibrationDue)}"),
                        ("Half Yearly Done / Due", $"{Date(e.HalfYearlyCalibrationDate)} / {Date(e.HalfYearlyCalibrationDue)}"),
                        ("Yearly Done / Due", $"{Date(e.YearlyCalibrationDate)} / {Date(e.YearlyCalibrationDue)}")));

                    stack.AddContent(20, Section("🧾 Warranty & Vendor", 4,
                        ("Warranty Type", e.WarrantyType), ("Warranty/AMC End Date", Date(e.WarrantyEndDate)), ("Purchase Order Number", e.PurchaseOrderNumber),
                        ("Vendor Name", e.VendorName), ("Vendor Email", e.VendorEmail), ("Vendor Phone", e.VendorPhone)));

                    // Column size 6 puts two fields per row in the 12-column grid, so these six
                    // fields form three rows. The other cards use 4, three per row, so the first
                    // card's 14 fields take five rows, the last holding two.
                    stack.AddContent(21, Section("👤 Record", 6,
                        ("Remarks", e.Remarks), ("File Name", e.FileName),
                        ("Created By", e.CreatedBy), ("Created Date", e.CreatedDate.ToString("dd/MM/yyyy HH:mm")),
                        ("Updated By", e.UpdatedBy), ("Updated Date", e.UpdatedDate.ToString("dd/MM/yyyy HH:mm"))));
                }));
                builder.CloseComponent();
            }

            builder.AddMarkupContent(22, PageStyles);
        }

        /// <summary>
        /// Returns a fragment that closes over title, columnSize and fields; nothing renders until
        /// the caller adds it to a builder, and fields appear in argument order.
        /// </summary>
        private static RenderFragment Section(string title, int columnSize, params (string Label, string Value)[] fields) => card =>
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
                    // One column per field. Every column reuses sequence numbers 9 to 17, which
                    // Blazor allows in loops, matching items by position between renders.
                    foreach (var field in fields)
                    {
                        row.OpenComponent<RadzenColumn>(9);
                        row.AddComponentParameter(10, "Size", (int?)columnSize);
                        row.AddAttribute(11, "ChildContent", (RenderFragment)(column =>
                        {
                            column.OpenElement(12, "div");
                            column.AddAttribute(13, "class", "label");
                            column.AddContent(14, field.Label);
                            column.CloseElement();
                            column.OpenElement(15, "div");
                            column.AddAttribute(16, "class", "value");
                            // A null value renders as an empty box, kept visible by the min-height
                            // in PageStyles.
                            column.AddContent(17, field.Value);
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
