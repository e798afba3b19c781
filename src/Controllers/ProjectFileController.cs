/*
 * Answers an authenticated GET with a project document's bytes, or with 404 when the document or
 * its bytes are missing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace BriviTro.Controllers
{
    // Download for ProjectDocuments: the stored file under its own name.
    [Authorize]
    public class ProjectFileController : Controller
    {
        private readonly AOL_ProjectService service;

        public ProjectFileController(AOL_ProjectService service)
        {
            this.service = service;
        }

        /// <summary>
        /// Because of the :int constraint, a non-numeric id never reaches this action.
        /// </summary>
        [HttpGet("/api/upload/project-file/{id:int}")]
        public async Task<IActionResult> GetProjectFile(int id)
        {
            var document = await service.GetProjectDocumentById(id);

            if (document?.Document == null)
            {
                return NotFound();
            }

            // Passing a name makes File send an attachment disposition, so the browser always
            // downloads it.
            return File(document.Document, "application/octet-stream", document.DocumentName);
        }
    }
}
