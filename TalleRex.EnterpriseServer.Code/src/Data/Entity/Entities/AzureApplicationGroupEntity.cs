using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureApplicationGroup (Migration 4814): a named group of catalog applications.
    /// </summary>
    public partial class AzureApplicationGroupEntity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime CreatedDateUtc { get; set; }
        public DateTime UpdatedDateUtc { get; set; }

        public virtual ICollection<AzureApplicationGroupMemberEntity> AzureApplicationGroupMember { get; set; } = new List<AzureApplicationGroupMemberEntity>();
    }
}
