using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectWiseIntuneSetting (columns as TalleRex.EnterpriseServer.DataBase's Migration4546 create them).
    /// </summary>
    public partial class ConnectWiseIntuneSettingEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int TicketId { get; set; }
        public int IntuneSettingCatalogId { get; set; }
        public int OutdatedType { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
