namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>Relinks a stored user licence row (O365UserLicenses.ID) to an offer: its OfferId and Name (no TalleRex.EnterpriseServer.DataBase procedure does it).</summary>
        void UpdateO365UserLicenseOffer(int id, string offerId, string name);
    }
}
