/*
 * Blazor component, written in C# without markup, that loads one equipment record by Id, shows it
 * across four tabs of mostly read-only fields and saves it back with an audit entry and an
 * equipment history entry. OnInitializedAsync fetches the record and splits its comma-separated
 * Frequency into SelectedFrequencies, which BuildCalibration then uses to decide which done/due
 * date pairs to render. Editing a done date recomputes the matching due date through
 * UpdateDueDate, which writes into the same record fields the due pickers are bound to. On submit,
 * FormSubmit joins the frequencies back into text, stamps the update time, persists, logs and
 * closes the hosting dialog with the record; any failure instead shows the error alert.
 */
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
namespace BriviTro.Components.Pages
{
    /// <summary>
    /// Only authenticated users can render this component.
    /// </summary>
    [Authorize]

    [Route("/edit-equipment-master")]
public class EditEquipmentMaster : ComponentBase
{
    #nullable enable
[Inject]
protected Radzen.ContextMenuService ContextMenuService { get; set; }
    /// <summary>
    /// Frequency labels taken from the record on load; BuildCalibration checks this list with
    /// Contains, and FormSubmit joins it back into the record's Frequency text.
    /// </summary>
    private List<string> SelectedFrequencies = new();

    /// <summary>
    /// Replaces the selection with a fresh list copy; a null argument becomes an empty list, so
    /// later Contains and Join calls never see null.
    /// </summary>
    private void OnFrequencyChanged(IEnumerable<string> values)
    {
        SelectedFrequencies = values?.ToList() ?? new List<string>();
    }
    private List<string> pmCalibrationTypes = new List<string>
        {
                "Inhouse",
                "External"
        };
    private List<string> type = new List<string>
        {
              "PM",
              "Calibration"
        };
    /// <summary>
    /// Choices for the Warranty Type dropdown in BuildWarrantyAndVendor.
    /// </summary>
    private List<string> wtype = new List<string>
        {
              "Warranty",
              "Extended Warranty",
              "AMC"
        };

    private List<string> priorities = new List<string>
        {
              "Critical",
              "Non Critical"
        };
    /// <summary>
    /// Labels shown in the frequency checkbox list; each entry must match, character for character,
    /// a case in UpdateDueDate and a Contains check in BuildCalibration, or its date pair will not
    /// appear or its due date will not be computed.
    /// </summary>
    private List<string> CalibrationFrequencies = new List<string>
        {
              "7 Days",
              "15 Days",
              "1 Month",
              "2 Months",
              "3 Months",
              "6 Months",
              "1 Year"
        };

    [Inject]
    protected IJSRuntime JSRuntime { get; set; }

    [Inject]
    protected NavigationManager NavigationManager { get; set; }

    [Inject]
    protected DialogService DialogService { get; set; }

    [Inject]
    protected TooltipService TooltipService { get; set; }

    [Inject]
    protected NotificationService NotificationService { get; set; }

    [Inject]
    public LANRAVEX_EQUIPMENT_MASTERService AOL_EQUIPMENT_MASTERService { get; set; }

    [Inject]
    public Audit_TrailService Audit_TrailService { get; set; }

    [Inject]
    public AOL_HistoryCardService AOL_HistoryCardService { get; set; }

    /// <summary>
    /// The route template has no id segment, so Id has to be passed in as a component parameter by
    /// whatever opens this component; it keys both the load and the update.
    /// </summary>
    [Parameter]
    public int Id { get; set; }

        /// <summary>
        /// Drives the Visible flag of the danger alert in BuildRenderTree; only the catch in
        /// FormSubmit sets it.
        /// </summary>
        protected bool errorVisible;
        /// <summary>
        /// The record being edited; it stays null until OnInitializedAsync finishes, and every
        /// field builder reads and writes it directly.
        /// </summary>
        protected EquipmentMaster equipmentMaster;

