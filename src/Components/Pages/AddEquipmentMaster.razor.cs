/*
 * Collects the fields of one new equipment record in a two-column Radzen form shown in a dialog.
 * It saves the record through the equipment master service and closes the dialog with the saved
 * entity, or with null on cancel. The page keeps one EquipmentMaster instance, created at
 * initialization. Every input writes straight into it through ValueChanged callbacks, except the
 * frequency checkboxes. Those fill a separate list that FormSubmit joins into the Frequency
 * string. The render tree is built by hand: helper methods either return RenderFragments or write
 * into the caller's builder, and each reserves a fixed block of sequence numbers.
 */
using BriviTro.Models.AOL_EQUIPMENT_MASTER;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Radzen;
using Radzen.Blazor;
using System.Linq.Expressions;

namespace BriviTro.Components.Pages
{
    // New equipment (dialog of EquipmentHome, EquipmentMasters and EquipmentMasterDetails), written like EditEquipmentMasterDetails.
    [Authorize]
    public class AddEquipmentMaster : ComponentBase
    {
        [Inject] protected DialogService DialogService { get; set; }

        [Inject] protected NotificationService NotificationService { get; set; }

        [Inject]
        public LANRAVEX_EQUIPMENT_MASTERService LANRAVEX_EQUIPMENT_MASTERService { get; set; }

        [Inject]
        protected SecurityService Security { get; set; }

        /// <summary>
        /// Set when saving throws. It drives the Visible flag of the danger alert, so the message
        /// appears on the next render while the dialog stays open.
        /// </summary>
        protected bool errorVisible;

        protected EquipmentMaster equipmentMaster;

        /// <summary>
        /// Fixed option lists for the dropdowns and the frequency checkbox list. The chosen text
        /// itself is stored on the model, so these exact strings are what gets saved.
        /// </summary>
        List<string> pmCalibrationTypes = new List<string> { "Inhouse", "External", "Inhouse / External" };
        List<string> type = new List<string> { "PM", "Calibration", "NA" };
        List<string> wtype = new List<string> { "Warranty", "Extended Warranty", "AMC" };
        List<string> priorities = new List<string> { "Safety Critical", "Critical", "Non Critical" };
        List<string> CalibrationFrequencies = new List<string> { "7 Days", "15 Days", "1 Month", "2 Months", "3 Months", "6 Months", "1 Year" };
        /// <summary>
        /// Checked frequency labels. They are kept apart from the model because the model holds
        /// them as one comma-joined string, and only FormSubmit copies them across.
        /// </summary>
        private List<string> SelectedFrequencies = new List<string>();

        private void OnFrequencyChanged(IEnumerable<string> values)
        {
            // A null value list from the checkbox list becomes an empty list, so the string.Join
            // in FormSubmit never receives null.
            SelectedFrequencies = values?.ToList() ?? new List<string>();
        }

        protected override async Task OnInitializedAsync()
        {
            // Creating the model here, before the first render, makes the form's Visible condition
            // true and gives every bound field a non-null object to read. New records start as
            // "Active".
            equipmentMaster = new EquipmentMaster { IsActive = "Active" };
        }

