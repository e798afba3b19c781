/*
 * Edits one equipment master record inside a dialog, building the whole form in code rather than
 * in markup. OnInitializedAsync loads the record by Id and turns its comma-separated Frequency
 * text into SelectedFrequencies. SelectedFrequencies then decides which done/due date pickers
 * BuildCalibration shows. Picking a done date recomputes the matching due date in UpdateDueDate.
 * On submit, FormSubmit either clears the schedule (for a discarded item) or joins the frequencies
 * back into text. It then saves the record, writes an audit entry and closes the dialog with the
 * record as its result.
 */
using BriviTro.Components.Pages;
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using BriviTro.Models.AOL_HistoryCard;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;


namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/edit-equipment-master-details")]
    public class EditEquipmentMasterDetails : ComponentBase
    {




        /// <summary>
        /// Every injected service below is supplied by the framework before OnInitializedAsync
        /// runs, so the methods can use them without null checks.
        /// </summary>
        [Inject] protected IJSRuntime JSRuntime { get; set; }

        [Inject]
        protected NavigationManager NavigationManager { get; set; }
        [Inject] protected DialogService DialogService { get; set; }

        [Inject] protected TooltipService TooltipService { get; set; }

        [Inject] protected ContextMenuService ContextMenuService { get; set; }

        [Inject] protected NotificationService NotificationService { get; set; }

        /// <summary>
        /// Loads the record in OnInitializedAsync and saves it in FormSubmit.
        /// </summary>
        [Inject]
        public LANRAVEX_EQUIPMENT_MASTERService AOL_EQUIPMENT_MASTERService { get; set; }

        /// <summary>
        /// Receives one "Updated" entry after each successful save.
        /// </summary>
        [Inject]
        public Audit_TrailService Audit_TrailService { get; set; }
        [Inject]
        public AOL_HistoryCardService AOL_HistoryCardService { get; set; }

        /// <summary>
        /// Key of the record to load and, in FormSubmit, the key passed to the update call.
        /// </summary>
        [Parameter] public int Id { get; set; }



        /// <summary>
        /// Set only by FormSubmit's catch block; BuildColumn binds it to the danger alert's Visible
        /// attribute, so a failed save shows the message and leaves the dialog open.
        /// </summary>
        protected bool errorVisible;



        /// <summary>
        /// Loaded in OnInitializedAsync. Every field editor's setter lambda writes straight into
        /// this object, so by submit time it already holds the user's edits.
        /// </summary>
        protected BriviTro.Models.AOL_EQUIPMENT_MASTER.EquipmentMaster equipmentMaster;
        /// <summary>
        /// Choices for the PM / Calibration Type drop-down.
        /// </summary>
        List<string> pmCalibrationTypes = new List<string>
{
    "Inhouse", "External", "Inhouse / External",
};

        /// <summary>
        /// Choices for PM / Calibration. Choosing "NA" hides the type and frequency fields in
        /// BuildCalibration.
        /// </summary>
        List<string> type = new List<string>
{
    "PM", "Calibration", "NA",

};
        /// <summary>
        /// Choices for Is Active. FormSubmit compares against the exact text "Discard", so renaming
        /// that entry changes how a save behaves.
        /// </summary>
        List<string> active = new List<string>
{
    "Active", "Discard",
};

        /// <summary>
        /// Choices for the Warranty Type drop-down.
        /// </summary>
        List<string> wtype = new List<string>
{
    "Warranty", "Extended Warranty", "AMC"
};
        /// <summary>
        /// Frequencies currently ticked, shared by the checkbox list, AddScheduleFields and
        /// FormSubmit. Entries must match CalibrationFrequencies and the UpdateDueDate cases
        /// character for character, or no date pickers appear for them.
        /// </summary>
        private List<string> SelectedFrequencies = new List<string>();
        /// <summary>
        /// Choices for the Priority drop-down.
        /// </summary>
        List<string> priorities = new List<string>
{
    "Safety Critical", "Critical", "Non Critical"
};
        /// <summary>
        /// ValueChanged handler of the frequency checkbox list. It takes a copy of the values and
        /// maps null to an empty list, so Contains calls elsewhere never meet null. Because the
        /// callback targets this component, the page re-renders and the schedule pickers appear or
        /// vanish at once.
        /// </summary>
        private void OnFrequencyChanged(IEnumerable<string> values)
        {
            SelectedFrequencies = values?.ToList() ?? new List<string>();
        }
        /// <summary>
        /// Source list for the frequency checkboxes. Each text is also the key that
        /// AddScheduleFields and UpdateDueDate use to pick a done/due field pair.
        /// </summary>
        List<string> CalibrationFrequencies = new List<string>
{
    "7 Days", "15 Days", "1 Month", "2 Months",
    "3 Months", "6 Months", "1 Year"
};
        /// <summary>
        /// Runs once before the form is first shown with data. It loads the record, then derives
        /// the ticked frequencies from it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            equipmentMaster = await AOL_EQUIPMENT_MASTERService.GetEquipmentMasterById(Id);
            // Pre-select frequencies from Frequency string
            if (!string.IsNullOrWhiteSpace(equipmentMaster.Frequency))
            {
                // Splits on commas, drops empty pieces and trims each one. For example, "1 Month,
                // 3 Months" becomes ["1 Month", "3 Months"], which shows the Monthly and Quarterly
                // pickers. A blank or null Frequency leaves the list empty.
                SelectedFrequencies = equipmentMaster.Frequency
                    .Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.Trim())
                    .ToList();
            }
        }



        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Submit handler of the template form. It prepares the record, saves it, audits it and
        /// closes the dialog, in that order. Any exception from the update or the audit call lands
        /// in the catch block, so the dialog stays open and shows the alert.
        /// </summary>
        protected async System.Threading.Tasks.Task FormSubmit()
        {
            try
            {
                // Stamped before the Discard check, so both branches save the new time.
                equipmentMaster.UpdatedDate = DateTime.Now; // Always update the date

                // Check if Discard
                if (equipmentMaster.IsActive == "Discard")
                {
                    // Remove all calibration & maintenance dates and frequency
                    equipmentMaster.WeeklyCalibrationDate = null;
                    // The ExtraDate fields hold the done and due dates of the 15-day and 2-month
                    // schedules, as AddScheduleFields and UpdateDueDate show. They are cleared
                    // along with the named schedule fields.
                    equipmentMaster.ExtraDate1 = null;
                    equipmentMaster.MonthlyCalibrationDate = null;
                    equipmentMaster.ExtraDate3 = null;
                    equipmentMaster.QuarterlyCalibrationDate = null;
                    equipmentMaster.HalfYearlyCalibrationDate = null;
                    equipmentMaster.YearlyCalibrationDate = null;

                    equipmentMaster.WeeklyCalibrationDue = null;
                    equipmentMaster.ExtraDate2 = null;
                    equipmentMaster.MonthlyCalibrationDue = null;
                    equipmentMaster.ExtraDate4 = null;
                    equipmentMaster.QuarterlyCalibrationDue = null;
                    equipmentMaster.HalfYearlyCalibrationDue = null;
                    equipmentMaster.YearlyCalibrationDue = null;

                    // Clearing SelectedFrequencies as well keeps the form consistent with the
                    // saved record: no frequency is ticked and no schedule pickers render
                    // afterwards.
                    equipmentMaster.Frequency = null;
                    SelectedFrequencies.Clear();
                }
                else
                {
                    // Normal update -> join frequencies into string
                    equipmentMaster.Frequency = string.Join(",", SelectedFrequencies);
                }
                // Saves the record, with all edits and the changes above already applied, under
                // the page's Id.
                await AOL_EQUIPMENT_MASTERService.UpdateEquipmentMaster(Id, equipmentMaster);

                // Runs only after the update returned without an exception. It passes null and the
                // updated record, with the action "Updated". The user name is null when
                // Security.User is null.
                await Audit_TrailService.TrackAuditAsync<EquipmentMaster>(

  null, equipmentMaster, "Updated", Security.User?.Name, "Admin", "EquipmentMaster Module", equipmentMaster.Id.ToString()
);
                // Returns the saved record as the dialog result, so the opener can tell a save
                // apart from Cancel, which closes with null.
                DialogService.Close(equipmentMaster);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }

        /// <summary>
        /// Closes the dialog with null and saves nothing. Edits already written into
        /// equipmentMaster are not written back by this page.
        /// </summary>
        protected async System.Threading.Tasks.Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        /// <summary>
        /// Opens the AddCertificate dialog. It passes the equipment number under the key
        /// "EquipmentId" and the PM/Calibration choice under "Type". The dialog's result is awaited
        /// but not used here.
        /// </summary>
        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddCertificate>("Add Certificate",
                new Dictionary<string, object>
                {
                    { "EquipmentId", equipmentMaster.EquipmentNumber },
                    { "Type", equipmentMaster.PmorCalibrationRequired }
                },
                new DialogOptions { Resizable = false, Draggable = false });
        }

        /// <summary>
        /// Change handler of each done-date picker. It writes a due date computed from the value
        /// the picker reports. A cleared done date returns early, so the existing due date is kept.
        /// </summary>
        private void UpdateDueDate(string frequency, DateTime? doneDate)
        {
            if (!doneDate.HasValue) return;

            // Cases must match the CalibrationFrequencies texts exactly; an unmatched text changes
            // nothing.
            switch (frequency)
            {
                case "7 Days":
                    equipmentMaster.WeeklyCalibrationDue = doneDate.Value.AddDays(7);
                    break;
                case "15 Days":
                    equipmentMaster.ExtraDate2 = doneDate.Value.AddDays(15);
                    break;
                case "1 Month":
                    // AddMonths clamps to the last valid day. A done date of 31 January gives a
                    // due date of 28 February (29 in a leap year), not 3 March.
                    equipmentMaster.MonthlyCalibrationDue = doneDate.Value.AddMonths(1);
                    break;
                case "2 Months":
                    equipmentMaster.ExtraDate4 = doneDate.Value.AddMonths(2);
                    break;
                case "3 Months":
                    equipmentMaster.QuarterlyCalibrationDue = doneDate.Value.AddMonths(3);
                    break;
                case "6 Months":
                    equipmentMaster.HalfYearlyCalibrationDue = doneDate.Value.AddMonths(6);
                    break;
                case "1 Year":
                    // AddYears likewise turns 29 February into 28 February of the next year.
                    equipmentMaster.YearlyCalibrationDue = doneDate.Value.AddYears(1);
                    break;
            }
        }

        /// <summary>
        /// Builds the page in code: a page title, then one full-width (12 of 12) column whose
        /// content comes from BuildColumn. Sequence numbers only need to be unique within each
        /// builder, so every nested fragment below starts again from 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit EquipmentMaster")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddAttribute(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildColumn);
            builder.CloseComponent();
        }

        /// <summary>
        /// Puts the error alert above the form, so a failed save shows the message without hiding
        /// the user's edits.
        /// </summary>
        private void BuildColumn(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenAlert>(0);
            builder.AddAttribute(1, "Shade", Shade.Lighter);
            builder.AddAttribute(2, "Variant", Variant.Flat);
            builder.AddAttribute(3, "Size", AlertSize.Small);
            builder.AddAttribute(4, "AlertStyle", AlertStyle.Danger);
            builder.AddAttribute(5, "Visible", errorVisible);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alert => alert.AddMarkupContent(7, "Cannot save Equipment Master")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<EquipmentMaster>>(8);
            builder.AddAttribute(9, "Data", equipmentMaster);
            // The form is hidden while no record is loaded.
            builder.AddAttribute(10, "Visible", equipmentMaster != null);
            // The callback ignores the EquipmentMaster argument the form passes, because
            // FormSubmit works on the equipmentMaster field, which is the same object bound as
            // Data.
            builder.AddAttribute(11, "Submit", EventCallback.Factory.Create<EquipmentMaster>(this, FormSubmit));
            // The EditContext argument is unused; the field editors bind to equipmentMaster
            // through their own lambdas.
            builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders four tabs and a Save/Cancel button row. AddTab uses three sequence numbers per
        /// tab (2, 5, 8, 11), so the button row starts at 14.
        /// </summary>
        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenTabs>(0);
            builder.AddAttribute(1, "Tabs", (RenderFragment)(tabs =>
            {
                AddTab(tabs, 2, "Basic Details", BuildBasicDetails);
                AddTab(tabs, 5, "PM/Calibration", BuildCalibration);
                AddTab(tabs, 8, "Warranty & Vendor", BuildWarrantyAndVendor);
                AddTab(tabs, 11, "Audit & Extra", BuildAuditAndExtra);
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(14);
            builder.AddAttribute(15, "Style", "margin-top:1rem");
            builder.AddAttribute(16, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(17, "JustifyContent", JustifyContent.End);
            builder.AddAttribute(18, "Gap", "0.5rem");
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<RadzenButton>(20);
                buttons.AddAttribute(21, "ButtonStyle", ButtonStyle.Primary);
                // Submit type makes this button trigger the form's Submit callback, and so
                // FormSubmit. Cancel has a Click handler instead.
                buttons.AddAttribute(22, "ButtonType", ButtonType.Submit);
                buttons.AddAttribute(23, "Icon", "save");
                buttons.AddAttribute(24, "Text", "Save");
                buttons.CloseComponent();

                buttons.OpenComponent<RadzenButton>(25);
                buttons.AddAttribute(26, "ButtonStyle", ButtonStyle.Light);
                buttons.AddAttribute(27, "Text", "Cancel");
                buttons.AddAttribute(28, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Fields given visible: false are still created and bound, just not shown. Their values
        /// are saved unchanged unless code elsewhere sets them.
        /// </summary>
        private void BuildBasicDetails(RenderTreeBuilder builder)
        {
            AddFormField(builder, 0, "CCF or Project Or Requirement Id", CreateTextBox(equipmentMaster.CcforProjectOrRequirementId, v => equipmentMaster.CcforProjectOrRequirementId = v, () => equipmentMaster.CcforProjectOrRequirementId), visible: false);
            AddFormField(builder, 4, "Site Name", CreateTextBox(equipmentMaster.SiteName, v => equipmentMaster.SiteName = v, () => equipmentMaster.SiteName), visible: false);
            AddFormField(builder, 8, "Location Area", CreateTextBox(equipmentMaster.LocationArea, v => equipmentMaster.LocationArea = v, () => equipmentMaster.LocationArea));
            AddFormField(builder, 12, "Lab Name", CreateTextBox(equipmentMaster.LabName, v => equipmentMaster.LabName = v, () => equipmentMaster.LabName));
            // The ExtraInput1 property is shown to the user as "Master ID".
            AddFormField(builder, 16, "Master ID", CreateTextBox(equipmentMaster.ExtraInput1, v => equipmentMaster.ExtraInput1 = v, () => equipmentMaster.ExtraInput1));
            AddFormField(builder, 20, "Asset Number", CreateTextBox(equipmentMaster.AssetNumber, v => equipmentMaster.AssetNumber = v, () => equipmentMaster.AssetNumber));
            AddFormField(builder, 24, "Serial Number", CreateTextBox(equipmentMaster.SerialNumber, v => equipmentMaster.SerialNumber = v, () => equipmentMaster.SerialNumber));
            AddFormField(builder, 28, "Equipment Name", CreateTextBox(equipmentMaster.EquipmentName, v => equipmentMaster.EquipmentName = v, () => equipmentMaster.EquipmentName));
            AddFormField(builder, 32, "Equipment Number", CreateTextBox(equipmentMaster.EquipmentNumber, v => equipmentMaster.EquipmentNumber = v, () => equipmentMaster.EquipmentNumber));
            AddFormField(builder, 36, "Make", CreateTextBox(equipmentMaster.Make, v => equipmentMaster.Make = v, () => equipmentMaster.Make));
            AddFormField(builder, 40, "Model", CreateTextBox(equipmentMaster.Model, v => equipmentMaster.Model = v, () => equipmentMaster.Model));
            AddFormField(builder, 44, "Specifications", CreateTextBox(equipmentMaster.Specifications, v => equipmentMaster.Specifications = v, () => equipmentMaster.Specifications));
            AddFormField(builder, 48, "Installation Date", CreateDatePicker(equipmentMaster.InstallationDate, v => equipmentMaster.InstallationDate = v, () => equipmentMaster.InstallationDate));
        }

        /// <summary>
        /// Each AddFormField call uses four sequence numbers, so the fixed fields step by 4. Each
        /// AddScheduleFields call uses eight, so the schedule rows step by 8 from 16.
        /// </summary>
        private void BuildCalibration(RenderTreeBuilder builder)
        {
            AddFormField(builder, 0, "Priority", CreateDropDown(priorities, equipmentMaster.Priority, v => equipmentMaster.Priority = v, () => equipmentMaster.Priority));
            AddFormField(builder, 4, "PM / Calibration", CreateDropDown(type, equipmentMaster.PmorCalibrationRequired, v => equipmentMaster.PmorCalibrationRequired = v, () => equipmentMaster.PmorCalibrationRequired));
            // Hidden, but still bound, while PM / Calibration is "NA".
            AddFormField(builder, 8, "PM / Calibration Type", CreateDropDown(pmCalibrationTypes, equipmentMaster.PmorCalibrationType, v => equipmentMaster.PmorCalibrationType = v, () => equipmentMaster.PmorCalibrationType), visible: equipmentMaster.PmorCalibrationRequired != "NA");
            AddFormField(builder, 12, "PM / Calibration Frequency", BuildFrequencyList, visible: equipmentMaster.PmorCalibrationRequired != "NA");

            // Each schedule row passes its frequency key, a label, and a getter, setter and
            // expression for both its done and due field. The rows render only for ticked
            // frequencies, whatever PM / Calibration is set to.
            AddScheduleFields(builder, 16, "7 Days", "Weekly",
                equipmentMaster.WeeklyCalibrationDate, v => equipmentMaster.WeeklyCalibrationDate = v, () => equipmentMaster.WeeklyCalibrationDate,
                equipmentMaster.WeeklyCalibrationDue, v => equipmentMaster.WeeklyCalibrationDue = v, () => equipmentMaster.WeeklyCalibrationDue);
            AddScheduleFields(builder, 24, "15 Days", "15 Days",
                equipmentMaster.ExtraDate1, v => equipmentMaster.ExtraDate1 = v, () => equipmentMaster.ExtraDate1,
                equipmentMaster.ExtraDate2, v => equipmentMaster.ExtraDate2 = v, () => equipmentMaster.ExtraDate2);
            AddScheduleFields(builder, 32, "1 Month", "Monthly",
                equipmentMaster.MonthlyCalibrationDate, v => equipmentMaster.MonthlyCalibrationDate = v, () => equipmentMaster.MonthlyCalibrationDate,
                equipmentMaster.MonthlyCalibrationDue, v => equipmentMaster.MonthlyCalibrationDue = v, () => equipmentMaster.MonthlyCalibrationDue);
            AddScheduleFields(builder, 40, "2 Months", "2 Month",
                equipmentMaster.ExtraDate3, v => equipmentMaster.ExtraDate3 = v, () => equipmentMaster.ExtraDate3,
                equipmentMaster.ExtraDate4, v => equipmentMaster.ExtraDate4 = v, () => equipmentMaster.ExtraDate4);
            AddScheduleFields(builder, 48, "3 Months", "Quarterly",
                equipmentMaster.QuarterlyCalibrationDate, v => equipmentMaster.QuarterlyCalibrationDate = v, () => equipmentMaster.QuarterlyCalibrationDate,
                equipmentMaster.QuarterlyCalibrationDue, v => equipmentMaster.QuarterlyCalibrationDue = v, () => equipmentMaster.QuarterlyCalibrationDue);
            AddScheduleFields(builder, 56, "6 Months", "Half Yearly",
                equipmentMaster.HalfYearlyCalibrationDate, v => equipmentMaster.HalfYearlyCalibrationDate = v, () => equipmentMaster.HalfYearlyCalibrationDate,
                equipmentMaster.HalfYearlyCalibrationDue, v => equipmentMaster.HalfYearlyCalibrationDue = v, () => equipmentMaster.HalfYearlyCalibrationDue);
            AddScheduleFields(builder, 64, "1 Year", "Yearly",
                equipmentMaster.YearlyCalibrationDate, v => equipmentMaster.YearlyCalibrationDate = v, () => equipmentMaster.YearlyCalibrationDate,
                equipmentMaster.YearlyCalibrationDue, v => equipmentMaster.YearlyCalibrationDue = v, () => equipmentMaster.YearlyCalibrationDue);
        }

        /// <summary>
        /// Wraps the checkbox list in a div with the "freq-container" class. The list is given the
        /// current SelectedFrequencies list as its Value and reports changes through
        /// OnFrequencyChanged.
        /// </summary>
        private void BuildFrequencyList(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "freq-container");
            builder.OpenComponent<RadzenCheckBoxList<string>>(2);
            builder.AddAttribute(3, "Data", CalibrationFrequencies);
            builder.AddAttribute(4, "Value", SelectedFrequencies);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, OnFrequencyChanged));
            builder.AddAttribute(6, "Style", "width:100%;");
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Warranty and vendor tab. The extended warranty date picker is created but hidden.
        /// </summary>
        private void BuildWarrantyAndVendor(RenderTreeBuilder builder)
        {
            AddFormField(builder, 0, "Warranty Type", CreateDropDown(wtype, equipmentMaster.WarrantyType, v => equipmentMaster.WarrantyType = v, () => equipmentMaster.WarrantyType));
            AddFormField(builder, 4, "Warranty/AMC End Date", CreateDatePicker(equipmentMaster.WarrantyEndDate, v => equipmentMaster.WarrantyEndDate = v, () => equipmentMaster.WarrantyEndDate));
            AddFormField(builder, 8, "Extended Warranty Date", CreateDatePicker(equipmentMaster.ExtendedWarrantyDate, v => equipmentMaster.ExtendedWarrantyDate = v, () => equipmentMaster.ExtendedWarrantyDate), visible: false);
            AddFormField(builder, 12, "Purchase Order Number", CreateTextBox(equipmentMaster.PurchaseOrderNumber, v => equipmentMaster.PurchaseOrderNumber = v, () => equipmentMaster.PurchaseOrderNumber));
            AddFormField(builder, 16, "Vendor Name", CreateTextBox(equipmentMaster.VendorName, v => equipmentMaster.VendorName = v, () => equipmentMaster.VendorName));
            AddFormField(builder, 20, "Vendor Email", CreateTextBox(equipmentMaster.VendorEmail, v => equipmentMaster.VendorEmail = v, () => equipmentMaster.VendorEmail));
            AddFormField(builder, 24, "Vendor Phone", CreateTextBox(equipmentMaster.VendorPhone, v => equipmentMaster.VendorPhone = v, () => equipmentMaster.VendorPhone));
        }

        /// <summary>
        /// Is Active sits on this tab. Choosing "Discard" here makes FormSubmit clear all schedule
        /// data on save.
        /// </summary>
        private void BuildAuditAndExtra(RenderTreeBuilder builder)
        {
            AddFormField(builder, 0, "Is Active", CreateDropDown(active, equipmentMaster.IsActive, v => equipmentMaster.IsActive = v, () => equipmentMaster.IsActive));
            AddFormField(builder, 4, "Remarks", CreateTextBox(equipmentMaster.Remarks, v => equipmentMaster.Remarks = v, () => equipmentMaster.Remarks));
            // The ExtraInput2 property is shown to the user as "Equipment Owner".
            AddFormField(builder, 8, "Equipment Owner", CreateTextBox(equipmentMaster.ExtraInput2, v => equipmentMaster.ExtraInput2 = v, () => equipmentMaster.ExtraInput2));
            AddFormField(builder, 12, "File Name", CreateTextBox(equipmentMaster.FileName, v => equipmentMaster.FileName = v, () => equipmentMaster.FileName), visible: false);
            AddFormField(builder, 16, "Created Date", CreateDatePicker(equipmentMaster.CreatedDate, v => equipmentMaster.CreatedDate = v, () => equipmentMaster.CreatedDate), visible: false);
            AddFormField(builder, 20, "Created By", CreateTextBox(equipmentMaster.CreatedBy, v => equipmentMaster.CreatedBy = v, () => equipmentMaster.CreatedBy), visible: false);
            AddFormField(builder, 24, "Updated Date", CreateDatePicker(equipmentMaster.UpdatedDate, v => equipmentMaster.UpdatedDate = v, () => equipmentMaster.UpdatedDate), visible: false);
            AddFormField(builder, 28, "Updated By", CreateTextBox(equipmentMaster.UpdatedBy, v => equipmentMaster.UpdatedBy = v, () => equipmentMaster.UpdatedBy), visible: false);
        }

        /// <summary>
        /// Emits the done and due pickers for one frequency, or nothing if it is not ticked. It
        /// uses sequence and sequence + 4, and each AddFormField takes four numbers, so callers
        /// reserve eight.
        /// </summary>
        private void AddScheduleFields(RenderTreeBuilder builder, int sequence, string frequency, string label,
            DateTime? doneDate, Action<DateTime?> setDoneDate, Expression<Func<DateTime?>> doneDateExpression,
            DateTime? dueDate, Action<DateTime?> setDueDate, Expression<Func<DateTime?>> dueDateExpression)
        {
            if (!SelectedFrequencies.Contains(frequency)) return;

            // Only the done-date picker gets a Change handler, so picking a done date fills in the
            // due date. Editing the due date directly does not touch the done date.
            AddFormField(builder, sequence, $"{label} Done Date",
                CreateDatePicker(doneDate, setDoneDate, doneDateExpression, value => UpdateDueDate(frequency, value)));
            AddFormField(builder, sequence + 4, $"{label} Due Date",
                CreateDatePicker(dueDate, setDueDate, dueDateExpression));
        }

        /// <summary>
        /// Wraps a field fragment in a tab with a vertical stack. It uses sequence, sequence + 1
        /// and sequence + 2, so consecutive tabs need sequence numbers at least three apart.
        /// </summary>
        private static void AddTab(RenderTreeBuilder builder, int sequence, string text, RenderFragment fields)
        {
            builder.OpenComponent<RadzenTabsItem>(sequence);
            builder.AddAttribute(sequence + 1, "Text", text);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenStack>(0);
                stack.AddAttribute(1, "ChildContent", fields);
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Labels an editor fragment inside a form field. It uses sequence through sequence + 3, so
        /// callers step by 4. When visible is false the field is still passed its content, but not
        /// shown.
        /// </summary>
        private static void AddFormField(RenderTreeBuilder builder, int sequence, string text, RenderFragment content, bool visible = true)
        {
            builder.OpenComponent<RadzenFormField>(sequence);
            builder.AddAttribute(sequence + 1, "Text", text);
            builder.AddAttribute(sequence + 2, "Visible", visible);
            builder.AddAttribute(sequence + 3, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns a fragment that draws a 350px text box. The value is captured when the fragment
        /// is created, and changes flow back through setValue. The expression ties the box to the
        /// property for form validation.
        /// </summary>
        private RenderFragment CreateTextBox(string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddAttribute(1, "Style", "width:350px");
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(4, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Same pattern as CreateTextBox, with the drop-down limited to the given data list. A
        /// stored value missing from that list is still passed as Value.
        /// </summary>
        private RenderFragment CreateDropDown(IEnumerable<string> data, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddAttribute(1, "Data", data);
            builder.AddAttribute(2, "Style", "width:350px");
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Generic so the same helper serves every nullable date field. The optional change
        /// callback is attached only when supplied; only AddScheduleFields supplies one, to
        /// recompute due dates. Sequence 3 is skipped when there is no callback, which keeps the
        /// later attribute numbers fixed.
        /// </summary>
        private RenderFragment CreateDatePicker<TValue>(TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression, Action<DateTime?> change = null) => builder =>
        {
            builder.OpenComponent<RadzenDatePicker<TValue>>(0);
            builder.AddAttribute(1, "Style", "width:350px");
            // Dates are shown and typed day first, so 05/03/2024 means 5 March.
            builder.AddAttribute(2, "DateFormat", "dd/MM/yyyy");
            if (change != null)
            {
                builder.AddAttribute(3, "Change", EventCallback.Factory.Create<DateTime?>(this, change));
            }
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
            builder.AddAttribute(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

    }
}
