/*
 * Backs a dialog for adding a project document. Initialization builds a ProjectDocument filed
 * under project "Others", stamped with the current user's name and local time. A file upload fills
 * its bytes and name, and submit saves it through AOL_ProjectService. The dialog then closes with
 * the saved document, or with null on cancel.
 */
using BriviTro.Data;
using BriviTro.Models.AOL_Project;
using DocumentFormat.OpenXml.Office2010.Drawing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/add-project-document")]
    public partial class AddProjectDocument
    {
        [Inject]
        protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected TooltipService TooltipService { get; set; }

        [Inject]
        protected ContextMenuService ContextMenuService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        [Inject]
        public AOL_ProjectService AOL_ProjectService { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // The document must exist before the form renders, since the form, FormSubmit and
            // OnFileChange all write into this instance.
            projectDocument = new ProjectDocument();
            projectDocument.ProjectId = "Others";
            projectDocument.UploadedBy = Security.User?.Name;
            projectDocument.UploadedAt = DateTime.Now;
        }

        [Inject]
        protected SecurityService Security { get; set; }

        protected bool errorVisible;
        protected ProjectDocument projectDocument;

        /// <summary>
        /// Fixed choices offered by the form for the document type.
        /// </summary>
        private List<string> documentTypes = new List<string>()
        {
           "CHECKLIST", "SOP", "URS", "FAT", "SAT", "DRAWING", "QUOTATION", "VENDOR", "INSTALLATION", "VALIDATION", "COMMISSIONING","OTHERS"
        };

        private List<string> statusList = new List<string>()
        {
           "Not Started", "In Progress", "Completed", "Delayed"
        };


        protected async Task FormSubmit()
        {
            try
            {
               

                // The user name is read again at submit time and is null when there is no current
                // user.
                projectDocument.UploadedBy = Security.User?.Name;
                await AOL_ProjectService.CreateProjectDocument(projectDocument);
                // This line is reached only if the create call did not throw, so the caller
                // receives the document only after a successful save.
                DialogService.Close(projectDocument);
            }
            catch (Exception)
            {
                // The exception is not rethrown, so the dialog stays open and the markup can show
                // an error through this flag.
                errorVisible = true;
            }
        }
        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null lets the caller tell a cancel apart from a saved document.
            DialogService.Close(null);
        }


        private async Task OnFileChange(UploadChangeEventArgs args)
        {
            // Only the first selected file is used.
            var file = args.Files.FirstOrDefault();
            if (file != null)
            {
                using (var memoryStream = new MemoryStream())
                {
                    // The limit is 52428800 bytes, which is 50 × 1024 × 1024, or 50 MiB. The whole
                    // file is buffered in memory.
                    await file.OpenReadStream(maxAllowedSize: 52428800).CopyToAsync(memoryStream);
                    // A later upload replaces the bytes and name of an earlier one.
                    projectDocument.Document = memoryStream.ToArray();
                    projectDocument.DocumentName = file.Name;
                }
            }
        }

        private void OnProgress(UploadProgressArgs args)
        {
        }

    }
}
