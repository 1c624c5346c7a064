using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureUsersSyncResult: when an organization's users were last synced with Entra ID
    /// and the delta link for the next run (columns as TalleRex.EnterpriseServer.DataBase's migrations 2227 and 4471 create them).
    /// </summary>
    public class AzureUsersSyncResultEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int OrganizationItemId { get; set; }
        public DateTime TimeOfLastSync { get; set; }
        public string DeltaUrl { get; set; }
        public bool DeltaIsFailed { get; set; }
    }
}
