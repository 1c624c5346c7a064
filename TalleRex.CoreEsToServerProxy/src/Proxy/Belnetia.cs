/*
 * Wraps the remote operations for sites, site admins, agents, site groups and policies in blocking
 * calls. Each method gets its address from EnviromentHelper, sends a GET, POST or DELETE through
 * request helpers inherited from ServiceProxy, and waits for the result with AsyncHelpers.RunSync.
 * It then checks IsSuccess: on failure it throws, and on success it returns Data or simply
 * returns. The class keeps no state of its own between calls.
 */
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Belnetia;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public class Belnetia : ServiceProxy
    {
        public void TestSettings(BelnetiaSettings stgs)
        {
            // The method waits for RunSync to hand back the finished result before it checks it,
            // so callers get a plain synchronous method.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.TestSettings, stgs));
            // A failed result becomes a bare System.Exception that carries only the Error text, so
            // callers cannot tell one kind of failure from another by exception type.
            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public GsmSite GetGSMSite(string siteId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendGetRequestAsync<GsmSite>(EnviromentHelper.GetGSMSite(siteId)));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        public GsmSite[] GetGSMSites()
        {
            var result = AsyncHelpers.RunSync(() =>
                SendGetRequestAsync<GsmSite[]>(EnviromentHelper.GetGSMSites));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        public GsmAdmin[] GetGSMSiteAdmins(string siteId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendGetRequestAsync<GsmAdmin[]>(EnviromentHelper.GetGSMSiteAdmins(siteId)));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        public void ChangeSiteAdminAccessLevel(string siteId, GsmSiteAdminEditEntry[] admins)
        {
            // Member names of the anonymous body come from the variable names, so renaming siteId
            // or admins also renames what the request carries.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ChangeSiteAdminAccessLevel,
                new {siteId, admins}));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public string CreateGSMSite(GsmSite site)
        {
            // The first type argument is the response type and the second is the request type, so
            // the string returned here is whatever Data the call gives back.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, GsmSite>(EnviromentHelper.CreateGSMSite, site));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        public void EditGSMSite(GsmSite site)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.EditGSMSite, site));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public void DeactivateGSMSite(string siteId)
        {
            // This deactivation is sent as a GET that only reports success or failure; there is no
            // data to return.
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.DeactivateGSMSite(siteId)));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public AgentsList GetAgentsList(int pageSize, int pageNr, int noContactDays, string siteId,
            bool dispayNoContact,
            bool displayDeactivated, string filterValue)
        {
            // The type argument is object because the body is an anonymous type that cannot be
            // named. Its members take the parameter names exactly as spelled, dispayNoContact
            // included.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<AgentsList, object>(EnviromentHelper.GetAgentsList,
                new
                {
                    pageSize,
                    pageNr,
                    noContactDays,
                    siteId,
                    dispayNoContact,
                    displayDeactivated,
                    filterValue
                }));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        public void DeactivateEndpoints(string siteId, string[] endpointIDs)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeactivateEndpoints,
                new {siteId, endpointIDs}));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public AgentsList GetGSMSiteAgentDetail(string siteId, string endpointId)
        {
            // The detail for one endpoint comes back as an AgentsList, the same type the paged
            // list uses.
            var result =
                AsyncHelpers.RunSync(() => SendGetRequestAsync<AgentsList>(EnviromentHelper.GetGSMSiteAgentDetail(siteId,
                    endpointId)));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        public SiteGroupsList GetSiteGroups(string siteId)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<SiteGroupsList>(EnviromentHelper.GetSiteGroups(siteId)));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        public void EditSiteGroup(string siteId, SiteGroup group, int inheritance)
        {
            // The inheritance value is passed through unchanged; nothing here checks its range.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.EditSiteGroup,
                new {siteId, group, inheritance}));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public void CreateSiteGroup(SiteGroup group, string siteId)
        {
            // The parameters are declared as group then siteId, but the body names its members, so
            // that order does not affect what is sent.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateSiteGroup, new {siteId, group}));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public void DeleteSiteGroup(string siteId, string groupId)
        {
            // Both ids travel in the address, and no body is sent with the delete.
            var result = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.DeleteSiteGroup(siteId, groupId)));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
        }

        public SiteGroupsList GetSiteGroup(string siteId, string groupId)
        {
            // Even a single group is returned as a SiteGroupsList.
            var result =
                AsyncHelpers.RunSync(() =>
                    SendGetRequestAsync<SiteGroupsList>(EnviromentHelper.GetSiteGroup(siteId, groupId)));
            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }

        public SitePoliciesList GetGSMSitePolicies(string siteId)
        {
            var result =
                AsyncHelpers.RunSync(() =>
                    SendGetRequestAsync<SitePoliciesList>(EnviromentHelper.GetGSMSitePolicies(siteId)));
            // Data is returned exactly as the helper supplied it, with no checks here.
            if (!result.IsSuccess) throw new System.Exception(result.Error);
            return result.Data;
        }
    }
}
