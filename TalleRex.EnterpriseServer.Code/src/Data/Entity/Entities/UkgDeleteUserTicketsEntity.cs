using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of UkgDeleteUserTickets (TalleRex.EnterpriseServer.DataBase Migration 5041): the ConnectWise ticket UltiProController opened to confirm
    /// the deletion of a UKG terminated or on-leave user's account; removed once the account is deleted.
    /// </summary>
    public partial class UkgDeleteUserTicketsEntity
    {
        // The ConnectWise ticket id, as ConnectWise gave it.
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public int AccountId { get; set; }
        public int OrgItemId { get; set; }
        public DateTimeOffset CreatedTime { get; set; }
    }
}
