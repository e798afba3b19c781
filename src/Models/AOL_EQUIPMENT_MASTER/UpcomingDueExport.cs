/*
 * A plain row of ten text fields describing an equipment item and where it sits, plus a
 * non-nullable DueDate that reads as DateTime.MinValue when unset.
 */
namespace BriviTro.Models.AOL_EQUIPMENT_MASTER
{
    public class UpcomingDueExport
    {
        public string LocationArea { get; set; }
        public string LabName { get; set; }
        public string AssetNumber { get; set; }
        public string SerialNumber { get; set; }
        public string EquipmentName { get; set; }
        public string EquipmentID { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Priority { get; set; }
        public string Frequency { get; set; }
        public DateTime DueDate { get; set; }
    }
}
