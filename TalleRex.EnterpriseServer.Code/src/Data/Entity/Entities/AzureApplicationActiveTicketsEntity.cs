using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureApplicationActiveTickets: the ConnectWise ticket opened for an application whose credentials expire
    /// (Id is the ticket's id). No migration of TalleRex.EnterpriseServer.DataBase creates the table; its columns are the ones AzureApplicationsController sets.
    /// </summary>
    public partial class AzureApplicationActiveTicketsEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string ApplicationId { get; set; }
        public DateTime CreatedTime { get; set; }
        public int OrgItemId { get; set; }
    }
}