        protected async Task FormSubmit()
        {
            try
            {
                // Example: checking "1 Month" and "1 Year" stores "1 Month,1 Year". With nothing
                // checked, Frequency becomes an empty string. None of the listed labels contains a
                // comma.
                equipmentMaster.Frequency = string.Join(",", SelectedFrequencies);
                equipmentMaster.CreatedDate = DateTime.Now;
                // CreatedBy is null when the security service has no current user.
                equipmentMaster.CreatedBy = Security.User?.Name;
                equipmentMaster.UpdatedDate = DateTime.Now;
                // On success the dialog closes with the saved model as its result. If the service
                // call throws, Close is skipped, the alert is shown and the user's input stays in
                // the form for another attempt.
                await LANRAVEX_EQUIPMENT_MASTERService.CreateEquipmentMaster(equipmentMaster);
                DialogService.Close(equipmentMaster);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            // Closing with null lets the opener tell a cancel apart from a save, which returns the
            // entity.
            DialogService.Close(null);
        }

        /// <summary>
        /// Renders the page title, the error alert and the form, in that order. The alert reads
        /// errorVisible afresh on each render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Add EquipmentMaster")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenAlert>(3);
            builder.AddAttribute(4, "Shade", Shade.Lighter);
            builder.AddAttribute(5, "Variant", Variant.Flat);
            builder.AddAttribute(6, "Size", AlertSize.Small);
            builder.AddAttribute(7, "AlertStyle", AlertStyle.Danger);
            builder.AddAttribute(8, "Visible", errorVisible);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(alert => alert.AddMarkupContent(10, "Cannot save Equipment Master")));
            builder.CloseComponent();

            builder.OpenComponent<RadzenTemplateForm<EquipmentMaster>>(11);
            builder.AddAttribute(12, "Data", equipmentMaster);
            builder.AddAttribute(13, "Visible", equipmentMaster != null);
            // The form raises Submit only after its validators pass, so FormSubmit is reached only
            // when both required inputs hold a value.
            builder.AddAttribute(14, "Submit", EventCallback.Factory.Create<EquipmentMaster>(this, FormSubmit));
            // The edit context passed by the form is not used. Every render returns BuildForm,
            // which binds to the equipmentMaster field directly.
            builder.AddAttribute(15, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
            builder.CloseComponent();
        }

        private void BuildForm(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenRow>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(row =>
            {
                // AddColumn uses sequence numbers n to n+2, so the two columns start at 2 and 5
                // and do not overlap. Each column is half width on medium screens and up.
                AddColumn(row, 2, BuildBasicDetails);
                AddColumn(row, 5, BuildCalibrationAndWarranty);
            }));
            builder.CloseComponent();

            builder.OpenComponent<RadzenStack>(8);
            builder.AddAttribute(9, "Style", "margin-top:1rem");
            builder.AddAttribute(10, "Orientation", Orientation.Horizontal);
            builder.AddAttribute(11, "JustifyContent", JustifyContent.End);
            builder.AddAttribute(12, "Gap", "0.5rem");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<RadzenButton>(14);
                buttons.AddAttribute(15, "ButtonStyle", ButtonStyle.Primary);
                // ButtonType.Submit makes Save go through the form's validation and Submit
                // callback instead of a Click handler.
                buttons.AddAttribute(16, "ButtonType", ButtonType.Submit);
                buttons.AddAttribute(17, "Icon", "save");
                buttons.AddAttribute(18, "Text", "Save");
                buttons.CloseComponent();

