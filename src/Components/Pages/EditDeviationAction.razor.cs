/*
 * Backs an edit dialog for one deviation action. OnInitializedAsync loads the record by Id into
 * deviationAction, which the upload handler and FormSubmit then share, so both rely on it having
 * been loaded. Saving closes the dialog with the edited record as its result, while cancel closes
 * it with null, so the caller can tell the two apart. A failed save keeps the dialog open and sets
 * errorVisible.
 */
using BriviTro.Components.Layout;
using BriviTro.Models.AOL_Deviation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/edit-deviation-action")]
    public partial class EditDeviationAction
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
        public AOL_DeviationService AOL_DeviationService { get; set; }

        [Parameter]
        public int Id { get; set; }
        
        /// <summary>
        /// Runs once when the component initializes; the object fetched here is modified in place
        /// by the handlers below.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            deviationAction = await AOL_DeviationService.GetDeviationActionById(Id);
        }

        [Inject]
        protected SecurityService Security { get; set; }

        protected bool errorVisible;
        protected DeviationAction deviationAction;

        protected async Task FormSubmit()
        {
            // Any exception from the update is caught and only surfaced through errorVisible, so
            // the dialog does not close.
            try
            {
                await AOL_DeviationService.UpdateDeviationAction(Id, deviationAction);
                DialogService.Close(deviationAction);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }
        List<string> status = new List<string>
{
    "Closed"
};
        async Task OnFileChange(UploadChangeEventArgs args)
        {
            // Only the first selected file is used; with no file the record is left untouched.
            var file = args.Files.FirstOrDefault();
            if (file != null)
            {
                using var ms = new MemoryStream();
                const long maxFileSize = 50L * 1024 * 1024; // 50 MB
                // The read throws once more than 50 MB (52,428,800 bytes) arrives; nothing here
                // catches it, so the attachment fields keep their previous values.
                await file.OpenReadStream(maxFileSize).CopyToAsync(ms);
                deviationAction.AttachmentFile = ms.ToArray();
                deviationAction.AttachmentFileName = file.Name;
            }
        }
        void OnProgress(UploadProgressArgs args)
        {
           
        }
    }
}
