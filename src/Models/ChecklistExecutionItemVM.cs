namespace BriviTro.Models
{
    // One check point of an execution as ChecklistmasterView shows it.
    public class ChecklistExecutionItemVM
    {
        public int DetailId { get; set; }
        public int ItemId { get; set; }
        public int SequenceNo { get; set; }
        public string CheckPoint { get; set; }
        public string Observation { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Completed is text, not a flag, so checks compare string values.
        /// </summary>
        public string Completed { get; set; }
    }
}