                buttons.OpenComponent<RadzenButton>(19);
                buttons.AddAttribute(20, "ButtonStyle", ButtonStyle.Light);
                buttons.AddAttribute(21, "Text", "Cancel");
                buttons.AddAttribute(22, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, CancelButtonClick));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildBasicDetails(RenderTreeBuilder builder)
        {
            // Each AddFormField call takes four sequence numbers (n to n+3), hence the steps of 4.
            // Only the two required inputs get a Name, and those names are what the validators
            // below refer to.
            AddFormField(builder, 0, "Equipment Name", CreateTextBox(equipmentMaster.EquipmentName, v => equipmentMaster.EquipmentName = v, () => equipmentMaster.EquipmentName, "EquipmentName"));
            AddFormField(builder, 4, "Equipment Number", CreateTextBox(equipmentMaster.EquipmentNumber, v => equipmentMaster.EquipmentNumber = v, () => equipmentMaster.EquipmentNumber, "EquipmentNumber"));
            AddFormField(builder, 8, "Location Area", CreateTextBox(equipmentMaster.LocationArea, v => equipmentMaster.LocationArea = v, () => equipmentMaster.LocationArea));
            AddFormField(builder, 12, "Lab Name", CreateTextBox(equipmentMaster.LabName, v => equipmentMaster.LabName = v, () => equipmentMaster.LabName));
            // The fields labelled "Master ID" and "Equipment Owner" are stored in ExtraInput1 and
            // ExtraInput2.
            AddFormField(builder, 16, "Master ID", CreateTextBox(equipmentMaster.ExtraInput1, v => equipmentMaster.ExtraInput1 = v, () => equipmentMaster.ExtraInput1));
            AddFormField(builder, 20, "Asset Number", CreateTextBox(equipmentMaster.AssetNumber, v => equipmentMaster.AssetNumber = v, () => equipmentMaster.AssetNumber));
            AddFormField(builder, 24, "Serial Number", CreateTextBox(equipmentMaster.SerialNumber, v => equipmentMaster.SerialNumber = v, () => equipmentMaster.SerialNumber));
            AddFormField(builder, 28, "Make", CreateTextBox(equipmentMaster.Make, v => equipmentMaster.Make = v, () => equipmentMaster.Make));
            AddFormField(builder, 32, "Model", CreateTextBox(equipmentMaster.Model, v => equipmentMaster.Model = v, () => equipmentMaster.Model));
            AddFormField(builder, 36, "Specifications", CreateTextBox(equipmentMaster.Specifications, v => equipmentMaster.Specifications = v, () => equipmentMaster.Specifications));
            AddFormField(builder, 40, "Installation Date", CreateDatePicker(equipmentMaster.InstallationDate, v => equipmentMaster.InstallationDate = v, () => equipmentMaster.InstallationDate));
            AddFormField(builder, 44, "Equipment Owner", CreateTextBox(equipmentMaster.ExtraInput2, v => equipmentMaster.ExtraInput2 = v, () => equipmentMaster.ExtraInput2));
            AddFormField(builder, 48, "Remarks", CreateTextBox(equipmentMaster.Remarks, v => equipmentMaster.Remarks = v, () => equipmentMaster.Remarks));

            // A required validator finds its input by the Component name. "EquipmentName" and
            // "EquipmentNumber" must therefore stay equal to the Name passed to those text boxes.
            builder.OpenComponent<RadzenRequiredValidator>(52);
            builder.AddAttribute(53, "Component", "EquipmentName");
            builder.AddAttribute(54, "Text", "Equipment Name is required");
            builder.CloseComponent();
            builder.OpenComponent<RadzenRequiredValidator>(55);
            builder.AddAttribute(56, "Component", "EquipmentNumber");
            builder.AddAttribute(57, "Text", "Equipment Number is required");
            builder.CloseComponent();
        }

