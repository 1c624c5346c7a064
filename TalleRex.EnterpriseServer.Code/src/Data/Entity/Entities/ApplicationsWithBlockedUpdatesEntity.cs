using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ApplicationsWithBlockedUpdates (columns as TalleRex.EnterpriseServer.DataBase's Migration4393 create them).
    /// </summary>
    public partial class ApplicationsWithBlockedUpdatesEntity
    {
        [Key]
        public int Id { get; set; }
        public int ApplicationId { get; set; }
        public int? OrgItemId { get; set; }

        [ForeignKey(nameof(ApplicationId))] public ApplicationsEntity Application { get; set; }
    }
}