        protected override async Task OnInitializedAsync()
        {
            // While this await is pending Blazor renders once with equipmentMaster still null,
            // which is why the form's Visible attribute checks for null.
            equipmentMaster = await AOL_EQUIPMENT_MASTERService.GetEquipmentMasterById(Id);
            // Convert CSV string into selected list
            if (!string.IsNullOrWhiteSpace(equipmentMaster.Frequency))
            {
                // Splits the stored text and trims each piece, so "1 Month, 1 Year" becomes ["1
                // Month", "1 Year"], and empty pieces from ",," are dropped. Trimming is required
                // because the labels must match CalibrationFrequencies exactly.
                SelectedFrequencies = equipmentMaster.Frequency
                    .Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.Trim())
                    .ToList();
            }
        }
        [Inject]
        protected SecurityService Security { get; set; }
        /// <summary>
        /// Runs when the template form submits. The steps are ordered so the record is stamped and
        /// its frequencies are serialized before it is persisted, the audit and history entries are
        /// written only after the update returns, and the dialog closes last.
        /// </summary>
        protected async Task FormSubmit()
        {
            try
            {
                // Local server time, not UTC.
                equipmentMaster.UpdatedDate = DateTime.Now;
                // Reverses the load-time split without spaces: ["1 Month", "1 Year"] becomes "1
                // Month,1 Year", and an empty selection becomes an empty string.
                equipmentMaster.Frequency = string.Join(",", SelectedFrequencies);
                await AOL_EQUIPMENT_MASTERService.UpdateEquipmentMaster(Id, equipmentMaster);
                // Logs the saved state as the new values, with no old values, a fixed role string
                // and the record Id as text; the user name is null when Security.User is null.
                await Audit_TrailService.TrackAuditAsync(
                                    oldValues: null,
                                    newValues: equipmentMaster,
                                    operationType: "Updated",
                                    performedByEmail: Security.User?.Name,
                                    performedByRole: "Admin",
                                    moduleName: "PM/Calibration Module",
                                    recordId: equipmentMaster.Id.ToString()
                                );
                // Adds a history entry keyed by equipment number, with the PM/calibration kind and
                // the acting user's name.
                await AOL_HistoryCardService.TrackEquipmentHistoryAsync(
                equipmentMaster.EquipmentNumber,
                equipmentMaster.PmorCalibrationRequired,
                Security.User?.Name
            );
                // Hands the saved record to whoever opened the dialog; CancelButtonClick closes
                // with null instead, so the caller can tell a save from a cancel.
                DialogService.Close(equipmentMaster);
            }
            catch (System.Exception)
            {
                // An exception from any of the steps above lands here, so the dialog stays open
                // with the alert shown, even if the update itself already succeeded.
                errorVisible = true;
            }

        }