        private void BuildCalibrationAndWarranty(RenderTreeBuilder builder)
        {
            AddFormField(builder, 0, "Priority", CreateDropDown(priorities, equipmentMaster.Priority, v => equipmentMaster.Priority = v, () => equipmentMaster.Priority));
            AddFormField(builder, 4, "PM / Calibration", CreateDropDown(type, equipmentMaster.PmorCalibrationRequired, v => equipmentMaster.PmorCalibrationRequired = v, () => equipmentMaster.PmorCalibrationRequired));
            // The type and frequency fields are hidden only when PM / Calibration is exactly "NA".
            // A null choice, as on a new record, still shows them. Hiding them does not clear
            // values already chosen, and FormSubmit still writes the checked frequencies.
            AddFormField(builder, 8, "PM / Calibration Type", CreateDropDown(pmCalibrationTypes, equipmentMaster.PmorCalibrationType, v => equipmentMaster.PmorCalibrationType = v, () => equipmentMaster.PmorCalibrationType), visible: equipmentMaster.PmorCalibrationRequired != "NA");
            AddFormField(builder, 12, "PM / Calibration Frequency", BuildFrequencyList, visible: equipmentMaster.PmorCalibrationRequired != "NA");
            AddFormField(builder, 16, "Warranty Type", CreateDropDown(wtype, equipmentMaster.WarrantyType, v => equipmentMaster.WarrantyType = v, () => equipmentMaster.WarrantyType));
            AddFormField(builder, 20, "Warranty/AMC End Date", CreateDatePicker(equipmentMaster.WarrantyEndDate, v => equipmentMaster.WarrantyEndDate = v, () => equipmentMaster.WarrantyEndDate));
            AddFormField(builder, 24, "Purchase Order Number", CreateTextBox(equipmentMaster.PurchaseOrderNumber, v => equipmentMaster.PurchaseOrderNumber = v, () => equipmentMaster.PurchaseOrderNumber));
            AddFormField(builder, 28, "Vendor Name", CreateTextBox(equipmentMaster.VendorName, v => equipmentMaster.VendorName = v, () => equipmentMaster.VendorName));
            AddFormField(builder, 32, "Vendor Email", CreateTextBox(equipmentMaster.VendorEmail, v => equipmentMaster.VendorEmail = v, () => equipmentMaster.VendorEmail));
            AddFormField(builder, 36, "Vendor Phone", CreateTextBox(equipmentMaster.VendorPhone, v => equipmentMaster.VendorPhone = v, () => equipmentMaster.VendorPhone));
        }

        private void BuildFrequencyList(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RadzenCheckBoxList<string>>(0);
            builder.AddAttribute(1, "Data", CalibrationFrequencies);
            // Value binds to SelectedFrequencies rather than to the model, and OnFrequencyChanged
            // replaces that list on each change.
            builder.AddAttribute(2, "Value", SelectedFrequencies);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, OnFrequencyChanged));
            builder.AddAttribute(4, "Style", "width:100%;");
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps a group of fields in a RadzenColumn holding a RadzenStack, using sequence numbers
        /// from sequence to sequence + 2.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, RenderFragment fields)
        {
            builder.OpenComponent<RadzenColumn>(sequence);
            builder.AddAttribute(sequence + 1, "SizeMD", (int?)6);
            builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<RadzenStack>(0);
                stack.AddAttribute(1, "ChildContent", fields);
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Reserves sequence numbers sequence to sequence + 3. Visible is passed on every call, so
        /// a false value hides the label and its content together.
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
        /// The returned fragment captures value at the moment it is built. Because the field
        /// builders run again on each render, the box shows the model's current value. Name stays
        /// null unless a validator needs to find the input. ValueExpression tells the form which
        /// model property the input belongs to for validation.
        /// </summary>
        private RenderFragment CreateTextBox(string value, Action<string> setValue, Expression<Func<string>> valueExpression, string name = null) => builder =>
        {
            builder.OpenComponent<RadzenTextBox>(0);
            builder.AddAttribute(1, "Style", "width:100%");
            builder.AddAttribute(2, "Name", name);
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Same binding pattern for a string dropdown over the given data. The chosen item text is
        /// written to the model through setValue.
        /// </summary>
        private RenderFragment CreateDropDown(IEnumerable<string> data, string value, Action<string> setValue, Expression<Func<string>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenDropDown<string>>(0);
            builder.AddAttribute(1, "Data", data);
            builder.AddAttribute(2, "Style", "width:100%");
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };

        /// <summary>
        /// Nullable date picker shown as day, month and four-digit year. It is bound the same way
        /// as the text box, through setValue and valueExpression.
        /// </summary>
        private RenderFragment CreateDatePicker(DateTime? value, Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression) => builder =>
        {
            builder.OpenComponent<RadzenDatePicker<DateTime?>>(0);
            builder.AddAttribute(1, "Style", "width:100%");
            builder.AddAttribute(2, "DateFormat", "dd/MM/yyyy");
            builder.AddAttribute(3, "Value", value);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
            builder.AddAttribute(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        };
    }
}
