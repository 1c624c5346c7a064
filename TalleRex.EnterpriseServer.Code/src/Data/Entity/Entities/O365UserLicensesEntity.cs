using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of O365UserLicenses: a licence (Microsoft 365 offer and SKU) that a user account holds; the columns
    /// are the ones GetO365UserLicenses reads (TalleRex.EnterpriseServer.DataBase's migration 2173).
    /// </summary>
    public partial class O365UserLicensesEntity
    {
        [Key]
        public int ID { get; set; }
        public string OfferId { get; set; }
        public int ItemID { get; set; }
        public int AccountID { get; set; }
        public Guid SkuId { get; set; }
        public string Name { get; set; }
        public bool? IsExternal { get; set; }
    }
}
