using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of OperationSystemFamilies (columns as TalleRex.EnterpriseServer.DataBase's Migration4892 create them).
    /// </summary>
    public partial class OperationSystemFamiliesEntity
    {
        [Key]
        public int Id { get; set; }
        public int OperationSystemId { get; set; }
        public int Major { get; set; }
        public string DisplayVersion { get; set; }
        public DateTime? EndOfServicingConsumer { get; set; }
        public DateTime? EndOfServicingEnterprise { get; set; }
        public DateTime? EndOfServicingLtsc { get; set; }

        [ForeignKey(nameof(OperationSystemId))] public OperationSystemsEntity OperationSystem { get; set; }
    }
}
