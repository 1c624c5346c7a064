using System.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>TalleRex.EnterpriseServer.DataBase's GetSupportServiceLevelLicenseOffers: the offers (column OfferId) the level requires.</summary>
        IDataReader GetSupportServiceLevelLicenseOffers(int levelId);

        /// <summary>TalleRex.EnterpriseServer.DataBase's SetSupportServiceLevelLicenseOffers: the level now requires exactly these offers.</summary>
        void SetSupportServiceLevelLicenseOffers(int levelId, string[] offerIds);
    }
}