        /// <summary>
        /// Reads an uploaded file fully into memory and stores its bytes and name on the record,
        /// which is persisted only on the next save.
        /// </summary>
        private async Task OnInputFileChange(InputFileChangeEventArgs e)
        {
            var file = e.File;

            if (file != null)
            {
                using var memoryStream = new MemoryStream();
                try
                {
                    // 512000 is the maximum number of bytes allowed; a larger file, or any other
                    // read failure, raises IOException and is handled below without changing the
                    // record.
                    await file.OpenReadStream(512000).CopyToAsync(memoryStream);
                }
                catch (IOException)
                {
                    NotificationService.Notify(NotificationSeverity.Error, "Upload", "Cannot read file");
                    return;
                }

                equipmentMaster.FileData = memoryStream.ToArray();
                equipmentMaster.FileName = file.Name; // optional, for saving original filename
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // A null result tells the opener that nothing was saved.
            DialogService.Close(null);
           
        }

        protected async Task AddButtonClick(MouseEventArgs args)
        {
            // Opens the certificate dialog and passes it the equipment number as EquipmentId and
            // the PM/calibration kind as Type; this record is not changed here.
            var result = await DialogService.OpenAsync<AddCertificate>("Add Certificate",
                new Dictionary<string, object>() { { "EquipmentId", equipmentMaster.EquipmentNumber },{ "Type",equipmentMaster.PmorCalibrationRequired } },
                new DialogOptions() { Resizable = false, Draggable = false });
        }

        /// <summary>
        /// Sets the due date for one frequency from its done date: 7 and 15 days add days, 1, 2, 3
        /// and 6 months add months, and 1 Year adds a year. For example, a done date on the 31st
        /// with "1 Month" gives the last day of the next month, because AddMonths clamps to the
        /// month's length. The target fields must match the due-date pickers in BuildCalibration,
        /// including ExtraDate2 for 15 days and ExtraDate4 for 2 months.
        /// </summary>
        private void UpdateDueDate(string frequency, DateTime? doneDate)
        {
            // A cleared done date leaves the existing due date as it was rather than clearing it.
            if (doneDate == null) return;

            // Any label not listed falls through with no change.
            switch (frequency)
            {
                case "7 Days":
                    equipmentMaster.WeeklyCalibrationDue = doneDate.Value.AddDays(7);
                    break;

                case "15 Days":
                    equipmentMaster.ExtraDate2 = doneDate.Value.AddDays(15);
                    break;

                case "1 Month":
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
                    equipmentMaster.YearlyCalibrationDue = doneDate.Value.AddYears(1);
                    break;
            }
        }

        /// <summary>
        /// Builds the page by hand. Sequence numbers are literal constants so the renderer can
        /// match frames between renders; they must stay unique within each builder and fixed for
        /// each call site.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Edit EquipmentMaster")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenColumn>(3);
            builder.AddAttribute(4, "SizeMD", (int?)12);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(column =>
            {
                column.OpenComponent<RadzenAlert>(6);
                column.AddAttribute(7, "Shade", Shade.Lighter);
                column.AddAttribute(8, "Variant", Variant.Flat);
                column.AddAttribute(9, "Size", AlertSize.Small);
                column.AddAttribute(10, "AlertStyle", AlertStyle.Danger);
                // Re-read on every render, so setting errorVisible in FormSubmit shows the alert
                // on the next render.
                column.AddAttribute(11, "Visible", errorVisible);
                column.AddAttribute(12, "ChildContent", (RenderFragment)(alert => alert.AddContent(13, "Cannot save Equipment Master")));
                column.CloseComponent();

                column.OpenComponent<RadzenTemplateForm<EquipmentMaster>>(14);
                column.AddAttribute(15, "Data", equipmentMaster);
                // Hides the form while the record is still null during the first render.
                column.AddAttribute(16, "Visible", equipmentMaster != null);
                // The Save button has ButtonType.Submit, so clicking it routes here and into
                // FormSubmit.
                column.AddAttribute(17, "Submit", EventCallback.Factory.Create<EquipmentMaster>(this, FormSubmit));
                // Wraps the method group as the form's content; the EditContext argument is
                // ignored because every field binds straight to equipmentMaster.
                column.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
                column.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the four tabs, then a right-aligned button row below them inside the same form.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder form)
        {
            form.OpenComponent<RadzenTabs>(0);
            form.AddAttribute(1, "Tabs", (RenderFragment)(tabs =>
            {
                // Each tab gets its own sequence because AddTab opens a region, and inside it the
                // numbering restarts at zero.
                AddTab(tabs, 2, "Basic Details", BuildBasicDetails);
                AddTab(tabs, 3, "PM/Calibration", BuildCalibration);
                AddTab(tabs, 4, "Warranty & Vendor", BuildWarrantyAndVendor);
                AddTab(tabs, 5, "Audit & Extra", BuildAuditAndExtra);
            }));
            form.CloseComponent();

            form.OpenComponent<RadzenStack>(6);
            form.AddAttribute(7, "Style", "margin-top:1rem");
            form.AddAttribute(8, "Orientation", Orientation.Horizontal);
            form.AddAttribute(9, "JustifyContent", JustifyContent.End);
            form.AddAttribute(10, "Gap", "0.5rem");
            form.AddAttribute(11, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<RadzenButton>(12);
                buttons.AddAttribute(13, "ButtonStyle", ButtonStyle.Primary);
                buttons.AddAttribute(14, "ButtonType", ButtonType.Submit);
                buttons.AddAttribute(15, "Icon", "save");
                buttons.AddAttribute(16, "Text", "Save");
                buttons.CloseComponent();

                buttons.OpenComponent<RadzenButton>(17);
                buttons.AddAttribute(18, "ButtonStyle", ButtonStyle.Light);
                buttons.AddAttribute(19, "Text", "Cancel");
                buttons.AddAttribute(20, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                buttons.CloseComponent();
            }));
            form.CloseComponent();
        }

        /// <summary>
        /// Every field here is read-only: AddTextField defaults to readOnly true, and the date is
        /// passed readOnly explicitly. The first two fields are rendered but hidden.
        /// </summary>
        private void BuildBasicDetails(RenderTreeBuilder fields)
        {
            AddTextField(fields, 0, "CCF or Project Or Requirement Id", equipmentMaster.CcforProjectOrRequirementId, value => equipmentMaster.CcforProjectOrRequirementId = value, () => equipmentMaster.CcforProjectOrRequirementId, visible: false);
            AddTextField(fields, 1, "Site Name", equipmentMaster.SiteName, value => equipmentMaster.SiteName = value, () => equipmentMaster.SiteName, visible: false);
            AddTextField(fields, 2, "Location Area", equipmentMaster.LocationArea, value => equipmentMaster.LocationArea = value, () => equipmentMaster.LocationArea);
            AddTextField(fields, 3, "Lab Name", equipmentMaster.LabName, value => equipmentMaster.LabName = value, () => equipmentMaster.LabName);
            AddTextField(fields, 4, "Master ID", equipmentMaster.ExtraInput1, value => equipmentMaster.ExtraInput1 = value, () => equipmentMaster.ExtraInput1);
            AddTextField(fields, 5, "Asset Number", equipmentMaster.AssetNumber, value => equipmentMaster.AssetNumber = value, () => equipmentMaster.AssetNumber);
            AddTextField(fields, 6, "Serial Number", equipmentMaster.SerialNumber, value => equipmentMaster.SerialNumber = value, () => equipmentMaster.SerialNumber);
            AddTextField(fields, 7, "Equipment Name", equipmentMaster.EquipmentName, value => equipmentMaster.EquipmentName = value, () => equipmentMaster.EquipmentName);
            AddTextField(fields, 8, "Equipment Number", equipmentMaster.EquipmentNumber, value => equipmentMaster.EquipmentNumber = value, () => equipmentMaster.EquipmentNumber);
            AddTextField(fields, 9, "Make", equipmentMaster.Make, value => equipmentMaster.Make = value, () => equipmentMaster.Make);
            AddTextField(fields, 10, "Model", equipmentMaster.Model, value => equipmentMaster.Model = value, () => equipmentMaster.Model);
            AddTextField(fields, 11, "Specifications", equipmentMaster.Specifications, value => equipmentMaster.Specifications = value, () => equipmentMaster.Specifications);
            AddDateField(fields, 12, "Installation Date", equipmentMaster.InstallationDate, value => equipmentMaster.InstallationDate = value, () => equipmentMaster.InstallationDate, readOnly: true);
        }

        /// <summary>
        /// The priority and PM/calibration text fields and the frequency checkboxes are read-only,
        /// while the done and due date pickers are editable. Which date pairs appear depends on
        /// SelectedFrequencies.
        /// </summary>
        private void BuildCalibration(RenderTreeBuilder fields)
        {
            AddTextField(fields, 0, "Priority", equipmentMaster.Priority, value => equipmentMaster.Priority = value, () => equipmentMaster.Priority);
            AddTextField(fields, 1, "PM / Calibration", equipmentMaster.PmorCalibrationRequired, value => equipmentMaster.PmorCalibrationRequired = value, () => equipmentMaster.PmorCalibrationRequired);
            AddTextField(fields, 2, "PM / Calibration Type", equipmentMaster.PmorCalibrationType, value => equipmentMaster.PmorCalibrationType = value, () => equipmentMaster.PmorCalibrationType);

            fields.OpenComponent<RadzenFormField>(3);
            fields.AddAttribute(4, "Text", "PM / Calibration Frequency");
            fields.AddAttribute(5, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenElement(6, "div");
                field.AddAttribute(7, "class", "freq-container");
                field.OpenComponent<RadzenCheckBoxList<string>>(8);
                field.AddAttribute(9, "Data", CalibrationFrequencies);
                field.AddAttribute(10, "Value", SelectedFrequencies);
                field.AddAttribute(11, "Style", "width:100%;");
                // The checkbox list only displays the current selection, so the visible date pairs
                // follow the Frequency loaded with the record.
                field.AddAttribute(12, "ReadOnly", true);
                field.CloseComponent();
                field.CloseElement();
            }));
            fields.CloseComponent();

