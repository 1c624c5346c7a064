namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of Office365ServiceLevelOfferUpgrades (TalleRex.EnterpriseServer.DataBase's Migration4830: OfferId and ParentOfferId, together
    /// the key).
    /// </summary>
    [Microsoft.EntityFrameworkCore.PrimaryKey(nameof(OfferId), nameof(ParentOfferId))]
    public partial class Office365ServiceLevelOfferUpgradesEntity
    {
        public string OfferId { get; set; }
        public string ParentOfferId { get; set; }
    }
}
