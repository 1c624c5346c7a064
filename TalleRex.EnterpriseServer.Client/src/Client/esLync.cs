using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.HostedSolution.Skype;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The portal's proxy of the enterprise server's esLync service (Lync / Skype for Business users, federation
    /// domains, plans and response groups): each method posts its arguments, by name, to "esLync/&lt;method&gt;" and
    /// throws the server's error when the call fails. The argument names are those of the service's actions (the
    /// older web-service generation, TalleRex.EnterpriseServer.WebServices, is the only one that declares them).
    /// </summary>
    public partial class esLync : ServiceProxy
    {
        public TalleRex.Providers.ResultObjects.ValueResultObject<LyncUsersPaged> GetLyncUsersPaged(int itemId, string sortColumn, string sortDirection, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.ResultObjects.ValueResultObject<LyncUsersPaged>, object>(EnviromentHelper.GetUri("esLync/GetLyncUsersPaged"), new { itemId, sortColumn, sortDirection, startRow, maximumRows }));
            return response.EnsureSuccessWithData();
        }

        public TalleRex.Providers.ResultObjects.IntResult GetLyncUserCount(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.ResultObjects.IntResult, object>(EnviromentHelper.GetUri("esLync/GetLyncUserCount"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public LyncUser GetLyncUserGeneralSettings(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<LyncUser, object>(EnviromentHelper.GetUri("esLync/GetLyncUserGeneralSettings"), new { itemId, accountId }));
            return response.EnsureSuccessWithData();
        }

        public TalleRex.Providers.Common.ResultObject DeleteLyncUser(int itemId, int accountId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Common.ResultObject, object>(EnviromentHelper.GetUri("esLync/DeleteLyncUser"), new { itemId, accountId }));
            return response.EnsureSuccessWithData();
        }

        public LyncFederationDomain[] GetFederationDomains(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<LyncFederationDomain[], object>(EnviromentHelper.GetUri("esLync/GetFederationDomains"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public LyncUserPlan[] GetLyncUserPlans(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<LyncUserPlan[], object>(EnviromentHelper.GetUri("esLync/GetLyncUserPlans"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public RgsAgentGroup[] GetRgsAgentGroups(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RgsAgentGroup[], object>(EnviromentHelper.GetUri("esLync/GetRgsAgentGroups"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public bool RemoveRgsAgentGroup(int itemId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esLync/RemoveRgsAgentGroup"), new { itemId, name }));
            return response.EnsureSuccessWithData();
        }

        public RgsHolidaySet[] GetRgsHolidaySets(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RgsHolidaySet[], object>(EnviromentHelper.GetUri("esLync/GetRgsHolidaySets"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public RgsQueue[] GetRgsQueues(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RgsQueue[], object>(EnviromentHelper.GetUri("esLync/GetRgsQueues"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public bool RemoveRgsQueue(int itemId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esLync/RemoveRgsQueue"), new { itemId, name }));
            return response.EnsureSuccessWithData();
        }

        public RgsWorkflow[] GetRgsWorkflows(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RgsWorkflow[], object>(EnviromentHelper.GetUri("esLync/GetRgsWorkflows"), new { itemId }));
            return response.EnsureSuccessWithData();
        }

        public RgsWorkflow GetRgsWorkflow(int itemId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RgsWorkflow, object>(EnviromentHelper.GetUri("esLync/GetRgsWorkflow"), new { itemId, name }));
            return response.EnsureSuccessWithData();
        }

        public bool SetRgsWorkflow(int itemId, RgsWorkflow workflow)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esLync/SetRgsWorkflow"), new { itemId, workflow }));
            return response.EnsureSuccessWithData();
        }

        public bool RemoveRgsWorkflow(int itemId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esLync/RemoveRgsWorkflow"), new { itemId, name }));
            return response.EnsureSuccessWithData();
        }
    }
}
