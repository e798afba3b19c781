/*
 * Maps one row of dbo.WorkLog: a single piece of work with its type, category, description, done
 * date, status and last updater. Optional before and after files are stored inline as bytes
 * together with their names. Every field except Id is nullable, and three 255-character extra text
 * inputs carry additional values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_WORK
{
    [Table("WorkLog", Schema = "dbo")]
    public class WorkLog
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [MaxLength(20)] public string?   WorkType        { get; set; }
        [MaxLength(50)] public string?   WorkCategory    { get; set; }
        public string?                   WorkDescription { get; set; }
        public DateTime?                 WorkDoneDate    { get; set; }
        [MaxLength(30)] public string?   WorkStatus      { get; set; }
        [MaxLength(100)] public string?  UpdatedBy       { get; set; }
        public DateTime?                 UpdatedDate     { get; set; }
        /// <summary>
        /// Each file name and its bytes are independent columns, so a name can be stored without
        /// data or the reverse.
        /// </summary>
        [MaxLength(255)] public string?  BeforeFileName  { get; set; }
        public byte[]?                   BeforeFileData  { get; set; }
        [MaxLength(255)] public string?  AfterFileName   { get; set; }
        public byte[]?                   AfterFileData   { get; set; }
        [MaxLength(255)] public string?  ExtraInput1     { get; set; }
        [MaxLength(255)] public string?  ExtraInput2     { get; set; }
        [MaxLength(255)] public string?  ExtraInput3     { get; set; }
    }
}
