/*
 * Shows one equipment record, looked up by the equipment number in the route, as a printable
 * read-only report. OnInitializedAsync fetches the record through the equipment service and then
 * clears isLoading. BuildRenderTree picks one of three views from that shared state: a progress
 * bar while loading, a not-found panel when no record came back, or four labelled sections of
 * fields followed by a button row. AddField and FormatDate emit each label and value pair. The
 * Print and Close buttons call Print and ClosePage.
 */
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages;

/// <summary>
/// Only authenticated users can open this page, and the route binds the last URL segment to
/// EquipmentNumber; this is the path the QR scanner page navigates to after a successful decode.
/// </summary>
[Authorize]
[Route("/equipment-scan/{EquipmentNumber}")]
public class EquipmentScan : ComponentBase
{
    /// <summary>
    /// Each section's container is a two-column grid with a fixed 220px first column; AddField
    /// emits a strong label and a span, which fill the two columns in turn, so labels line up down
    /// the left.
    /// </summary>
    private const string SectionGridStyle = "display:grid; grid-template-columns:220px 1fr;\r\n            row-gap:8px; column-gap:15px;";
    /// <summary>
    /// Inserted between sections only, not after the last one, as a horizontal rule with 25px of
    /// vertical margin.
    /// </summary>
    private const string SectionSeparator = "\r\n\r\n<hr style=\"margin:25px 0;\">\r\n\r\n\r\n";

    [Inject] protected IJSRuntime JSRuntime { get; set; }
    [Inject] protected NavigationManager NavigationManager { get; set; }
    [Inject] protected DialogService DialogService { get; set; }
    [Inject] protected TooltipService TooltipService { get; set; }
    [Inject] protected ContextMenuService ContextMenuService { get; set; }
    [Inject] protected NotificationService NotificationService { get; set; }
    [Inject] protected SecurityService Security { get; set; }

    [Parameter]
    public string EquipmentNumber { get; set; }

    /// <summary>
    /// Stays null when EquipmentNumber is blank or the service returns nothing; once loading is
    /// over, BuildRenderTree treats null as not found.
    /// </summary>
    EquipmentMaster equipmentMaster;

    /// <summary>
    /// Starts true because the first render happens before the lookup completes, so that render
    /// shows the progress bar rather than the not-found panel.
    /// </summary>
    bool isLoading=true;

    [Inject]
    private IJSRuntime JS { get; set; } = default!;

    [Inject]
    private LANRAVEX_EQUIPMENT_MASTERService EquipmentService { get; set; } = default!;

    /// <summary>
    /// Each call site uses a fixed sequence number so Blazor's diff can match frames across
    /// renders, and the early returns make the loading, not-found and report views mutually
    /// exclusive.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Equipment Scan")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n\r\n\r\n");
        // The print media rules hide every .no-print element and drop the container's margin, so
        // the button row is left off the printed page.
        builder.AddMarkupContent(4, "<style>\r\n    .scan-container {\r\n        width: 720px;\r\n        max-width: 95%;\r\n        margin: 0 auto;\r\n        padding: 24px 32px;\r\n        font-family: Arial, sans-serif;\r\n        color: black;\r\n        font-size: 12px;\r\n        line-height: 1.4;\r\n        background: #fff;\r\n    }\r\n\r\n    .section-title {\r\n        font-size: 13px;\r\n        font-weight: bold;\r\n        margin-top: 18px;\r\n        border-bottom: 2px solid #000;\r\n        padding-bottom: 5px;\r\n    }\r\n\r\n    .detail-row {\r\n        display: grid;\r\n        grid-template-columns: 180px 1fr;\r\n        gap: 12px;\r\n        margin-top: 6px;\r\n    }\r\n\r\n    .label {\r\n        font-weight: bold;\r\n    }\r\n\r\n    .value {\r\n        word-break: break-word;\r\n    }\r\n\r\n    .no-print {\r\n        display: block;\r\n    }\r\n\r\n    @media print {\r\n        .scan-container {\r\n            width: 720px;\r\n            min-height: 297mm;\r\n            padding: 10px;\r\n            margin: 0;\r\n        }\r\n\r\n        body {\r\n            margin: 0;\r\n        }\r\n\r\n        .no-print {\r\n            display: none !important;\r\n        }\r\n    }\r\n</style>");

