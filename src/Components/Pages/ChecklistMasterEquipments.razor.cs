using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using BriviTro;
using Radzen;
using Radzen.Blazor;

namespace BriviTro.Components.Pages
{
    [Authorize]
    [Route("/checklist-master-equipments")]
    public partial class ChecklistMasterEquipments
    {
        [Inject]
        protected DialogService DialogService { get; set; }

        [Inject]
        protected NotificationService NotificationService { get; set; }

        [Inject]
        public AOL_MASTER_CHECKLISTService AOL_MASTER_CHECKLISTService { get; set; }

        protected IEnumerable<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMasterEquipment> checklistMasterEquipments;
        protected RadzenDataGrid<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMasterEquipment> grid0;
        protected string search = "";

        protected async Task Search(ChangeEventArgs args)
        {
            search = $"{args.Value}";
            await grid0.GoToPage(0);

            checklistMasterEquipments = await AOL_MASTER_CHECKLISTService.GetChecklistMasterEquipments(new Query
            {
                Filter = $@"i => i.ChecklistMaster.ChecklistNumber.Contains(@0) || i.ChecklistMaster.ChecklistName.Contains(@0) || i.EquipmentCode.Contains(@0) || i.EquipmentName.Contains(@0) || i.EquipmentType.Contains(@0) || i.Department.Contains(@0) || i.Location.Contains(@0) || i.Frequency.Contains(@0) || i.CreatedBy.Contains(@0)",
                FilterParameters = new object[] { search },
                Expand = "ChecklistMaster"
            });
        }

        protected override async Task OnInitializedAsync()
        {
            checklistMasterEquipments = await AOL_MASTER_CHECKLISTService.GetChecklistMasterEquipments(new Query
            {
                Filter = $@"i => i.ChecklistMaster.ChecklistNumber.Contains(@0) || i.ChecklistMaster.ChecklistName.Contains(@0) || i.EquipmentCode.Contains(@0) || i.EquipmentName.Contains(@0) || i.EquipmentType.Contains(@0) || i.Department.Contains(@0) || i.Location.Contains(@0) || i.Frequency.Contains(@0) || i.CreatedBy.Contains(@0)",
                FilterParameters = new object[] { search },
                Expand = "ChecklistMaster"
            });
        }

        protected async Task AddButtonClick(MouseEventArgs args)
        {
            await DialogService.OpenAsync<AddChecklistMasterEquipment>("Add ChecklistMasterEquipment", null, new DialogOptions { Resizable = false, Draggable = false });
            await grid0.Reload();
        }

        protected async Task EditRow(DataGridRowMouseEventArgs<BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMasterEquipment> args)
        {
            await DialogService.OpenAsync<EditChecklistMasterEquipment>("Edit ChecklistMasterEquipment", new Dictionary<string, object> { {"ChecklistEquipmentId", args.Data.ChecklistEquipmentId} }, new DialogOptions { Resizable = false, Draggable = false });
        }

        protected async Task GridDeleteButtonClick(MouseEventArgs args, BriviTro.Models.AOL_MASTER_CHECKLIST.ChecklistMasterEquipment checklistMasterEquipment)
        {
            try
            {
                if (await DialogService.Confirm("Are you sure you want to delete this record?") == true)
                {
                    var deleteResult = await AOL_MASTER_CHECKLISTService.DeleteChecklistMasterEquipment(checklistMasterEquipment.ChecklistEquipmentId);

                    if (deleteResult != null)
                    {
                        await grid0.Reload();
                    }
                }
            }
            catch (Exception)
            {
                NotificationService.Notify(new NotificationMessage { Severity = NotificationSeverity.Error, Summary = "Error", Detail = "Unable to delete ChecklistMasterEquipment" });
            }
        }

        protected async Task ExportClick(RadzenSplitButtonItem args)
        {
            if (args?.Value == "csv")
            {
                await AOL_MASTER_CHECKLISTService.ExportChecklistMasterEquipmentsToCSV(new Query
                {
                    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter)? "true" : grid0.Query.Filter)}",
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "ChecklistMaster",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ChecklistMasterEquipments");
            }

            if (args == null || args.Value == "xlsx")
            {
                await AOL_MASTER_CHECKLISTService.ExportChecklistMasterEquipmentsToExcel(new Query
                {
                    Filter = $@"{(string.IsNullOrEmpty(grid0.Query.Filter)? "true" : grid0.Query.Filter)}",
                    OrderBy = $@"{grid0.Query.OrderBy}",
                    Expand = "ChecklistMaster",
                    Select = string.Join(",", grid0.ColumnsCollection.Where(c => c.GetVisible() && !string.IsNullOrEmpty(c.Property)).Select(c => c.Property.Contains(".") ? c.Property + " as " + c.Property.Replace(".", "") : c.Property))
                }, "ChecklistMasterEquipments");
            }
        }
    }
}
