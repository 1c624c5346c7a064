using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceConnectionAlertState (columns as TalleRex.EnterpriseServer.DataBase's Migration4818, TalleRex.Migration4955 create them).
    /// </summary>
    public partial class DeviceConnectionAlertStateEntity
    {
        [Key]
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public DateTime DisconnectedAt { get; set; }
        public DateTime? AlertSentAt { get; set; }
        public DateTime? ConnectedAt { get; set; }
    }
}
