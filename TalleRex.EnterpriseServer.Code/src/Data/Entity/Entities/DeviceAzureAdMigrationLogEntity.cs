using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of DeviceAzureAdMigrationLog (columns as TalleRex.EnterpriseServer.DataBase's Migration4651 create them).
    /// </summary>
    public partial class DeviceAzureAdMigrationLogEntity
    {
        [Key]
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public int OldStatus { get; set; }
        public int NewStatus { get; set; }
        public int Source { get; set; }
        public string Description { get; set; }
        public DateTime Date { get; set; }
    }
}
