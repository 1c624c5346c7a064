using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeAccountsArchivesEntity
    {
        // The table's key (ArchiveTransferLog's foreign key, TalleRex.EnterpriseServer.DataBase Migration 4716, references it).
        [Key]
        public int ID { get; set; }
    }
}
