/*
 * Renders a header with the log's Id and a Print button. When workLog is set, it then renders four
 * cards built by Section, each a grid of label/value cells. The photo cells get a RenderFragment
 * from Photo that embeds the stored bytes inline as a base64 data URI, so no extra request is
 * needed. A raw style block that defines the label and value classes the cells use is appended
 * last. Print asks the browser to print the whole page.
 */
using BriviTro.Models.LANRAVEX_WORK;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    // Read-only view of one work log with its before/after photos (dialog opened from WorkLogs).
    public class WorkView : ComponentBase
    {
        /// <summary>
        /// This style is shared by every card that Section draws.
        /// </summary>
        private const string CardStyle = "padding:25px; border-radius:14px; box-shadow:0 4px 10px rgba(0,0,0,0.08)";

        /// <summary>
        /// Raw markup that defines the .label and .value classes assigned in Section. Without it
        /// the cells render unstyled.
        /// </summary>
        private const string PageStyles = "<style>\r\n    .label {\r\n        font-size: 13px;\r\n        color: #6b7280;\r\n        margin-bottom: 5px;\r\n    }\r\n\r\n    .value {\r\n        font-size: 15px;\r\n        font-weight: 500;\r\n        color: #111827;\r\n        background: #f9fafb;\r\n        padding: 8px 10px;\r\n        border-radius: 6px;\r\n    }\r\n</style>";

        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Parameter]
        public WorkLog workLog { get; set; }

        protected async Task Print()
        {
            await JSRuntime.InvokeVoidAsync("window.print");
        }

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
                // With a null workLog, workLog?.Id interpolates as empty, giving "Work Log
                // Detailed View - ".
                header.AddComponentParameter(7, "Text", $"Work Log Detailed View - {workLog?.Id}");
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

            // Only the card body depends on workLog, so the header and the style block render
            // either way.
            if (workLog != null)
            {
                builder.OpenComponent<RadzenStack>(15);
                builder.AddComponentParameter(16, "Gap", "20");
                builder.AddAttribute(17, "ChildContent", (RenderFragment)(stack =>
                {
                    // The column sizes apply to a 12-column grid: 3 gives four fields per row, 12
                    // gives the description a full row, and 6 gives two per row. Each section
                    // takes one sequence number, 18 to 21.
                    stack.AddContent(18, Section("📌 Work Details", 3,
                        ("Work Done Date", workLog.WorkDoneDate?.ToString("dd/MM/yyyy")),
                        ("Work Type", workLog.WorkType),
                        ("Work Category", workLog.WorkCategory),
                        ("Work Status", workLog.WorkStatus)));

                    stack.AddContent(19, Section("📝 Work Description", 12,
                        ("Description", workLog.WorkDescription)));

                    // A null date formats to null, which renders as an empty value cell.
                    stack.AddContent(20, Section("👤 Updated", 6,
                        ("Updated By", workLog.UpdatedBy),
                        ("Updated Date", workLog.UpdatedDate?.ToString("dd/MM/yyyy HH:mm"))));

                    // Each photo's file name goes into its label. The value is a fragment, and
                    // Section detects it and renders it instead of printing it as text.
                    stack.AddContent(21, Section("📷 Photos", 6,
                        ($"Before: {workLog.BeforeFileName}", Photo(workLog.BeforeFileName, workLog.BeforeFileData)),
                        ($"After: {workLog.AfterFileName}", Photo(workLog.AfterFileName, workLog.AfterFileData))));
                }));
                builder.CloseComponent();
            }

            builder.AddMarkupContent(22, PageStyles);
        }

        /// <summary>
        /// When there is no data, this shows "No photo". Otherwise the MIME subtype is taken from
        /// the file extension, lowercased without the dot, so "pump.JPG" gives
        /// "data:image/jpg;base64,…". Base64 makes the markup about 4/3 the size of the file, so a
        /// 300 KB photo adds roughly 400 KB of text.
        /// </summary>
        private static RenderFragment Photo(string fileName, byte[] data) => image =>
        {
            if (data == null || data.Length == 0)
            {
                image.AddContent(0, "No photo");
                return;
            }
            image.OpenElement(1, "img");
            image.AddAttribute(2, "src", $"data:image/{Path.GetExtension(fileName ?? "").TrimStart('.').ToLowerInvariant()};base64,{Convert.ToBase64String(data)}");
            image.AddAttribute(3, "alt", fileName);
            image.AddAttribute(4, "style", "max-width:100%; max-height:320px");
            image.CloseElement();
        };

        /// <summary>
        /// Draws a titled card with one column per field, each of width columnSize, holding a label
        /// div and a value div. params lets callers pass any number of (Label, Value) pairs.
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
                    // Every field reuses sequence numbers 9–18, so cells are matched by position
                    // between renders.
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
                            // Without this check, AddContent(object) would call ToString on the
                            // delegate and print its type name instead of the photo.
                            if (field.Value is RenderFragment photo)
                                column.AddContent(17, photo);
                            else
                                column.AddContent(18, field.Value);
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
