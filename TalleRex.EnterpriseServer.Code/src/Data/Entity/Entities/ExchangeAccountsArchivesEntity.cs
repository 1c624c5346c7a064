using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ExchangeAccountsArchives (the columns EsMapper copies to and from ExchangeAccountArchive).
    /// </summary>
    public partial class ExchangeAccountsArchivesEntity
    {
        public int AccountId { get; set; }
        public string Name { get; set; }
        public string ArchivePath { get; set; }
        public DateTime Date { get; set; }
        public int Type { get; set; }
        public long Size { get; set; }
    }
}
