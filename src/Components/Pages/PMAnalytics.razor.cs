/*
 * Loads every equipment record and every checklist execution once, when the page initialises, and
 * reduces them to eight counters that the markup shows. The equipment counters use the due and
 * completed dates that EquipmentMasterDetails.GetAllDueDates and GetAllCompletedDates return. The
 * execution counters match the approval status text. The loading overlay is hidden only after both
 * loads have finished.
 */
using BriviTro.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/pm-analytics")]
    public partial class PMAnalytics
    {
        /// <summary>
        /// All eight counters stay zero until OnInitializedAsync fills them.
        /// </summary>
        private int PMDue;
        private int CalibrationDue;
        private int Overdue;
        private int PMCompleted;
        private int CalibrationCompleted;
        private int PendingExecutions;
        private int ApprovedExecutions;
        private int RejectedExecutions;

        [Inject]
        public LANRAVEX_EQUIPMENT_MASTERService LANRAVEX_EQUIPMENT_MASTERService { get; set; }

        [Inject]
        public AOL_MASTER_CHECKLISTService AOL_MASTER_CHECKLISTService { get; set; }

        [Inject]
        private LoadingService LoadingService { get; set; }

        // All equipment, counted by the rules of the equipment lists' dueType filters (/equipment-master-details?dueType=pmdue,
        // calibrationdue, overdue, completedpm, completedcalibration); executions by the statuses the PM checklist pages write.
        // The dashboard's PM/Calibration tile shows the "Please wait" overlay before it comes here: hidden once loaded.
        protected override async Task OnInitializedAsync()
        {
            // Read once so that all five equipment counts use the same day as cutoff.
            DateTime today = DateTime.Today;
            var equipmentMasters = (await LANRAVEX_EQUIPMENT_MASTERService.GetEquipmentMasters(new Radzen.Query())).ToList();

            // A null PmorCalibrationRequired compares as not true, so that item is skipped. An
            // item with several past due dates still counts once, because Any stops at the first
            // match.
            PMDue = equipmentMasters.Count(x =>
                x.PmorCalibrationRequired?.Equals("PM", StringComparison.OrdinalIgnoreCase) == true &&
                EquipmentMasterDetails.GetAllDueDates(x).Any(d => d <= today));
            CalibrationDue = equipmentMasters.Count(x =>
                x.PmorCalibrationRequired?.Equals("Calibration", StringComparison.OrdinalIgnoreCase) == true &&
                EquipmentMasterDetails.GetAllDueDates(x).Any(d => d <= today));
            // No PM/Calibration filter, and the comparison is strict: an item due today counts in
            // PMDue or CalibrationDue but not here, while one due yesterday counts in both.
            Overdue = equipmentMasters.Count(x =>
                EquipmentMasterDetails.GetAllDueDates(x).Any(d => d < today));
            // The 30-day window is inclusive: a completion exactly 30 days ago counts, one 31 days
            // ago does not.
            PMCompleted = equipmentMasters.Count(x =>
                x.PmorCalibrationRequired?.Equals("PM", StringComparison.OrdinalIgnoreCase) == true &&
                EquipmentMasterDetails.GetAllCompletedDates(x).Any(d => d >= today.AddDays(-30)));
            CalibrationCompleted = equipmentMasters.Count(x =>
                x.PmorCalibrationRequired?.Equals("Calibration", StringComparison.OrdinalIgnoreCase) == true &&
                EquipmentMasterDetails.GetAllCompletedDates(x).Any(d => d >= today.AddDays(-30)));

            var executions = (await AOL_MASTER_CHECKLISTService.GetChecklistExecutions()).ToList();
            // These are exact, case-sensitive matches; any other status value is counted nowhere.
            PendingExecutions = executions.Count(x => x.ApprovalStatus == "Pending");
            ApprovedExecutions = executions.Count(x => x.ApprovalStatus == "Approved");
            RejectedExecutions = executions.Count(x => x.ApprovalStatus == "Rejected");

            LoadingService.Hide();
        }
    }
}
