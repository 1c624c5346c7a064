using System.Threading;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Belnetia;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esBelnetia calls of the portal's Belnetia grids and site import, on the routes and bodies of TalleRex.EnterpriseServer.WebServices's
    /// esBelnetiaController (esBelnetia/X). No controller of TalleRex.EnterpriseServer serves them: each screen answers as the server answers.
    /// </summary>
    public partial class esBelnetia : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        private T Post<T>(string route, object body)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<T, object>(
                EnviromentHelper.GetUri(route), body, true, CancellationToken.None));
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        public bool ImportBelnetiaSitesAllowed(int packageId) => Post<bool>("esBelnetia/ImportBelnetiaSitesAllowed", new { packageId });

        public GsmSite[] GetAllBelnetiaGSMSites(int packageId) => Post<GsmSite[]>("esBelnetia/GetAllBelnetiaGSMSites", new { packageId });

        public GsmSite[] GetBelnetiaGSMSitesForImport(int packageId) => Post<GsmSite[]>("esBelnetia/GetBelnetiaGSMSitesForImport", new { packageId });

        public GsmSitesPaged GetBelnetiaGSMSites(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
            => Post<GsmSitesPaged>("esBelnetia/GetBelnetiaGSMSites", new { packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows });

        public int ImportBelnetiaSites(int packageId, GsmSite[] sites) => Post<int>("esBelnetia/ImportBelnetiaSites", new { packageId, sites });

        public AgentsList GetBelnetiaAgentsBySite(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize, bool dispayNoContact, bool displayDeactivated)
            => Post<AgentsList>("esBelnetia/GetBelnetiaAgentsBySite", new { packageId, siteId, filterColumn, filterValue, sortColumn, startRow, pageSize, dispayNoContact, displayDeactivated });

        public SiteGroupsList GetSiteGroups(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize)
            => Post<SiteGroupsList>("esBelnetia/GetSiteGroups", new { packageId, siteId, filterColumn, filterValue, sortColumn, startRow, pageSize });
    }
}
