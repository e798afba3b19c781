/*
 * Serves the stored bytes of one equipment master record on an authenticated GET. The record is
 * found by id through the equipment master service, and a record without FileData gives 404. The
 * content type is inferred from the stored file name, and the Content-Disposition is chosen from
 * that type.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Net.Http.Headers;

namespace BriviTro.Controllers
{
    [Authorize]
    public class EquipmentFileController : Controller
    {
        private readonly LANRAVEX_EQUIPMENT_MASTERService service;

        public EquipmentFileController(LANRAVEX_EQUIPMENT_MASTERService service)
        {
            this.service = service;
        }

        [HttpGet("/api/upload/file/{id}")]
        public async Task<IActionResult> GetEquipmentFile(int id)
        {
            var equipmentMaster = await service.GetEquipmentMasterById(id);
            if (equipmentMaster?.FileData == null)
                return NotFound();

            // The type comes only from the extension of FileName. A missing or unknown extension
            // falls back to a generic binary type, and that type is always sent as an attachment.
            if (!new FileExtensionContentTypeProvider().TryGetContentType(equipmentMaster.FileName ?? "", out var contentType))
                contentType = "application/octet-stream";

            // inline for viewable types: the equipment lists open it in a new tab to view
            var inline = contentType == "application/pdf" || contentType == "text/plain"
                || (contentType.StartsWith("image/") && contentType != "image/svg+xml")
                || contentType.StartsWith("video/") || contentType.StartsWith("audio/");
            // SVG is left out of the inline images because it can carry script. nosniff then stops
            // the browser from guessing a different type from the bytes.
            var disposition = new ContentDispositionHeaderValue(inline ? "inline" : "attachment");
            Response.Headers["X-Content-Type-Options"] = "nosniff";
            disposition.SetHttpFileName(equipmentMaster.FileName ?? "file");
            Response.Headers.ContentDisposition = disposition.ToString();
            return File(equipmentMaster.FileData, contentType);
        }
    }
}
