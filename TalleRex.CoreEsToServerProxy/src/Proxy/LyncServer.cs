/*
 * Forwards Lync/Skype hosted-solution operations as HTTP requests through the send helpers
 * inherited from Base.ServiceProxy, with EnviromentHelper supplying each endpoint. These cover
 * organizations, users, federation domains, policies, user import and response-group objects.
 * Every method builds an endpoint, sends the request, wraps the task in AsyncHelpers.RunSync so
 * the caller gets a plain value, then throws on failure or returns the response data. A fixed
 * endpoint member is used when the data goes in a body, and a builder call when identifiers go in
 * the URL. The class declares no fields, so nothing is carried between calls here.
 */
using TalleRex.Providers.HostedSolution;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.HostedSolution.Skype;
using System;
using System.Collections.Generic;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Each public method is a synchronous facade over one remote call: callers receive either the
    /// converted result or an Exception, never the response wrapper.
    /// </summary>
    public class LyncServer : Base.ServiceProxy
    {
        #region Organization
        /// <summary>
        /// Sends the seven settings as one anonymous object and returns the server's string
        /// unchanged, so the endpoint defines what that string means.
        /// </summary>
        public string CreateOrganization(string organizationId, string sipDomain, bool enableConferencing, bool enableConferencingVideo, int maxConferenceSize, bool enabledFederation, bool enabledEnterpriseVoice)
        {
            // Anonymous-object member names come from the parameter names, so renaming a parameter
            // here also renames the field in the request body.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.LyncCreateOrganization, new { organizationId, sipDomain, enableConferencing, enableConferencingVideo, maxConferenceSize, enabledFederation, enabledEnterpriseVoice }));
            if (!response.IsSuccess)
            {
                // The failure is a plain System.Exception whose message is only response.Error, so
                // callers cannot tell kinds of failure apart by type; if Error is null, .NET
                // substitutes its default exception message.
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// The organization id is placed into the URL by
        /// EnviromentHelper.LyncGetOrganizationTenantId rather than sent as a body.
        /// </summary>
        public string GetOrganizationTenantId(string organizationId)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.LyncGetOrganizationTenantId(organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public bool DeleteOrganization(string organizationId, string sipDomain)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.LyncDeleteOrganization, new { organizationId, sipDomain }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            // The flag comes from passing the string payload through ToBool, so true or false
            // depends on the text the server sends; a response with IsSuccess false throws before
            // this point.
            return response.Data.ToBool();
        }
        #endregion Organization

        #region User
        /// <summary>
        /// The LyncUserPlan object is embedded whole under the member name plan, next to the
        /// organization id and UPN.
        /// </summary>
        public bool CreateUser(string organizationId, string userUpn, LyncUserPlan plan)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.LyncCreateUser, new { organizationId, userUpn, plan }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        /// <summary>
        /// Although it only reads settings, this uses a POST with the ids in the body and returns
        /// the decoded LyncUser as is.
        /// </summary>
        public LyncUser GetLyncUserGeneralSettings(string organizationId, string userUpn)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<LyncUser, object>(EnviromentHelper.GetLyncUserGeneralSettings, new { organizationId, userUpn }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// Takes the full LyncUser to write, so it pairs with GetLyncUserGeneralSettings for a
        /// read, edit and write-back of the same user.
        /// </summary>
        public bool SetLyncUserGeneralSettings(string organizationId, string userUpn, LyncUser lyncUser)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.SetLyncUserGeneralSettings, new { organizationId, userUpn, lyncUser }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        /// <summary>
        /// Same body layout as CreateUser, sent to the SetLyncUserPlan endpoint instead.
        /// </summary>
        public bool SetLyncUserPlan(string organizationId, string userUpn, LyncUserPlan plan)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.SetLyncUserPlan, new { organizationId, userUpn, plan }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        /// <summary>
        /// Unlike the other user calls, no organization id is sent; the UPN alone identifies the
        /// user.
        /// </summary>
        public bool DeleteUser(string userUpn)
        {
            // The body is the bare UPN string rather than an object, which is why the second type
            // argument is string.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, string>(EnviromentHelper.LyncDeleteUser, userUpn));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }
        #endregion User


        #region FederationDomainMethods
        /// <summary>
        /// Returns the array exactly as decoded; the organization id travels in the URL built by
        /// LyncGetFederationDomains.
        /// </summary>
        public LyncFederationDomain[] GetFederationDomains(string organizationId)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<LyncFederationDomain[]>(EnviromentHelper.LyncGetFederationDomains(organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// Both the domain name and its proxy FQDN go in the POST body with the organization id.
        /// </summary>
        public bool AddFederationDomain(string organizationId, string domainName, string proxyFqdn)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.LyncAddFederationDomain, new { organizationId, domainName, proxyFqdn }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        public bool RemoveFederationDomain(string organizationId, string domainName)
        {
            // Removal uses a DELETE whose URL carries both the organization id and the domain
            // name, so no body is sent.
            var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync<string>(EnviromentHelper.LyncRemoveFederationDomain(organizationId, domainName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }
        #endregion FederationDomainMethods

        #region LyncPolicyMethods
        /// <summary>
        /// The only method with no result: success is signalled just by returning without an
        /// exception.
        /// </summary>
        public void ReloadConfiguration()
        {
            // The non-generic SendGetRequestAsync decodes no data; only IsSuccess and Error are
            // read.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.LyncReloadConfiguration));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Both the policy type and the name are handed to the URL builder.
        /// </summary>
        public string[] GetPolicyList(LyncPolicyType type, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.LyncGetPolicyList(type, name)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }
        #endregion LyncPolicyMethods

        #region ExchangeLyncMethods
        public OrganizationUser[] GetUsersForImport(OrganizationUser[] users)
        {
            // Returns the array decoded from the response rather than the input array, so callers
            // should use the returned set.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUser[], OrganizationUser[]>(EnviromentHelper.LyncGetUsersForImport, users));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// The user object and grouping Guid are sent in one body with no check on either here.
        /// </summary>
        public Boolean SetUserGroupingID(OrganizationUser user, Guid groupingId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.LyncSetUserGroupingID, new { user, groupingId }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        #endregion ExchangeLyncMethods

        #region Rgs

        #region Agent Group
        /// <summary>
        /// Any filtering by namePrefix is left to the remote side; the list is returned unchanged.
        /// </summary>
        public List<RgsAgentGroup> GetRgsAgentGroups(string organizationId, string namePrefix)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<RgsAgentGroup>>(EnviromentHelper.GetRgsAgentGroups(organizationId, namePrefix)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public RgsAgentGroup GetRgsAgentGroup(string organizationId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<RgsAgentGroup>(EnviromentHelper.GetRgsAgentGroup(organizationId, name)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// The whole group object goes in the body under the member name group, beside the
        /// organization id.
        /// </summary>
        public bool SetRgsAgentGroup(string organizationId, RgsAgentGroup group)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.SetRgsAgentGroup, new { organizationId, group }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        /// <summary>
        /// Follows the same DELETE pattern as RemoveFederationDomain, identifying the group only
        /// through the URL.
        /// </summary>
        public bool RemoveRgsAgentGroup(string organizationId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync<string>(EnviromentHelper.RemoveRgsAgentGroup(organizationId, name)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }
        #endregion Agent Group

        #region Queue
        /// <summary>
        /// Queues mirror the agent-group calls: list by prefix, get by name, set by body and remove
        /// by DELETE URL.
        /// </summary>
        public List<RgsQueue> GetRgsQueues(string organizationId, string namePrefix)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<RgsQueue>>(EnviromentHelper.GetRgsQueues(organizationId, namePrefix)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public RgsQueue GetRgsQueue(string organizationId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<RgsQueue>(EnviromentHelper.GetRgsQueue(organizationId, name)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        /// <summary>
        /// The queue is posted under the member name queue, so renaming the parameter renames that
        /// body field.
        /// </summary>
        public bool SetRgsQueue(string organizationId, RgsQueue queue)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.SetRgsQueue, new { organizationId, queue }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        public bool RemoveRgsQueue(string organizationId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync<string>(EnviromentHelper.RemoveRgsQueue(organizationId, name)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }
        #endregion Queue

        #region Holiday Set
        /// <summary>
        /// Holiday sets are only listed, by organization id with no name filter; this class has no
        /// get, set or remove call for them.
        /// </summary>
        public List<RgsHolidaySet> GetRgsHolidaySets(string organizationId)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<RgsHolidaySet>>(EnviromentHelper.GetRgsHolidaySets(organizationId)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }
        #endregion Holiday Set

        #region Workflow
        /// <summary>
        /// Workflows repeat the queue and agent-group pattern with their own EnviromentHelper
        /// endpoints.
        /// </summary>
        public List<RgsWorkflow> GetRgsWorkflows(string organizationId, string namePrefix)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<RgsWorkflow>>(EnviromentHelper.GetRgsWorkflows(organizationId, namePrefix)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public RgsWorkflow GetRgsWorkflow(string organizationId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<RgsWorkflow>(EnviromentHelper.GetRgsWorkflow(organizationId, name)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data;
        }

        public bool SetRgsWorkflow(string organizationId, RgsWorkflow workflow)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.SetRgsWorkflow, new { organizationId, workflow }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        /// <summary>
        /// Like every method here, a failed response throws rather than returning false, so false
        /// only comes from the reply text.
        /// </summary>
        public bool RemoveRgsWorkflow(string organizationId, string name)
        {
            var response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync<string>(EnviromentHelper.RemoveRgsWorkflow(organizationId, name)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }
        #endregion Workflow
        #endregion Rgs
    }
}
