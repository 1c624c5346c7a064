using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of OperationSystems (columns as TalleRex.EnterpriseServer.DataBase's Migration4025 create them).
    /// </summary>
    public partial class OperationSystemsEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }

        [InverseProperty(nameof(OperationSystemFamiliesEntity.OperationSystem))] public ICollection<OperationSystemFamiliesEntity> Families { get; set; } = new List<OperationSystemFamiliesEntity>();
    }
}
