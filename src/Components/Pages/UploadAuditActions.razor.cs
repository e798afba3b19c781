/*
 * Lets the user pick one Excel file and passes it to AuditUploadService.ProcessExcel, showing
 * progress and a notification on success or failure. Selecting a file only stores it, and
 * UploadFile must run afterwards; it returns at once if nothing was picked. The service reports
 * progress through the UpdateProgress callback, which sets the value and re-renders the component.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Threading.Tasks;
using System.IO;
using ClosedXML.Excel;

namespace BriviTro.Components.Pages
{
    public partial class UploadAuditActions
    {
        [Inject]
        private AuditUploadService UploadService { get; set; }

        private IBrowserFile? file = null;
        private bool isFileSelected = false;
        private bool isUploading = false;
        private int progress = 0;

        private void OnFileSelected(InputFileChangeEventArgs e)
        {
            file = e.File;
            isFileSelected = true;

            NotificationService.Notify(
                NotificationSeverity.Info,
                "File Selected",
                file.Name
            );
        }

        private async Task UploadFile()
        {
            if (file == null) return;

            try
            {
                isUploading = true;
                // Progress starts at 10 before the service runs, and it is set to 100 only after
                // the service finishes without throwing.
                progress = 10;

                await UploadService.ProcessExcel(file, UpdateProgress);

                progress = 100;

                NotificationService.Notify(
                    NotificationSeverity.Success,
                    "Upload Completed",
                    "Excel data successfully uploaded & synced."
                );
            }
            catch (Exception ex)
            {
                NotificationService.Notify(
                    NotificationSeverity.Error,
                    "Error",
                    ex.Message
                );
            }
            finally
            {
                // This runs on both success and failure, so the uploading flag is always cleared,
                // while progress keeps its last value.
                isUploading = false;
            }
        }

        private void UpdateProgress(int value)
        {
            progress = value;
            StateHasChanged();
        }
    }
}
