using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of CustomersPendingForDelete: a Partner Center customer whose relationship removal has started
    /// (MicrosoftOnlineServicesController.UserSync/.UserImport: one row per tenant, dropped once the relationship is gone).
    /// No TalleRex.EnterpriseServer.DataBase migration creates the table; its columns are the ones those parts read and write.
    /// </summary>
    public partial class CustomersPendingForDeleteEntity
    {
        [Key]
        public Guid TenantId { get; set; }
        public string Name { get; set; }
        public DateTime StartDeleteTime { get; set; }
    }
}
