/*
 * Maps one user entry of dbo.AzureAdUsers: a display name and contact fields, all nullable, plus
 * the time the entry was synced.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BriviTro.Models.LANRAVEX_Azure_User
{
    [Table("AzureAdUsers", Schema = "dbo")]
    public class AzureAdUser
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string? DisplayName { get; set; }

        public string? Email { get; set; }

        public string? UserPrincipalName { get; set; }

        public string? MobilePhone { get; set; }

        public string? Department { get; set; }

        /// <summary>
        /// This property is non-nullable, so an unset value is DateTime.MinValue, which still fits
        /// the datetime2 range.
        /// </summary>
        [Column(TypeName = "datetime2")]
        public DateTime SyncedOn { get; set; }
    }
}
