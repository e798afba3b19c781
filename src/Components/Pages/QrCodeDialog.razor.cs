/*
 * Shows a dialog with a QR code and a caption, both holding EquipmentNumber, plus a Download
 * button and a Close button. The tree is built by hand in BuildRenderTree. Download hands the
 * number to a browser-side function through JS interop. Close ends the dialog without a result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    // QR code of one equipment (dialog opened from EquipmentMasters and EquipmentMasterDetails).
    // It holds the bare equipment number: the scanner opens /equipment-scan/{number} with what it reads.
    public class QrCodeDialog : ComponentBase
    {
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected DialogService DialogService { get; set; }

        [Parameter]
        public string EquipmentNumber { get; set; }

        /// <summary>
        /// Passes only the number, so the browser-side downloadQrSvg must find the rendered code
        /// itself. If the function is not defined on the page, the call throws a JSException.
        /// </summary>
        protected async Task DownloadQr()
        {
            await JSRuntime.InvokeVoidAsync("downloadQrSvg", EquipmentNumber);
        }

        protected void Close()
        {
            // The null result tells the opener that nothing was chosen.
            DialogService.Close(null);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenStack>(0);
            builder.AddComponentParameter(1, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(2, "Gap", "1rem");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenQRCode>(4);
                // The caption below repeats the value encoded here, so what is printed and what is
                // scanned are the same text.
                stack.AddComponentParameter(5, "Value", EquipmentNumber);
                // The size is a CSS length string, not a number.
                stack.AddComponentParameter(6, "Size", "220px");
                stack.CloseComponent();

                stack.OpenComponent<RadzenText>(7);
                stack.AddComponentParameter(8, "Text", EquipmentNumber);
                stack.AddComponentParameter(9, "TextStyle", TextStyle.H6);
                stack.CloseComponent();

                stack.OpenComponent<RadzenStack>(10);
                stack.AddComponentParameter(11, "Orientation", Orientation.Horizontal);
                stack.AddComponentParameter(12, "Gap", "0.5rem");
                stack.AddAttribute(13, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<RadzenButton>(14);
                    buttons.AddComponentParameter(15, "Icon", "download");
                    buttons.AddComponentParameter(16, "Text", "Download");
                    // DownloadQr returns a Task, and the callback awaits it before this component
                    // re-renders.
                    buttons.AddComponentParameter(17, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadQr));
                    buttons.CloseComponent();

                    buttons.OpenComponent<RadzenButton>(18);
                    buttons.AddComponentParameter(19, "ButtonStyle", ButtonStyle.Light);
                    buttons.AddComponentParameter(20, "Text", "Close");
                    buttons.AddComponentParameter(21, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                    buttons.CloseComponent();
                }));
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
