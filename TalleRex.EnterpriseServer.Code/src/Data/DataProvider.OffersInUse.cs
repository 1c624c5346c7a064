using System.Data;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // No TalleRex.EnterpriseServer.DataBase procedure reads the offers in use, so this is SQL over TalleRex.EnterpriseServer.DataBase's tables
    // (O365Offers, HostingPlanQuotas, Quotas), with the test GetHostingPlansForO365Offer uses.
    public partial class DataProvider
    {
        public O365Offer[] GetO365OffersInUse()
        {
            // An offer is in use when a hosting plan grants its seat quota ("Mos.O." + offerId) a non-zero value.
            var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
                "SELECT O.* FROM O365Offers AS O WHERE EXISTS (SELECT 1 FROM HostingPlanQuotas AS HPQ " +
                "INNER JOIN Quotas AS Q ON Q.QuotaID = HPQ.QuotaID WHERE Q.QuotaName = 'Mos.O.' + O.OfferId AND HPQ.QuotaValue <> 0)");
            return ObjectUtils.CreateListFromDataReader<O365Offer>(reader).ToArray();
        }
    }
}
