/*
 * Returns the stored document of one certificate on an authenticated GET, looked up by id. A
 * missing certificate or one without Document bytes gives 404. Only PDFs and raster images open
 * inline; text, audio and video download, unlike the equipment file endpoint.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Net.Http.Headers;

namespace BriviTro.Controllers
{
    [Authorize]
    public class CertificateFileController : Controller
    {
        private readonly LANRAVEX_CertificateService service;

        public CertificateFileController(LANRAVEX_CertificateService service)
        {
            this.service = service;
        }

        [HttpGet("/api/upload/certificate-file/{id}")]
        public async Task<IActionResult> GetCertificateFile(int id)
        {
            var certificate = await service.GetCertificateById(id);
            if (certificate?.Document == null)
                return NotFound();

            // The content type is taken from the extension of DocumentName, with a generic binary
            // fallback when it is unknown.
            if (!new FileExtensionContentTypeProvider().TryGetContentType(certificate.DocumentName ?? "", out var contentType))
                contentType = "application/octet-stream";

            // inline: the page opens it in a new tab to view (and print); other types are downloaded
            var inline = contentType == "application/pdf"
                || (contentType.StartsWith("image/") && contentType != "image/svg+xml");
            var disposition = new ContentDispositionHeaderValue(inline ? "inline" : "attachment");
            Response.Headers["X-Content-Type-Options"] = "nosniff";
            // SetHttpFileName writes both filename and the encoded filename* parameter, so
            // non-ASCII names survive. Without a stored name the file is called "certificate".
            disposition.SetHttpFileName(certificate.DocumentName ?? "certificate");
            Response.Headers.ContentDisposition = disposition.ToString();
            return File(certificate.Document, contentType);
        }
    }
}
