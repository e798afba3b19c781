/*
 * Blazor page that edits one change control action inside a Radzen dialog, and only authorized
 * users can reach it. On initialization it loads the record by Id through AOLCCFService, and the
 * form edits that instance in place. Submitting saves the record through the service and closes
 * the dialog with it, while cancelling closes with null. A chosen upload is copied into the
 * record's attachment fields and is saved only on submit. The string lists supply fixed choices
 * for the record's fields.
 */
using BriviTro.Models.AOLCCF;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/edit-change-control-action")]
    public partial class EditChangeControlAction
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
        public AOLCCFService AOLCCFService { get; set; }

        [Parameter]
        public int Id { get; set; }
        protected bool errorVisible;
        protected ChangeControlAction changeControlAction;

        protected override async Task OnInitializedAsync()
        {
            // The record is fetched once, so changeControlAction stays null until this await
            // completes.
            changeControlAction = await AOLCCFService.GetChangeControlActionById(Id);
        }
        [Inject]
        protected SecurityService Security { get; set; }
        protected async Task FormSubmit()
        {
            try
            {
                // Close runs only after the update returns, so the caller receives the edited
                // record only when the save succeeded.
                await AOLCCFService.UpdateChangeControlAction(Id, changeControlAction);
                DialogService.Close(changeControlAction);
            }
            catch (Exception)
            {
                // Any exception is caught here and only sets errorVisible, so the dialog stays
                // open and the same edits can be submitted again.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result tells the caller that nothing was saved.
            DialogService.Close(null);
        }

        private async Task OnFileChange(UploadChangeEventArgs args)
        {
            // Only the first selected file is used, and when there is none the record is left
            // unchanged.
            var file = args.Files.FirstOrDefault();
            if (file != null)
            {
                using (var memoryStream = new MemoryStream())
                {
                    // 52428800 is 50 × 1024 × 1024 bytes, and a larger file makes the read fail.
                    await file.OpenReadStream(52428800).CopyToAsync(memoryStream); // 50MB limit
                    // The whole file is buffered in memory and replaces any earlier attachment on
                    // the record.
                    changeControlAction.AttachmentFile = memoryStream.ToArray();
                    changeControlAction.AttachmentFileName = file.Name;
                }
            }
        }
        private void OnProgress(UploadProgressArgs args)
        {

        }
        List<string> level = new List<string>
        {
            "Major",
            "Minor",
        };
        List<string> dept = new List<string>
        {
            "Civil",
            "Mechanical",
            "Electrical",
            "Instrumentation",
            "HVAC",
            "Lab Furniture",
            "Utility",
            "Safety",
            "Others"
        };
        List<string> related = new List<string>
        {
            "SOP",
            "Farmet",
            "Process",
            "BMR/MFR",
            "Specification",
            "STP",
            "Equipment/Instrument",
            "Validation",
            "Qualification",
            "CSV",
            "Software",
            "Utility",
            "Facility/Layout",
            "Vendor",
            "RDS",
            "Others"
        };

        List<string> status = new List<string>
        {
            "Rejected",
            "In Progress",
            "Hold",
            "Completed"
        };
        List<string> cate = new List<string>
        {
            "Permenent",
            "Temporary"
        };
    }
}
