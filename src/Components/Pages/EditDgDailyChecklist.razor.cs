/*
 * Edits one daily checklist record, loaded by its log id, inside a dialog. It stamps the review
 * time on load, then either saves the record and closes with it, or closes with null. The
 * dgDailyChecklist field holds that one object from load to submit.
 */
namespace BriviTro.Components.Pages;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BriviTro.Data;
using BriviTro.Models.LANRAVEX_Checklist2;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;

    [Authorize]
    public partial class EditDgDailyChecklist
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
        public LANRAVEX_Checklist2Service AOL_Checklist2Service { get; set; }

        [Parameter]
        public int LogId { get; set; }

        protected override async Task OnInitializedAsync()
        {
            dgDailyChecklist = await AOL_Checklist2Service.GetDgDailyChecklistByLogId(LogId);
            // This is set on every load, so the saved review time is when the dialog opened, not
            // when it was submitted.
            dgDailyChecklist.ReviewedDatetime = DateTime.Now;
        }

        protected bool errorVisible;
        protected DgDailyChecklist dgDailyChecklist;

        [Inject]
        protected SecurityService Security { get; set; }

        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                await AOL_Checklist2Service.UpdateDgDailyChecklist(LogId, dgDailyChecklist);
                // The dialog closes only after the update finishes without throwing, and the
                // edited record goes back to whatever opened it.
                DialogService.Close(dgDailyChecklist);
            }
            catch (Exception)
            {
                // Any failure leaves the dialog open with the edits in place and raises the error
                // flag.
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null lets the opener tell a cancel apart from a saved record.
            DialogService.Close(null);
        }
        /// <summary>
        /// These are the two review outcomes offered as status choices.
        /// </summary>
        List<string> status = new List<string>()
        {
            "Approved",
            "Rejected"
        };
    }
