/*
 * Shows a live camera view in a dialog, reads QR codes from it and opens the equipment page for
 * the code it finds. Rendering outputs the styles, a video element, a Close button and a script
 * that defines the global functions startLiveQrScanner and stopLiveQrScanner. These functions
 * share page-level variables: video, canvas, ctx and the scanning flag. After the first render the
 * component starts the scanner. The script then polls camera frames with jsQR until it decodes a
 * code, which stops the camera and navigates, or until disposal calls the stop function.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages;


public class EquipmentScanOpen : ComponentBase, IAsyncDisposable
{

    /// <summary>
    /// JS, not JSRuntime, carries both the start and the stop calls below.
    /// </summary>
    [Inject] protected IJSRuntime JSRuntime { get; set; }
    [Inject] protected NavigationManager NavigationManager { get; set; }
    [Inject] protected DialogService DialogService { get; set; }
    [Inject] protected TooltipService TooltipService { get; set; }
    [Inject] protected ContextMenuService ContextMenuService { get; set; }
    [Inject] protected NotificationService NotificationService { get; set; }
    [Inject] protected SecurityService Security { get; set; }

    [Inject] private IJSRuntime JS { get; set; } = default!;

   
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The scan-frame overlay is 240px inside a 400px box, which is 60% of its side, the same
        // ratio the scan loop uses to crop. The large box-shadow dims everything outside the
        // frame.
        __builder.AddMarkupContent(0, "<style>\r\n    .scanner-box {\r\n        width: 400px;\r\n        height: 400px;\r\n        position: relative;\r\n        background: black;\r\n        border-radius: 12px;\r\n        overflow: hidden;\r\n    }\r\n\r\n    video {\r\n        width: 100%;\r\n        height: 100%;\r\n        object-fit: cover;\r\n    }\r\n\r\n    .scan-frame {\r\n        position: absolute;\r\n        width: 240px;\r\n        height: 240px;\r\n        border: 3px solid #00ff88;\r\n        border-radius: 12px;\r\n        top: 50%;\r\n        left: 50%;\r\n        transform: translate(-50%, -50%);\r\n        box-shadow: 0 0 0 9999px rgba(0,0,0,.35);\r\n        pointer-events: none;\r\n    }\r\n</style>\r\n\r\n");
        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "style", "display:flex; flex-direction:column; align-items:center; padding:16px");
        __builder.AddMarkupContent(3, "<h3>Scan QR Code</h3>\r\n\r\n    ");
        // The script finds this element by the id "video", so the id must stay unique on the page.
        __builder.AddMarkupContent(4, "<div class=\"scanner-box\"><video id=\"video\" playsinline></video>\r\n        <div class=\"scan-frame\"></div></div>\r\n\r\n    ");
        __builder.OpenComponent<Radzen.Blazor.RadzenButton>(5);
        __builder.AddComponentParameter(6, "Text", "Close");
        __builder.AddComponentParameter(7, "Style", "margin-top:12px");
        __builder.AddComponentParameter(8, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Close)));
        __builder.CloseComponent();
        __builder.CloseElement();
        // This loads the jsQR library, which defines the global jsQR function that the scan loop
        // calls.
        __builder.AddMarkupContent(9, "\r\n\r\n\r\n\r\n\r\n<script src=\"https://cdn.jsdelivr.net/npm/jsqr/dist/jsQR.js\"></script>\r\n\r\n");
        // For a 1280x720 stream the loop crops a square of min(1280,720)*0.6 = 432 px at
        // sx=(1280-432)/2=424 and sy=(720-432)/2=144, then decodes only that square. The first
        // pass is delayed 1200 ms after play. Misses retry every 250 ms, and frames that lack data
        // retry on the next animation frame. On a hit, the trimmed text is placed unescaped into
        // /equipment-scan/{text}.
        __builder.AddMarkupContent(10, "<script>\r\n    let video, canvas, ctx;\r\n    let scanning = true;\r\n\r\n    window.startLiveQrScanner = async function () {\r\n        scanning = true;\r\n\r\n        video = document.getElementById(\"video\");\r\n\r\n        canvas = document.createElement(\"canvas\");\r\n        ctx = canvas.getContext(\"2d\", { willReadFrequently: true });\r\n\r\n        const stream = await navigator.mediaDevices.getUserMedia({\r\n            video: {\r\n                facingMode: \"environment\",\r\n                width: { ideal: 1280 },\r\n                height: { ideal: 720 }\r\n            }\r\n        });\r\n\r\n        video.srcObject = stream;\r\n        await video.play();\r\n\r\n        // 🔴 IMPORTANT: wait for autofocus\r\n        setTimeout(scanLoop, 1200);\r\n    };\r\n\r\n    function scanLoop() {\r\n        if (!scanning) return;\r\n\r\n        if (video.readyState !== video.HAVE_ENOUGH_DATA) {\r\n            requestAnimationFrame(scanLoop);\r\n            return;\r\n        }\r\n\r\n        const vw = video.videoWidth;\r\n        const vh = video.videoHeight;\r\n\r\n        // ✅ scan CENTER only\r\n        const scanSize = Math.min(vw, vh) * 0.6;\r\n        const sx = (vw - scanSize) / 2;\r\n        const sy = (vh - scanSize) / 2;\r\n\r\n        canvas.width = scanSize;\r\n        canvas.height = scanSize;\r\n\r\n        ctx.drawImage(video, sx, sy, scanSize, scanSize, 0, 0, scanSize, scanSize);\r\n\r\n        const imageData = ctx.getImageData(0, 0, scanSize, scanSize);\r\n\r\n        const code = jsQR(imageData.data, scanSize, scanSize, {\r\n            inversionAttempts: \"attemptBoth\"\r\n        });\r\n\r\n        if (code && code.data) {\r\n            scanning = false;\r\n            stopCamera();\r\n\r\n            const equipmentNo = code.data.trim();\r\n\r\n           window.location.href = `/equipment-scan/${equipmentNo}`;\r\n\r\n           \r\n            return;\r\n        }\r\n\r\n        // ✅ throttle scan (VERY IMPORTANT)\r\n        setTimeout(scanLoop, 250);\r\n    }\r\n\r\n    // the dialog closed without a scan: end the loop and the camera\r\n    window.stopLiveQrScanner = function () {\r\n        scanning = false;\r\n        stopCamera();\r\n    };\r\n\r\n    function stopCamera() {\r\n        if (video?.srcObject) {\r\n            video.srcObject.getTracks().forEach(t => t.stop());\r\n        }\r\n    }\r\n</script>");
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Starting only on the first render means the video element already exists and no second
        // stream is opened by later renders. If camera access is refused, the rejected promise
        // surfaces here as a JSException.
        if (firstRender)
        {
            await JS.InvokeVoidAsync("startLiveQrScanner");
        }
    }
    void Close()
    {
        DialogService.Close();
    }

    // Closed by its button or the title's X: the camera and the scan loop stop with the dialog
    public async ValueTask DisposeAsync()
    {
        // This clears the scanning flag so pending timeouts return early. stopCamera stops the
        // tracks only when video.srcObject is set, so it does nothing if no stream was ever
        // attached.
        await JS.InvokeVoidAsync("stopLiveQrScanner");
    }

    
}
