/*
 * A signed-in user picks one file on this page, sends it to PRPOUploadService.ProcessExcel, and
 * follows its progress. The component builds its markup by hand in BuildRenderTree and
 * BuildCardContent. Choosing a file through InputFile stores it in file and enables the button.
 * Clicking the button runs UploadFile, which awaits the service with UpdateProgress as the
 * progress callback and reports success or failure through NotificationService. The fields file,
 * isFileSelected, isUploading and progress are the state that every render reads.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Radzen;
using Radzen.Blazor;
using BriviTro.Services;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/uploadprpo")]
    public class UploadPRPO : ComponentBase
    {
        /// <summary>
        /// Stays null until the first OnFileSelected call, so the selected-file line is not
        /// rendered before then.
        /// </summary>
        private IBrowserFile? file;
        private bool isFileSelected;
        private bool isUploading;
        private int progress;

        [Inject] protected IJSRuntime JSRuntime { get; set; }
        [Inject] protected NavigationManager NavigationManager { get; set; }
        [Inject] protected DialogService DialogService { get; set; }
        [Inject] protected TooltipService TooltipService { get; set; }
        [Inject] protected ContextMenuService ContextMenuService { get; set; }
        [Inject] protected NotificationService NotificationService { get; set; }
        [Inject] protected SecurityService Security { get; set; }

        // Inject your PR PO Upload Service
        [Inject] private PRPOUploadService UploadService { get; set; }

        /// <summary>
        /// Sequence numbers must stay fixed for each position so Blazor can diff renders, and
        /// BuildCardContent continues the numbering from 7.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Upload PR/PO")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");

            builder.OpenComponent<RadzenCard>(4);
            builder.AddComponentParameter(5, "Style", "max-width:800px;margin:auto;margin-top:40px;padding:25px");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildCardContent);
            builder.CloseComponent();
        }

        private void BuildCardContent(RenderTreeBuilder card)
        {
            card.OpenComponent<RadzenText>(7);
            card.AddComponentParameter(8, "Text", "Upload PR/PO (Excel)");
            card.AddComponentParameter(9, "TextStyle", TextStyle.H5);
            card.CloseComponent();
            card.AddMarkupContent(10, "\r\n\r\n    \r\n    ");

            card.OpenElement(11, "div");
            card.AddAttribute(12, "style", "margin-top:20px");
            card.OpenComponent<InputFile>(13);
            card.AddComponentParameter(14, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnFileSelected));
            card.CloseComponent();
            card.CloseElement();

            // Only after a file has been chosen does the card show its name.
            if (file != null)
            {
                card.OpenElement(15, "div");
                card.AddAttribute(16, "style", "margin-top:10px");
                card.AddMarkupContent(17, "<b>Selected File:</b> ");
                card.AddContent(18, file.Name);
                card.CloseElement();
            }

            card.OpenElement(19, "div");
            card.AddAttribute(20, "style", "margin-top:20px");
            card.OpenComponent<RadzenButton>(21);
            card.AddComponentParameter(22, "Text", "Upload & Update");
            card.AddComponentParameter(23, "Icon", "upload");
            card.AddComponentParameter(24, "ButtonStyle", ButtonStyle.Primary);
            card.AddComponentParameter(25, "Style", "width:100%");
            card.AddComponentParameter(26, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(UploadFile)));
            // With no file chosen, !isFileSelected disables the button. During an upload,
            // isUploading disables it, so a second click cannot start another ProcessExcel call.
            card.AddComponentParameter(27, "Disabled", !isFileSelected || isUploading);
            card.CloseComponent();
            card.CloseElement();
            card.AddMarkupContent(28, "\r\n\r\n    \r\n    ");

            card.OpenElement(29, "div");
            card.AddAttribute(30, "style", "margin-top:20px");
            card.OpenComponent<RadzenProgressBar>(31);
            card.AddComponentParameter(32, "Value", (double)progress);
            card.AddComponentParameter(33, "ShowValue", true);
            card.AddComponentParameter(34, "Style", "height:20px");
            // The bar appears only while isUploading is true, so it hides once the finally block
            // clears that flag, even when it has reached 100.
            card.AddComponentParameter(35, "Visible", isUploading);
            card.CloseComponent();
            card.CloseElement();
        }

        private void OnFileSelected(InputFileChangeEventArgs e)
        {
            // A new selection replaces the previous file, and isFileSelected is never set back to
            // false.
            file = e.File;
            isFileSelected = true;
            NotificationService.Notify(NotificationSeverity.Info, "File Selected", file.Name);
        }

        private async Task UploadFile()
        {
            if (file == null)
                return;

            try
            {
                // The flags change before the first await, so the render that follows the
                // handler's synchronous part already disables the button and shows the bar at 10.
                isUploading = true;
                progress = 10;

                // The service reports intermediate values through UpdateProgress while this await
                // is pending.
                await UploadService.ProcessExcel(file, UpdateProgress);

                progress = 100;
                NotificationService.Notify(NotificationSeverity.Success, "Upload Completed", "Excel data successfully uploaded & synced.");
            }
            catch (Exception ex)
            {
                // Any exception from the service ends up here and its message is shown as is,
                // while progress keeps the last value the service reported.
                NotificationService.Notify(NotificationSeverity.Error, "Error", ex.Message);
            }
            finally
            {
                // Runs on both success and failure, so the button is enabled again and the bar is
                // hidden in either case.
                isUploading = false;
            }
        }

        private void UpdateProgress(int value)
        {
            progress = value;
            // Progress callbacks arrive in the middle of the awaited call, so this forces a
            // re-render to move the bar before UploadFile finishes.
            StateHasChanged();
        }
    }
}
