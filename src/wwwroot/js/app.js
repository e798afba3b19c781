// Browser helpers the Blazor pages call through IJSRuntime.

function saveBlob(fileName, blob) {
    const url = URL.createObjectURL(blob);
    const link = document.createElement('a');
    link.href = url;
    link.download = fileName;
    document.body.appendChild(link);
    link.click();
    link.remove();
    setTimeout(() => URL.revokeObjectURL(url), 1000);
}

function base64ToBytes(base64) {
    const binary = atob(base64);
    const bytes = new Uint8Array(binary.length);
    for (let i = 0; i < binary.length; i++) bytes[i] = binary.charCodeAt(i);
    return bytes;
}

// data: bytes (byte[] arrives as Uint8Array) or base64 text
window.downloadFile = (fileName, contentType, data) =>
    saveBlob(fileName, new Blob([typeof data === 'string' ? base64ToBytes(data) : data], { type: contentType }));

window.downloadFileFromBase64 = (fileName, base64) =>
    saveBlob(fileName, new Blob([base64ToBytes(base64)], { type: 'application/octet-stream' }));

window.downloadFileFromBytes = (fileName, base64, contentType) =>
    saveBlob(fileName, new Blob([base64ToBytes(base64)], { type: contentType }));

window.getLiveLocation = () => new Promise((resolve, reject) => {
    if (!navigator.geolocation) { reject('Geolocation is not available'); return; }
    navigator.geolocation.getCurrentPosition(
        p => resolve({ latitude: p.coords.latitude, longitude: p.coords.longitude }),
        e => reject(e.message),
        { enableHighAccuracy: true, timeout: 10000 });
});

// QR code of the QrCodeDialog (RadzenQRCode's svg) saved as {value}.svg
window.downloadQrSvg = (value) => {
    const svg = document.querySelector('.rz-qrcode svg') || document.querySelector('.rz-dialog svg');
    if (!svg) return;
    saveBlob(`${value}.svg`, new Blob([new XMLSerializer().serializeToString(svg)], { type: 'image/svg+xml' }));
};

// Live QR scanner of the EquipmentScanOpen dialog (jsQR from js/jsQR.js): a scanned equipment number opens /equipment-scan/{number}
let qrVideo, qrCanvas, qrCtx;
let qrScanning = true;

window.startLiveQrScanner = async function () {
    qrScanning = true;
    qrVideo = document.getElementById("video");
    qrCanvas = document.createElement("canvas");
    qrCtx = qrCanvas.getContext("2d", { willReadFrequently: true });

    const stream = await navigator.mediaDevices.getUserMedia({
        video: { facingMode: "environment", width: { ideal: 1280 }, height: { ideal: 720 } }
    });

    qrVideo.srcObject = stream;
    await qrVideo.play();

    // wait for autofocus
    setTimeout(qrScanLoop, 1200);
};

function qrScanLoop() {
    if (!qrScanning) return;

    if (qrVideo.readyState !== qrVideo.HAVE_ENOUGH_DATA) {
        requestAnimationFrame(qrScanLoop);
        return;
    }

    // scan the centre only
    const vw = qrVideo.videoWidth;
    const vh = qrVideo.videoHeight;
    const scanSize = Math.min(vw, vh) * 0.6;
    const sx = (vw - scanSize) / 2;
    const sy = (vh - scanSize) / 2;

    qrCanvas.width = scanSize;
    qrCanvas.height = scanSize;
    qrCtx.drawImage(qrVideo, sx, sy, scanSize, scanSize, 0, 0, scanSize, scanSize);

    const imageData = qrCtx.getImageData(0, 0, scanSize, scanSize);
    const code = jsQR(imageData.data, scanSize, scanSize, { inversionAttempts: "attemptBoth" });

    if (code && code.data) {
        qrScanning = false;
        qrStopCamera();
        window.location.href = `/equipment-scan/${code.data.trim()}`;
        return;
    }

    // throttle the scan
    setTimeout(qrScanLoop, 250);
}

// the dialog closed without a scan: end the loop and the camera
window.stopLiveQrScanner = function () {
    qrScanning = false;
    qrStopCamera();
};

function qrStopCamera() {
    if (qrVideo?.srcObject) {
        qrVideo.srcObject.getTracks().forEach(t => t.stop());
    }
}