            // Each conditional block keeps its own fixed sequence numbers (13 to 26), so showing
            // or hiding one pair does not shift the identity of the others between renders.
            if (SelectedFrequencies.Contains("7 Days"))
            {
                // The onChange hook recomputes the weekly due date the moment a done date is
                // picked; the other done-date pickers below do the same for their own frequency
                // label.
                AddDateField(fields, 13, "Weekly Done Date", equipmentMaster.WeeklyCalibrationDate, value => equipmentMaster.WeeklyCalibrationDate = value, () => equipmentMaster.WeeklyCalibrationDate, onChange: value => UpdateDueDate("7 Days", value));
                AddDateField(fields, 14, "Weekly Due Date", equipmentMaster.WeeklyCalibrationDue, value => equipmentMaster.WeeklyCalibrationDue = value, () => equipmentMaster.WeeklyCalibrationDue);
            }
            if (SelectedFrequencies.Contains("15 Days"))
            {
                // Done and due dates for 15 days are kept in the generic ExtraDate1 and ExtraDate2
                // columns, and those for 2 months in ExtraDate3 and ExtraDate4; UpdateDueDate
                // writes to the same due columns.
                AddDateField(fields, 15, "15 Days Done Date", equipmentMaster.ExtraDate1, value => equipmentMaster.ExtraDate1 = value, () => equipmentMaster.ExtraDate1, onChange: value => UpdateDueDate("15 Days", value));
                AddDateField(fields, 16, "15 Days Due Date", equipmentMaster.ExtraDate2, value => equipmentMaster.ExtraDate2 = value, () => equipmentMaster.ExtraDate2);
            }
            if (SelectedFrequencies.Contains("1 Month"))
            {
                AddDateField(fields, 17, "Monthly Done Date", equipmentMaster.MonthlyCalibrationDate, value => equipmentMaster.MonthlyCalibrationDate = value, () => equipmentMaster.MonthlyCalibrationDate, onChange: value => UpdateDueDate("1 Month", value));
                AddDateField(fields, 18, "Monthly Due Date", equipmentMaster.MonthlyCalibrationDue, value => equipmentMaster.MonthlyCalibrationDue = value, () => equipmentMaster.MonthlyCalibrationDue);
            }
            if (SelectedFrequencies.Contains("2 Months"))
            {
                AddDateField(fields, 19, "2 Month Done Date", equipmentMaster.ExtraDate3, value => equipmentMaster.ExtraDate3 = value, () => equipmentMaster.ExtraDate3, onChange: value => UpdateDueDate("2 Months", value));
                AddDateField(fields, 20, "2 Month Due Date", equipmentMaster.ExtraDate4, value => equipmentMaster.ExtraDate4 = value, () => equipmentMaster.ExtraDate4);
            }
            if (SelectedFrequencies.Contains("3 Months"))
            {
                AddDateField(fields, 21, "Quarterly Done Date", equipmentMaster.QuarterlyCalibrationDate, value => equipmentMaster.QuarterlyCalibrationDate = value, () => equipmentMaster.QuarterlyCalibrationDate, onChange: value => UpdateDueDate("3 Months", value));
                AddDateField(fields, 22, "Quarterly Due Date", equipmentMaster.QuarterlyCalibrationDue, value => equipmentMaster.QuarterlyCalibrationDue = value, () => equipmentMaster.QuarterlyCalibrationDue);
            }
            if (SelectedFrequencies.Contains("6 Months"))
            {
                AddDateField(fields, 23, "Half Yearly Done Date", equipmentMaster.HalfYearlyCalibrationDate, value => equipmentMaster.HalfYearlyCalibrationDate = value, () => equipmentMaster.HalfYearlyCalibrationDate, onChange: value => UpdateDueDate("6 Months", value));
                AddDateField(fields, 24, "Half Yearly Due Date", equipmentMaster.HalfYearlyCalibrationDue, value => equipmentMaster.HalfYearlyCalibrationDue = value, () => equipmentMaster.HalfYearlyCalibrationDue);
            }
            if (SelectedFrequencies.Contains("1 Year"))
            {
                AddDateField(fields, 25, "Yearly Done Date", equipmentMaster.YearlyCalibrationDate, value => equipmentMaster.YearlyCalibrationDate = value, () => equipmentMaster.YearlyCalibrationDate, onChange: value => UpdateDueDate("1 Year", value));
                AddDateField(fields, 26, "Yearly Due Date", equipmentMaster.YearlyCalibrationDue, value => equipmentMaster.YearlyCalibrationDue = value, () => equipmentMaster.YearlyCalibrationDue);
            }
        }

        /// <summary>
        /// Every field in this tab is read-only: the dropdown sets ReadOnly, both dates pass
        /// readOnly true, and the text fields use the default. The extended warranty date is
        /// hidden.
        /// </summary>
        private void BuildWarrantyAndVendor(RenderTreeBuilder fields)
        {
            fields.OpenComponent<RadzenFormField>(0);
            fields.AddAttribute(1, "Text", "Warranty Type");
            fields.AddAttribute(2, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDropDown<string>>(3);
                field.AddAttribute(4, "Data", wtype);
                field.AddAttribute(5, "Style", "width:350px");
                field.AddAttribute(6, "ReadOnly", true);
                field.AddAttribute(7, "Value", equipmentMaster.WarrantyType);
                // The setter is still bound for two-way binding even though the dropdown is
                // read-only.
                field.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => equipmentMaster.WarrantyType = value));
                field.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => equipmentMaster.WarrantyType));
                field.CloseComponent();
            }));
            fields.CloseComponent();

            AddDateField(fields, 10, "Warranty/AMC End Date", equipmentMaster.WarrantyEndDate, value => equipmentMaster.WarrantyEndDate = value, () => equipmentMaster.WarrantyEndDate, readOnly: true);
            AddDateField(fields, 11, "Extended Warranty Date", equipmentMaster.ExtendedWarrantyDate, value => equipmentMaster.ExtendedWarrantyDate = value, () => equipmentMaster.ExtendedWarrantyDate, readOnly: true, visible: false);
            AddTextField(fields, 12, "Purchase Order Number", equipmentMaster.PurchaseOrderNumber, value => equipmentMaster.PurchaseOrderNumber = value, () => equipmentMaster.PurchaseOrderNumber);
            AddTextField(fields, 13, "Vendor Name", equipmentMaster.VendorName, value => equipmentMaster.VendorName = value, () => equipmentMaster.VendorName);
            AddTextField(fields, 14, "Vendor Email", equipmentMaster.VendorEmail, value => equipmentMaster.VendorEmail = value, () => equipmentMaster.VendorEmail);
            AddTextField(fields, 15, "Vendor Phone", equipmentMaster.VendorPhone, value => equipmentMaster.VendorPhone = value, () => equipmentMaster.VendorPhone);
        }

        /// <summary>
        /// The three text fields shown are read-only, and the audit fields after the upload button
        /// are hidden. Passing readOnly false on those fields therefore makes no visible difference
        /// while they stay hidden.
        /// </summary>
        private void BuildAuditAndExtra(RenderTreeBuilder fields)
        {
            AddTextField(fields, 0, "Is Active", equipmentMaster.IsActive, value => equipmentMaster.IsActive = value, () => equipmentMaster.IsActive);
            AddTextField(fields, 1, "Remarks", equipmentMaster.Remarks, value => equipmentMaster.Remarks = value, () => equipmentMaster.Remarks);
            AddTextField(fields, 2, "Equipment Owner", equipmentMaster.ExtraInput2, value => equipmentMaster.ExtraInput2 = value, () => equipmentMaster.ExtraInput2);

            // Opens the certificate dialog through AddButtonClick; it does not read a file into
            // this record.
            fields.OpenComponent<RadzenButton>(3);
            fields.AddAttribute(4, "Icon", "upload_file");
            fields.AddAttribute(5, "Text", "Upload Certificate");
            fields.AddAttribute(6, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, AddButtonClick));
            fields.AddAttribute(7, "Variant", Variant.Flat);
            fields.AddAttribute(8, "Style", "width: 237px");
            fields.CloseComponent();

            AddTextField(fields, 9, "File Name", equipmentMaster.FileName, value => equipmentMaster.FileName = value, () => equipmentMaster.FileName, readOnly: false, visible: false);
            AddDateField(fields, 10, "Created Date", equipmentMaster.CreatedDate, value => equipmentMaster.CreatedDate = value, () => equipmentMaster.CreatedDate, visible: false);
            AddTextField(fields, 11, "Created By", equipmentMaster.CreatedBy, value => equipmentMaster.CreatedBy = value, () => equipmentMaster.CreatedBy, readOnly: false, visible: false);
            AddDateField(fields, 12, "Updated Date", equipmentMaster.UpdatedDate, value => equipmentMaster.UpdatedDate = value, () => equipmentMaster.UpdatedDate, visible: false);
            AddTextField(fields, 13, "Updated By", equipmentMaster.UpdatedBy, value => equipmentMaster.UpdatedBy = value, () => equipmentMaster.UpdatedBy, readOnly: false, visible: false);
        }

        /// <summary>
        /// Wraps the content in a tab item and a stack. OpenRegion gives each tab its own numbering
        /// scope, so the constant sequences inside can repeat across tabs.
        /// </summary>
        private static void AddTab(RenderTreeBuilder builder, int sequence, string text, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenTabsItem>(0);
            builder.AddAttribute(1, "Text", text);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<RadzenStack>(3);
                item.AddAttribute(4, "ChildContent", content);
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a labelled text box bound to one string property. readOnly defaults to true, so
        /// a field is editable only when the caller passes false. valueExpression identifies the
        /// bound property for form validation, and setValue writes edits back to the record.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string? value, Action<string> setValue, Expression<Func<string>> valueExpression, bool readOnly = true, bool visible = true)
        {
            // The region lets every call reuse sequences 0 to 9 without clashing with other fields
            // in the same builder.
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", label);
            // Visible is only emitted when false, so the form field's own default applies
            // otherwise; sequence 2 stays reserved either way, so the frame numbering does not
            // change.
            if (!visible)
            {
                builder.AddAttribute(2, "Visible", false);
            }
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenTextBox>(4);
                field.AddAttribute(5, "Style", "width:350px");
                if (readOnly)
                {
                    field.AddAttribute(6, "ReadOnly", true);
                }
                // value was captured when the builder method ran, so an external change to the
                // record shows up only after a re-render.
                field.AddAttribute(7, "Value", value);
                field.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
                field.AddAttribute(9, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Generic date picker field, where TValue is the bound property's type (for example
        /// DateTime?). Unlike AddTextField, readOnly defaults to false. The optional onChange
        /// receives the picked date as DateTime? and is used to derive due dates.
        /// </summary>
        private void AddDateField<TValue>(RenderTreeBuilder builder, int sequence, string label, TValue value, Action<TValue> setValue, Expression<Func<TValue>> valueExpression, bool readOnly = false, bool visible = true, Action<DateTime?>? onChange = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<RadzenFormField>(0);
            builder.AddAttribute(1, "Text", label);
            if (!visible)
            {
                builder.AddAttribute(2, "Visible", false);
            }
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<RadzenDatePicker<TValue>>(4);
                field.AddAttribute(5, "Style", "width:350px");
                field.AddAttribute(6, "DateFormat", "dd/MM/yyyy");
                if (readOnly)
                {
                    field.AddAttribute(7, "ReadOnly", true);
                }
                // The Change handler is attached only when a callback is supplied, so plain date
                // fields do not trigger UpdateDueDate.
                if (onChange != null)
                {
                    field.AddAttribute(8, "Change", EventCallback.Factory.Create<DateTime?>(this, onChange));
                }
                // Cast to object so the general AddAttribute overload accepts any TValue,
                // including a null date.
                field.AddAttribute(9, "Value", (object?)value);
                field.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setValue));
                field.AddAttribute(11, "ValueExpression", valueExpression);
                field.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
