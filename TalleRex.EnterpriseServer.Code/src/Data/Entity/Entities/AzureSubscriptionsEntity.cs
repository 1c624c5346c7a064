using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureSubscriptions (TalleRex.EnterpriseServer.DataBase's Migration2196): the short code an organization's Azure subscription is stored under.
    /// </summary>
    public partial class AzureSubscriptionsEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Code { get; set; }
        public int OrganizationItemId { get; set; }
        public Guid SubscriptionId { get; set; }
    }
}
