using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of ConnectWiseOrganizationLocation (columns as TalleRex.EnterpriseServer.DataBase's migrations create them).
    /// </summary>
    public partial class ConnectWiseOrganizationLocationEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int OrganizationLocationId { get; set; }
        public int CompanySiteId { get; set; }
        public DateTime MostRecentUpdateDateUtc { get; set; }
    }
}
