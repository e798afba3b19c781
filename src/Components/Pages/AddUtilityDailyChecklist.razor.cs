/*
 * Backs a Blazor dialog that creates one utility daily checklist record. On initialization it
 * builds a new record marked "Pending" and stamped with the current local time. On submit it hands
 * the record to the checklist service and closes the dialog with that record as the result. A
 * failed save instead sets an error flag and leaves the dialog open, and cancelling closes the
 * dialog with a null result. Three fixed string lists hold section, equipment and parameter
 * labels.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System.Collections.Generic;
using System.Threading.Tasks;
using BriviTro.Models.LANRAVEX_Checklist3;

namespace BriviTro.Components.Pages
{
    [Authorize]
    public partial class AddUtilityDailyChecklist
    {
        /// <summary>
        /// Nineteen section labels, kept in the order listed.
        /// </summary>
        private List<string> sectionNames = new List<string>
        {
            "NITROGEN GENERATOR",
            "PUMP ROOM",
            "FUME HOOD WATER CIRCULATION SYSTEM",
            "CENTRALIZED VACUUM PUMP",
            "CHILLERS",
            "EVAPORATOR WATER CIRCULATION PUMP",
            "COOLING TOWER WATER CIRCULATION PUMP",
            "EXHAUST BLOWER",
            "ICE MACHINES STATUS",
            "PROTEIN SCIENCE",
            "CELL CULTURE 1",
            "CELL CULTURE 3",
            "CELL CULTURE 6",
            "LYOPHILIZER STATUS",
            "CIS STORES",
            "CYLINDER PRESSURE 60 BAR",
            "QC LAB DAILY TEMPERATURE CHECKLIST",
            "E-BLOCK DAILY TEMPERATURE & RH CHECKLIST",
            "AIR DRYER & FILTER",
         };

        /// <summary>
        /// Thirty-five equipment labels, kept in the order listed.
        /// </summary>
        private List<string> equipmentNames = new List<string>
        {
            "Centralised (LANRAVEX)",
            "Raw Water Pump",
            "Soft Water Pump",
            "ETP Water Pump",
            "A & B Block Fume Hood Circulation Pump",
            "Pump 1",
            "Pump 2",   
            "Pump 3",
            "Pump 4",
            "Chiller No 1 (B-Block)",
            "Chiller No 2 (B-Block)",
            "Chiller No 3 Water Cooled",
            "Chiller No 4 (E-Block)",
            "Ice Machine 1",
            "Ice Machine 2",
            "Ice Machine 3",
            "Orbital Shaker Orbitex",
            "Orbital Shaker Lab Tech",
            "Room Temperature",
            "Deep Freezer",
            "Refrigerator",
            "CO2 Incubator",
            "CO2 Cylinder Pressure",
            "Lyophilizer 1",
            "Lyophilizer 2",
            "Fire Hydrant Sump",
            "Fire Hydrant Bladder",
            "Main Gate Sump",
            "Portable Water Sump",
            "QC Store",
            "Humidity Chamber",
            "Cooling Chamber",
            "ARD Air Line",
            "DMPK-02 Air Line",
            "Terrace Air Dryer",
        };

        /// <summary>
        /// Twelve parameter labels, ending with a free-text "Remarks" entry.
        /// </summary>
        private List<string> parameterList = new List<string>
        {
            "ON/OFF",
            "Auto/Manual",
            "Working Hours",
            "Pressure",
            "Temperature",
            "Humidity",
            "Water Level",
            "Alarm Status",
            "RPM",
            "Level",
            "Status",
            "Remarks"
        };

        /// <summary>
        /// Set only in the catch of FormSubmit and never cleared here, so once set it stays true
        /// for the life of the component.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// Null until OnInitializedAsync assigns it, so anything reading it before initialization
        /// sees null.
        /// </summary>
        protected UtilityDailyChecklist utilityDailyChecklist;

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
        public LANRAVEX_Checklist3Service LANRAVEX_Checklist3Service { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // A fresh instance is created on each initialization, so no values carry over between
            // dialog openings.
            utilityDailyChecklist = new UtilityDailyChecklist();
            utilityDailyChecklist.Status = "Pending";
            // Each timestamp comes from its own DateTime.Now call in local time, so the three
            // fields can differ by a few ticks.
            utilityDailyChecklist.EntryDate = DateTime.Now;
            utilityDailyChecklist.EntryDateTime = DateTime.Now;
            utilityDailyChecklist.CreatedDate = DateTime.Now;
        }
        [Inject]
        protected SecurityService Security { get; set; }

        protected async Task FormSubmit()
        {
            try
            {
                // Awaited so that the dialog closes only after the create call finishes; if the
                // call throws, the close below is skipped.
                await LANRAVEX_Checklist3Service.CreateUtilityDailyChecklist(utilityDailyChecklist);
                DialogService.Close(utilityDailyChecklist);
            }
            catch (System.Exception)
            {
                // The exception is discarded, so its message and type are lost and only the flag
                // records the failure.
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result lets the opener tell a cancel apart from a successful save, which
            // returns the record.
            DialogService.Close(null);
        }
    }
}