        if (isLoading)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "style", "text-align:center; padding:40px;");
            builder.OpenComponent<RadzenProgressBar>(7);
            builder.AddComponentParameter(8, "Mode", ProgressBarMode.Indeterminate);
            builder.CloseComponent();
            builder.AddMarkupContent(9, "<div style=\"margin-top:10px;\">Loading equipment details...</div>");
            builder.CloseElement();
            return;
        }

        // Reached only after loading has finished; it echoes the requested number so the user can
        // see what was looked up, and Back goes through ClosePage like the Close button.
        if (equipmentMaster == null)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "style", "text-align:center; padding:40px;");
            builder.AddMarkupContent(12, "<h3>Equipment not found</h3>\r\n        ");
            builder.OpenElement(13, "p");
            builder.AddContent(14, "Equipment Number: ");
            builder.OpenElement(15, "b");
            builder.AddContent(16, EquipmentNumber);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<RadzenButton>(17);
            builder.AddComponentParameter(18, "Text", "Back");
            builder.AddComponentParameter(19, "Icon", "arrow_back");
            builder.AddComponentParameter(20, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePage));
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "scan-container");
        builder.AddMarkupContent(23, "<h2 style=\"text-align:center; margin-bottom:20px;\">\r\n    Equipment Details\r\n</h2>\r\n\r\n\r\n");

        builder.AddMarkupContent(24, "<h3 style=\"margin-bottom:10px; color:#005f8d;\">1. Equipment Details</h3>\r\n");
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "style", SectionGridStyle);
        // Each AddField call consumes exactly one sequence number, because the region it opens
        // gives its inner frames their own numbering.
        AddField(builder, 27, "Site Name", equipmentMaster.SiteName);
        AddField(builder, 28, "Location Area", equipmentMaster.LocationArea);
        AddField(builder, 29, "Lab Name", equipmentMaster.LabName);
        AddField(builder, 30, "Equipment Name", equipmentMaster.EquipmentName);
        AddField(builder, 31, "Equipment Number", equipmentMaster.EquipmentNumber);
        AddField(builder, 32, "Asset Number", equipmentMaster.AssetNumber);
        AddField(builder, 33, "Serial Number", equipmentMaster.SerialNumber);
        AddField(builder, 34, "Make", equipmentMaster.Make);
        AddField(builder, 35, "Model", equipmentMaster.Model);
        AddField(builder, 36, "Specifications", equipmentMaster.Specifications);
        // Nullable dates go through FormatDate, so a missing date renders as an empty value.
        AddField(builder, 37, "Installation Date", FormatDate(equipmentMaster.InstallationDate));
        builder.CloseElement();
        builder.AddMarkupContent(38, SectionSeparator);

        builder.AddMarkupContent(39, "<h3 style=\"margin-bottom:10px; color:#005f8d;\">2. Calibration / PM</h3>\r\n");
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "style", SectionGridStyle);
        AddField(builder, 42, "Priority", equipmentMaster.Priority);
        AddField(builder, 43, "PM / Calibration Required", equipmentMaster.PmorCalibrationRequired);
        AddField(builder, 44, "Calibration Type", equipmentMaster.PmorCalibrationType);
        AddField(builder, 45, "Frequency", equipmentMaster.Frequency);
        AddField(builder, 46, "Weekly Calibration Date", FormatDate(equipmentMaster.WeeklyCalibrationDate));
        AddField(builder, 47, "Monthly Calibration Date", FormatDate(equipmentMaster.MonthlyCalibrationDate));
        AddField(builder, 48, "Quarterly Calibration Date", FormatDate(equipmentMaster.QuarterlyCalibrationDate));
        AddField(builder, 49, "Yearly Calibration Date", FormatDate(equipmentMaster.YearlyCalibrationDate));
        builder.CloseElement();
        builder.AddMarkupContent(50, SectionSeparator);

        builder.AddMarkupContent(51, "<h3 style=\"margin-bottom:10px; color:#005f8d;\">3. Warranty & Vendor</h3>\r\n");
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "style", SectionGridStyle);
        AddField(builder, 54, "Warranty Type", equipmentMaster.WarrantyType);
        AddField(builder, 55, "Warranty End Date", FormatDate(equipmentMaster.WarrantyEndDate));
        AddField(builder, 56, "PO Number", equipmentMaster.PurchaseOrderNumber);
        AddField(builder, 57, "Vendor Name", equipmentMaster.VendorName);
        AddField(builder, 58, "Vendor Email", equipmentMaster.VendorEmail);
        AddField(builder, 59, "Vendor Phone", equipmentMaster.VendorPhone);
        builder.CloseElement();
        builder.AddMarkupContent(60, SectionSeparator);

        builder.AddMarkupContent(61, "<h3 style=\"margin-bottom:10px; color:#005f8d;\">4. Record Information</h3>\r\n");
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "style", SectionGridStyle);
        // These two dates are formatted directly rather than through FormatDate, using the same
        // pattern of two-digit day, two-digit month and four-digit year joined by hyphens.
        AddField(builder, 64, "Created Date", equipmentMaster.CreatedDate.ToString("dd-MM-yyyy"));
        AddField(builder, 65, "Updated Date", equipmentMaster.UpdatedDate.ToString("dd-MM-yyyy"));
        builder.CloseElement();
        builder.AddMarkupContent(66, "\r\n\r\n\r\n");

        // On screen the inline display:flex overrides the class's display:block, but in print the
        // class's display:none !important still wins over the inline style, which removes both
        // buttons.
        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "no-print");
        builder.AddAttribute(69, "style", "text-align:center; margin-top:40px; display:flex; justify-content:center; gap:20px;");
        builder.OpenComponent<RadzenButton>(70);
        builder.AddComponentParameter(71, "Text", "Print Report");
        builder.AddComponentParameter(72, "Icon", "print");
        builder.AddComponentParameter(73, "ButtonStyle", ButtonStyle.Primary);
        builder.AddComponentParameter(74, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Print));
        builder.AddComponentParameter(75, "Style", "width:180px;");
        builder.CloseComponent();
        builder.OpenComponent<RadzenButton>(76);
        builder.AddComponentParameter(77, "Text", "Close");
        builder.AddComponentParameter(78, "Icon", "close");
        builder.AddComponentParameter(79, "ButtonStyle", ButtonStyle.Light);
        builder.AddComponentParameter(80, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePage));
        builder.AddComponentParameter(81, "Style", "width:180px;");
        builder.CloseComponent();
        builder.CloseElement();

        // Closes the scan-container div opened at the start of the report view.
        builder.CloseElement();
    }

    /// <summary>
    /// Opening a region resets sequence numbering inside it, so the inner 0, 1 and 2 never clash
    /// with the caller's numbers and the helper can be called repeatedly. The label is emitted as
    /// raw markup, while the value goes through AddContent and is rendered as encoded text; a null
    /// value leaves the span empty.
    /// </summary>
    static void AddField(RenderTreeBuilder builder, int sequence, string label, object value)
    {
        builder.OpenRegion(sequence);
        builder.AddMarkupContent(0, "<strong>" + label + ":</strong> ");
        builder.OpenElement(1, "span");
        builder.AddContent(2, value);
        builder.CloseElement();
        builder.CloseRegion();
    }

    static string FormatDate(DateTime? date)
    {
        // A null date yields null rather than a string, which AddField renders as an empty span.
        return date?.ToString("dd-MM-yyyy");
    }

    protected override async Task OnInitializedAsync()
    {
        // A blank or whitespace-only number skips the lookup, leaving equipmentMaster null so the
        // page ends at the not-found view.
        if (!string.IsNullOrWhiteSpace(EquipmentNumber))
        {
            equipmentMaster =
                await EquipmentService.GetByEquipmentNumberAsync(EquipmentNumber);
        }
        // Cleared after the await, so the re-render Blazor performs when OnInitializedAsync
        // completes shows the result instead of the progress bar.
        isLoading = false;

    }

    async Task Print()
    {
       
        // Opens the browser's print dialog through JS interop; the printed layout comes from the
        // print media rules in the style block.
        await JS.InvokeVoidAsync("window.print");
    }

    void ClosePage()
    {
        // Navigates within the app to the equipment home route without forcing a full reload and
        // without replacing the current history entry; both the Back and Close buttons use it.
        NavigationManager.NavigateTo("/equipment-home", false, false);
    }
}
