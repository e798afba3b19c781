using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Net.Http.Headers;

namespace BriviTro.Controllers
{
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

            if (!new FileExtensionContentTypeProvider().TryGetContentType(equipmentMaster.FileName ?? "", out var contentType))
                contentType = "application/octet-stream";

            // inline: the equipment lists open it in a new tab to view
            var disposition = new ContentDispositionHeaderValue("inline");
            disposition.SetHttpFileName(equipmentMaster.FileName ?? "file");
            Response.Headers.ContentDisposition = disposition.ToString();
            return File(equipmentMaster.FileData, contentType);
        }
    }
}
