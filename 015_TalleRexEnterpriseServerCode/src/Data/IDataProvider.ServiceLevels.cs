using System.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>018's GetSupportServiceLevelLicenseOffers: the offers (column OfferId) the level requires.</summary>
        IDataReader GetSupportServiceLevelLicenseOffers(int levelId);

        /// <summary>018's SetSupportServiceLevelLicenseOffers: the level now requires exactly these offers.</summary>
        void SetSupportServiceLevelLicenseOffers(int levelId, string[] offerIds);
    }
}
