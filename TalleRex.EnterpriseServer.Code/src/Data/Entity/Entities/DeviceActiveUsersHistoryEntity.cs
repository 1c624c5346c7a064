using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceActiveUsersHistory (columns as TalleRex.EnterpriseServer.DataBase's Migration4350, Migration4353 create them).
    /// </summary>
    public partial class DeviceActiveUsersHistoryEntity
    {
        [Key]
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public Guid DeviceGuid { get; set; }
        public Guid UserGuid { get; set; }
        public DateTime LoginDate { get; set; }
    }
}
