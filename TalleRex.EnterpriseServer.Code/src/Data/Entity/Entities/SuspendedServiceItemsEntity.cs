using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of SuspendedServiceItems (TalleRex.EnterpriseServer.DataBase's Migration 4913): a suspended service item, at most one row
    /// per item, with the origin of the suspension (ServiceItemSuspendOrigin) and what the provider
    /// needs to bring the item back on resume.
    /// </summary>
    public partial class SuspendedServiceItemsEntity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ItemId { get; set; }
        public byte SuspendOrigin { get; set; }
        public DateTime SuspendedDate { get; set; }
        public int? SuspendedByUserId { get; set; }
        public string ProviderStateData { get; set; }
    }
}
