using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of GdapTickets: the ConnectWise ticket opened for an expiring GDAP admin relationship.
    /// Id is the ConnectWise ticket id (MicrosoftOnlineServicesController.GdapTicketsAndO365Groups stores it as the key).
    /// No TalleRex.EnterpriseServer.DataBase migration creates this table; the columns are the ones the GDAP check reads and writes.
    /// </summary>
    public class GdapTicketsEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string AdminRelationshipId { get; set; }
        public int OrgItemId { get; set; }
        public DateTimeOffset CreatedTime { get; set; }
    }
}
