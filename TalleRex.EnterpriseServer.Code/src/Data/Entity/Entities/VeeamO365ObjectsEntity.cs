using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of VeeamO365Objects (columns as TalleRex.EnterpriseServer.DataBase's Migration3361, Migration4204 create them).
    /// </summary>
    public partial class VeeamO365ObjectsEntity
    {
        [Key]
        public int Id { get; set; }
        public string VeeamId { get; set; }
        public int Type { get; set; }
        public string Name { get; set; }
        public int JobId { get; set; }
        public DateTime? DeltedAt { get; set; }
        public bool IsArchived { get; set; }

        [ForeignKey(nameof(JobId))] public VeeamO365JobsEntity Job { get; set; }
    }
}
