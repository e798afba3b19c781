/*
 * Backs a dialog form that records one UPS daily checklist entry. It creates and seeds a new
 * record when the component initializes and offers fixed option lists for the form's choices. On
 * submit it hands the record to the checklist service and closes the dialog with that record, or
 * sets an error flag if the call throws; cancel closes with null instead.
 */
using BriviTro.Data;
using BriviTro.Models;
using BriviTro.Models.LANRAVEX_Checklist2;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Radzen;
using Microsoft.AspNetCore.Hosting;
using Radzen.Blazor;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.SignalR;

namespace BriviTro.Components.Pages
{
    public partial class AddUpsDailyChecklist
    {
        /// <summary>
        /// Set to true only when the create call throws; nothing in this class sets it back to
        /// false.
        /// </summary>
        protected bool errorVisible;
        protected BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist upsDailyChecklist;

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
        public LANRAVEX_Checklist2Service LANRAVEX_Checklist2Service { get; set; }

        /// <summary>
        /// Fixed choices for the form's selectable fields; these lists are not loaded from the
        /// service.
        /// </summary>
        protected List<string> upstype = new List<string>() { "Normal", "Abnormal" };

        protected List<string> upslocation = new List<string>() { "C Block Basement", "E Block Ground Floor", "E Block Second Floor" };

        protected List<string> idno = new List<string>() { "AUR/ENG/UPS/001-C Block - 250 KVA", "AUR/ENG/UPS/002-C Block - 250 KVA", "AUR/ENG/UPS/003-E Block 2nd Floor - 100 KVA", "AUR/ENG/UPS/004-E Block GF - 80 KVA" };

        protected List<string> con = new List<string>() { "ON", "OFF" };

        protected List<string> capacity = new List<string>() { "250", "100", "80" };

        protected List<string> withinlimit = new List<string>() { "Within Limit", "Not Within Limit" };

        protected List<string> panelmode = new List<string>() { "Auto", "Manual" };

        protected List<string> leakagestatus = new List<string>() { "No Leakage", "Found Leakage" };

        protected List<string> condition = new List<string>() { "Found Ok", "Found Not Ok" };

        protected override async Task OnInitializedAsync()
        {
            upsDailyChecklist = new BriviTro.Models.LANRAVEX_Checklist2.UpsDailyChecklist();
            // DoneDatetime keeps the clock time while ChecklistDate is today at midnight, so a
            // form opened at 14:30 gets 14:30 and 00:00 on the same day.
            upsDailyChecklist.DoneDatetime = DateTime.Now;
            upsDailyChecklist.ChecklistDate = DateTime.Today;
            // Every new entry starts as "Pending".
            upsDailyChecklist.ApproveStatus = "Pending";
        }

        [Inject]
        protected SecurityService Security { get; set; }
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                // Awaited before closing, so the dialog closes only after the create call returns
                // without throwing.
                await LANRAVEX_Checklist2Service.CreateUpsDailyChecklist(upsDailyChecklist);
                DialogService.Close(upsDailyChecklist);
            }
            catch (System.Exception)
            {
                errorVisible = true;
            }
        }

        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the caller tell a cancel apart from a saved record.
            DialogService.Close(null);
        }
    }
}
