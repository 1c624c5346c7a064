using System.ComponentModel;
using System.Diagnostics;
using System.Web.Http;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using ResultObjects = TalleRex.Providers.ResultObjects;
using HostedSolution = TalleRex.Providers.HostedSolution;
using System.Runtime.CompilerServices;

using TalleRex.EnterpriseServer.Base.Server;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer.WebApi;

namespace TalleRex.EnterpriseServer.WebServices
{
    [DesignerCategory("")]
    [ToolboxItem(false)]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [RoutePrefix("esLync")]
    [SecurityPolicy("ServerPolicy")]
    [DebuggerStepThrough]
    public class esLyncController : ApiController
    {
        esLync _service = new esLync();

        #region Lync Users

        [HttpPost]
        [Route("CreateLyncUser/{itemId}/{accountId}/{lyncUserPlanId}")]
        [MethodAccess("SpaceExchangeServer", "lync_users", RoleAccessType.Create)]
        public ResultObjects.LyncUserResult CreateLyncUser(int itemId, int accountId, int lyncUserPlanId)
        {
            return _service.CreateLyncUser(itemId, accountId, lyncUserPlanId);
        }

        [HttpDelete]
        [Route("DeleteLyncUser/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "lync_users", RoleAccessType.Delete)]
        public TalleRex.Providers.Common.ResultObject DeleteLyncUser(int itemId, int accountId)
        {
            return _service.DeleteLyncUser(itemId, accountId);
        }

        [FromBody]
        public class GetLyncUsersPagedArgs
        {
            public int itemId;
            public string sortColumn { get; set; }
            public string sortDirection { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [HttpPost]
        [Route("GetLyncUsersPaged")]
        public ResultObjects.LyncUsersPagedResult GetLyncUsersPaged([FromBody] GetLyncUsersPagedArgs body)
        {
            return _service.GetLyncUsersPaged(body.itemId, body.sortColumn, body.sortDirection,
                body.startRow, body.maximumRows);
        }

        [HttpGet]
        [Route("GetLyncUsersByPlanId/{itemId}/{planId}")]
        public List<HostedSolution.LyncUser> GetLyncUsersByPlanId(int itemId, int planId)
        {
            return _service.GetLyncUsersByPlanId(itemId, planId);
        }

        [HttpGet]
        [Route("GetLyncUserCount/{itemId}")]
        public ResultObjects.IntResult GetLyncUserCount(int itemId)
        {
            return _service.GetLyncUserCount(itemId);
        }

        [HttpGet]
        [Route("GetLyncUsersForImport/{itemId}")]
        public HostedSolution.OrganizationUser[] GetLyncUsersForImport(int itemId)
        {
            return _service.GetLyncUsersForImport(itemId);
        }

        [HttpPost]
        [Route("ImportUsersToLync/{itemId}")]
        public ResultObjects.LyncUserResult ImportUsersToLync(int itemId, [FromBody] HostedSolution.OrganizationUser[] users)
        {
            return _service.ImportUsersToLync(itemId, users);
        }

        #endregion

        #region User Plans

        [HttpGet]
        [Route("GetLyncUserPlans/{itemId}")]
        public List<HostedSolution.LyncUserPlan> GetLyncUserPlans(int itemId)
        {
            return _service.GetLyncUserPlans(itemId);
        }

        [HttpGet]
        [Route("GetLyncUserPlan/{itemId}/{lyncUserPlanId}")]
        [MethodAccess("SpaceExchangeServer", "lync_userplans", RoleAccessType.Read)]
        public HostedSolution.LyncUserPlan GetLyncUserPlan(int itemId, int lyncUserPlanId)
        {
            return _service.GetLyncUserPlan(itemId, lyncUserPlanId);
        }

        [HttpPost]
        [Route("AddLyncUserPlan/{itemId}")]
        [MethodAccess("SpaceExchangeServer", "lync_userplans", RoleAccessType.Write)]
        public int AddLyncUserPlan(int itemId, [FromBody] HostedSolution.LyncUserPlan lyncUserPlan)
        {
            return _service.AddLyncUserPlan(itemId, lyncUserPlan);
        }

        [HttpPatch]
        [Route("UpdateLyncUserPlan/{itemId}")]
        [MethodAccess("SpaceExchangeServer", "lync_userplans", RoleAccessType.Write)]
        public int UpdateLyncUserPlan(int itemId, [FromBody] HostedSolution.LyncUserPlan lyncUserPlan)
        {
            return _service.UpdateLyncUserPlan(itemId, lyncUserPlan);
        }

        [HttpDelete]
        [Route("DeleteLyncUserPlan/{itemId}/{lyncUserPlanId}")]
        [MethodAccess("SpaceExchangeServer", "lync_userplans", RoleAccessType.Delete)]
        public int DeleteLyncUserPlan(int itemId, int lyncUserPlanId)
        {
            return _service.DeleteLyncUserPlan(itemId, lyncUserPlanId);
        }

        [HttpPatch]
        [Route("SetOrganizationDefaultLyncUserPlan/{itemId}/{lyncUserPlanId}")]
        public int SetOrganizationDefaultLyncUserPlan(int itemId, int lyncUserPlanId)
        {
            return _service.SetOrganizationDefaultLyncUserPlan(itemId, lyncUserPlanId);
        }

        [HttpGet]
        [Route("GetLyncUserGeneralSettings/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "lync_users", RoleAccessType.Read)]
        public HostedSolution.LyncUser GetLyncUserGeneralSettings(int itemId, int accountId)
        {
            return _service.GetLyncUserGeneralSettings(itemId, accountId);
        }

        [FromBody]
        public class SetLyncUserGeneralSettingsArgs
        {
            public int itemId;
            public int accountId;
            public string sipAddress { get; set; }
            public string lineUri { get; set; }
        }

        [HttpPost]
        [Route("SetLyncUserGeneralSettings")]
        [MethodAccess("SpaceExchangeServer", "lync_users", RoleAccessType.Write)]
        public ResultObjects.LyncUserResult SetLyncUserGeneralSettings([FromBody] SetLyncUserGeneralSettingsArgs body)
        {
            return _service.SetLyncUserGeneralSettings(body.itemId, body.accountId, body.sipAddress, body.lineUri);
        }

        [HttpPatch]
        [Route("SetUserLyncPlan/{itemId}/{accountId}/{lyncUserPlanId}")]
        [MethodAccess("SpaceExchangeServer", "lync_users", RoleAccessType.Write)]
        public ResultObjects.LyncUserResult SetUserLyncPlan(int itemId, int accountId, int lyncUserPlanId)
        {
            return _service.SetUserLyncPlan(itemId, accountId, lyncUserPlanId);
        }

        #endregion

        #region Federation domains

        [HttpGet]
        [Route("GetFederationDomains/{itemId}")]
        public HostedSolution.LyncFederationDomain[] GetFederationDomains(int itemId)
        {
            return _service.GetFederationDomains(itemId);
        }

        [HttpPost]
        [Route("AddFederationDomain/{itemId}/{domainName}")]
        [MethodAccess("SpaceExchangeServer", "lync_federationdomains", RoleAccessType.Create)]
        public ResultObjects.LyncUserResult AddFederationDomain(int itemId, string domainName, [FromBody] string proxyFqdn)
        {
            return _service.AddFederationDomain(itemId, domainName, proxyFqdn);
        }

        [HttpDelete]
        [Route("RemoveFederationDomain/{itemId}/{domainName}")]
        [MethodAccess("SpaceExchangeServer", "lync_federationdomains", RoleAccessType.Delete)]
        public ResultObjects.LyncUserResult RemoveFederationDomain(int itemId, string domainName)
        {
            return _service.RemoveFederationDomain(itemId, domainName);
        }
        #endregion

        #region Policies

        [HttpGet]
        [Route("GetPolicyList/{itemId}/{type}/{name}")]
        public string[] GetPolicyList(int itemId, HostedSolution.LyncPolicyType type, string name)
        {
            return _service.GetPolicyList(itemId, type, name);
        }
        #endregion

        #region RGS Agent Groups

        [HttpGet]
        [Route("GetRgsAgentGroups/{itemId}")]
        public List<HostedSolution.RgsAgentGroup> GetRgsAgentGroups(int itemId)
        {
            return _service.GetRgsAgentGroups(itemId);
        }

        [HttpGet]
        [Route("GetRgsAgentGroup/{itemId}/{name}")]
        public HostedSolution.RgsAgentGroup GetRgsAgentGroup(int itemId, string name)
        {
            return _service.GetRgsAgentGroup(itemId, name);
        }

        [HttpPatch]
        [Route("SetRgsAgentGroup/{itemId}")]
        public bool SetRgsAgentGroup(int itemId, [FromBody] HostedSolution.RgsAgentGroup group)
        {
            return _service.SetRgsAgentGroup(itemId, group);
        }

        [HttpDelete]
        [Route("RemoveRgsAgentGroup/{itemId}/{name}")]
        public bool RemoveRgsAgentGroup(int itemId, string name)
        {
            return _service.RemoveRgsAgentGroup(itemId, name);
        }
        #endregion

        #region Holiday Sets

        [HttpGet]
        [Route("GetRgsHolidaySets/{itemId}")]
        public List<HostedSolution.RgsHolidaySet> GetRgsHolidaySets(int itemId)
        {
            return _service.GetRgsHolidaySets(itemId);
        }
        #endregion

        #region RGS Queues

        [HttpGet]
        [Route("GetRgsQueues/{itemId}")]
        public List<HostedSolution.RgsQueue> GetRgsQueues(int itemId)
        {
            return _service.GetRgsQueues(itemId);
        }

        [HttpGet]
        [Route("GetRgsQueue/{itemId}/{name}")]
        public HostedSolution.RgsQueue GetRgsQueue(int itemId, string name)
        {
            return _service.GetRgsQueue(itemId, name);
        }

        [HttpPatch]
        [Route("SetRgsQueue/{itemId}")]
        public bool SetRgsQueue(int itemId, [FromBody] HostedSolution.RgsQueue queue)
        {
            return _service.SetRgsQueue(itemId, queue);
        }

        [HttpDelete]
        [Route("RemoveRgsQueue/{itemId}/{name}")]
        public bool RemoveRgsQueue(int itemId, string name)
        {
            return _service.RemoveRgsQueue(itemId, name);
        }
        #endregion


        #region RGS wokflows

        [HttpGet]
        [Route("GetRgsWorkflows/{itemId}")]
        public List<HostedSolution.RgsWorkflow> GetRgsWorkflows(int itemId)
        {
            return _service.GetRgsWorkflows(itemId);
        }

        [HttpGet]
        [Route("GetRgsWorkflow/{itemId}/{name}")]
        public HostedSolution.RgsWorkflow GetRgsWorkflow(int itemId, string name)
        {
            return _service.GetRgsWorkflow(itemId, name);
        }

        [HttpPatch]
        [Route("SetRgsWorkflow/{itemId}")]
        public bool SetRgsWorkflow(int itemId, [FromBody] HostedSolution.RgsWorkflow workflow)
        {
            return _service.SetRgsWorkflow(itemId, workflow);
        }

        [HttpDelete]
        [Route("RemoveRgsWorkflow/{itemId}/{name}")]
        public bool RemoveRgsWorkflow(int itemId, string name)
        {
            return _service.RemoveRgsWorkflow(itemId, name);
        }
        #endregion
    }
}
