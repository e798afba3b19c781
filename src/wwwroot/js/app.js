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
