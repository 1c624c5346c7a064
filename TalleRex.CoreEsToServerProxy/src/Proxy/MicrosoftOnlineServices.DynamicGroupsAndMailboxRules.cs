/*
 * Wraps remote Exchange Online operations (data classifications, RMS templates, dynamic
 * distribution group settings, mailbox rules and transport rules) as blocking calls. Each method
 * builds a request body and passes it to the inherited SendPostRequestAsync along with an endpoint
 * taken from EnviromentHelper. It then waits on that call through AsyncHelpers.RunSync, so callers
 * get plain values rather than tasks. Every method checks IsSuccess on the returned result and
 * turns a failure into a general Exception carrying the Error text; otherwise it returns Data. The
 * methods use no fields of their own and do not depend on one another.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.CoreEsToServerProxy.Proxy.Base;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Sends the credentials object itself as the request body, not wrapped inside another
        /// object. If the call succeeds but Data is null, null is returned rather than an empty
        /// list.
        /// </summary>
        public List<ExchangeOnlineDataClassification> GetDataClassification(ExchangeOnlineCredentials credentials)
        {
            // The lambda means SendPostRequestAsync is only called when RunSync invokes it.
            // RunSync's returned result is read directly, which lets this non-async method hand
            // back the data.
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeOnlineDataClassification>, ExchangeOnlineCredentials>(EnviromentHelper.GetDataClassificationMos, credentials));
            if (!result.IsSuccess)
            {
                // Every failure becomes a plain Exception whose message is the Error text, so
                // callers cannot tell failure kinds apart by exception type.
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        /// <summary>
        /// Same shape as GetDataClassification: the bare credentials are posted, this time to the
        /// RMS template endpoint.
        /// </summary>
        public List<ExchangeOnlineRMSTemplate> GetRMSTemplate(ExchangeOnlineCredentials credentials)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeOnlineRMSTemplate>, ExchangeOnlineCredentials>(EnviromentHelper.GetRMSTemplateMos, credentials));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        /// <summary>
        /// The body is an anonymous object whose property names come from the variable names, here
        /// credentials and identity. Renaming either parameter renames the property handed to
        /// SendPostRequestAsync.
        /// </summary>
        public ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupEmailOptions, object>(EnviromentHelper.GetDynamicDistributionGroupEmailOptionsMos, new { credentials, identity }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        /// <summary>
        /// The endpoint's answer is requested as a string and converted with ToBool. A failed
        /// request throws instead of returning false.
        /// </summary>
        public bool UpdateDynamicDistributionGroupEmailOptions(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            var rslt = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.UpdateDynamicDistributionGroupEmailOptionsMos, new { credentials, group }));
            if (!rslt.IsSuccess)
            {
                throw new Exception(rslt.Error);
            }

            // IsSuccess only decides whether to throw; the returned bool comes solely from the
            // Data text.
            return rslt.Data.ToBool();
        }

        /// <summary>
        /// The message approval getter posts the group identity. Its matching updater posts the
        /// whole settings object under the property name group.
        /// </summary>
        public ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupMessageApproval, object>(EnviromentHelper.GetDynamicDistributionGroupMessageApprovalMos, new { credentials, identity }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        public bool UpdateDynamicDistributionGroupMessageApproval(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
        {
            // Same request shape as the other dynamic group updaters; only the endpoint and the
            // settings type differ.
            var rslt = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.UpdateDynamicDistributionGroupMessageApprovalMos, new { credentials, group }));
            if (!rslt.IsSuccess)
            {
                throw new Exception(rslt.Error);
            }

            return (rslt.Data).ToBool();
        }

        /// <summary>
        /// Delegation settings follow the same get and update pair pattern: identity in, settings
        /// object out.
        /// </summary>
        public ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupDelegation, object>(EnviromentHelper.GetDynamicDistributionGroupDelegationMos, new { credentials, identity }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        public bool UpdateDynamicDistributionGroupDelegation(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDelegation group)
        {
            // Converts the string answer with ToBool, like the other updaters, so a failed request
            // and a false result are reported differently.
            var rslt = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.UpdateDynamicDistributionGroupDelegationMos, new { credentials, group }));
            if (!rslt.IsSuccess)
            {
                throw new Exception(rslt.Error);
            }

            return (rslt.Data).ToBool();
        }

        /// <summary>
        /// Delivery management settings are read by identity and written back as a whole object by
        /// the following method.
        /// </summary>
        public ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupDeliveryManagement, object>(EnviromentHelper.GetDynamicDistributionGroupDeliveryManagementMos, new { credentials, identity }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        public bool UpdateDynamicDistributionGroupDeliveryManagement(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
        {
            var rslt = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.UpdateDynamicDistributionGroupDeliveryManagementMos, new { credentials, group }));
            if (!rslt.IsSuccess)
            {
                throw new Exception(rslt.Error);
            }

            return (rslt.Data).ToBool();
        }

        /// <summary>
        /// The MailTip updater is declared before its getter, but declaration order has no effect;
        /// it uses the same string-to-bool conversion as the other updaters.
        /// </summary>
        public bool UpdateDynamicDistributionGroupMailTip(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMailTip group)
        {
            var rslt = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.UpdateDynamicDistributionGroupMailTipMos, new { credentials, group }));
            if (!rslt.IsSuccess)
            {
                throw new Exception(rslt.Error);
            }

            return (rslt.Data).ToBool();
        }

        /// <summary>
        /// Posts credentials and identity and returns the MailTip settings object unchanged.
        /// </summary>
        public ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(ExchangeOnlineCredentials credentials, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupMailTip, object>(EnviromentHelper.GetDynamicDistributionGroupMailTipMos, new { credentials, identity }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        /// <summary>
        /// Mailbox rule calls add organizationId and accountName to the body alongside the rule
        /// identity. The endpoint's ResultObject is returned as is, so any outcome recorded inside
        /// it is left for the caller to inspect.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject RemoveMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(EnviromentHelper.MosRemoveMailboxRule, new { credentials, organizationId, accountName, identity }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        /// <summary>
        /// The body carries both the rule object and its identity as separate properties.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject UpdateMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, ExchangeOnlineMailboxRule rule, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(EnviromentHelper.MosUpdateMailboxRule, new { credentials, organizationId, accountName, rule, identity }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        /// <summary>
        /// moveUp is forwarded unchanged. Which way the rule moves, and what happens at either end
        /// of the list, is decided by the endpoint.
        /// </summary>
        public ResultObject MoveMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity, bool moveUp)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.MosMoveMailboxRule, new { credentials, organizationId, accountName, identity, moveUp }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Returns the endpoint's string answer unchanged, without the ToBool conversion the update
        /// methods apply.
        /// </summary>
        public string CreateMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, ExchangeOnlineMailboxRule rule)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.MosCreateMailboxRule, new { credentials, organizationId, accountName, rule }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Posts the bare credentials like the two getters at the top, but returns an array rather
        /// than a list.
        /// </summary>
        public ExchangeOnlineMailboxRuleMessageClassification[] GetMessageClassification(ExchangeOnlineCredentials credentials)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxRuleMessageClassification[], ExchangeOnlineCredentials>(EnviromentHelper.MosGetMessageClassification, credentials));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        /// <summary>
        /// Sends the organization, account name and identity with the credentials and returns the
        /// rule instances as an array; a null Data is passed through.
        /// </summary>
        public ExchangeOnlineMailboxRuleInstance[] GetMailboxRules(ExchangeOnlineCredentials credentials, string organizationid, string accountName, string identity)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxRuleInstance[], object>(EnviromentHelper.MosGetMailboxRules, new { credentials, organizationid, accountName, identity }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        /// <summary>
        /// getOnlyBasicInfo defaults to false and is always placed in the body, so callers that
        /// omit it still send an explicit false.
        /// </summary>
        public ExchangeOnlineTransportRule[] GetTransportRules(ExchangeOnlineCredentials credentials, string identity, bool getOnlyBasicInfo = false)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineTransportRule[], object>(EnviromentHelper.GetTransportRules, new { credentials, identity, getOnlyBasicInfo }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        /// <summary>
        /// Posts the full rule object and returns the endpoint's string answer unchanged.
        /// </summary>
        public string CreateTransportRule(ExchangeOnlineCredentials credentials, ExchangeOnlineTransportRule rule)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateTransportRule, new { credentials, rule }));
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;

        }

        /// <summary>
        /// Update and remove convert the endpoint's string with ToBool, like the dynamic group
        /// updaters.
        /// </summary>
        public bool UpdateTransportRule(ExchangeOnlineCredentials credentials, ExchangeOnlineTransportRule rule)
        {
            var rslt = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.UpdateTransportRule, new { credentials, rule }));
            if (!rslt.IsSuccess)
            {
                throw new Exception(rslt.Error);
            }

            return (rslt.Data).ToBool();
        }

        /// <summary>
        /// Only the rule identity is sent besides the credentials.
        /// </summary>
        public bool RemoveTransportRule(ExchangeOnlineCredentials credentials, string identity)
        {
            var rslt = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.RemoveTransportRule, new { credentials, identity }));
            if (!rslt.IsSuccess)
            {
                throw new Exception(rslt.Error);
            }

            return (rslt.Data).ToBool();
        }

  }
}
