/*
 * Each method runs one Exchange Online mailbox or distribution group operation as a blocking POST
 * to an endpoint whose address is read from EnviromentHelper. Credentials and arguments go into
 * the request as an anonymous object, or the credentials object is sent alone for the two list
 * calls. AsyncHelpers.RunSync waits for the asynchronous send to finish, and a response whose
 * IsSuccess is false becomes a plain Exception holding response.Error. Getters return
 * response.Data, while setters only check for success. No method depends on another having been
 * called first.
 */
using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        #region MailTips

        /// <summary>
        /// The anonymous object's property names come from the parameter names, so renaming
        /// credentials or mailboxName here also renames the property sent to the endpoint.
        /// </summary>
        public ExchangeOnlineMailboxMailTips GetMailBoxMailTip(ExchangeOnlineCredentials credentials, string mailboxName)
        { 

            // The first type argument is the result type read into response.Data and the second is
            // the body type, which is Object because an anonymous type cannot be named.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxMailTips, Object>(EnviromentHelper.GetMailBoxMailTip, new { credentials, mailboxName }));

            // Every failure reaches the caller as the same Exception type with only the server's
            // error text, so callers cannot tell failure kinds apart by catching.
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// This is the non-generic overload: nothing is read back, and only IsSuccess decides
        /// whether the call throws.
        /// </summary>
        public void SetMailBoxMailTip(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMailTips mailtip)
        { 

            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailBoxMailTip, new { credentials, mailboxName, mailtip }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }
        #endregion
        #region EmailAddresses

        /// <summary>
        /// Unlike most methods here, credentials come last, so callers must pass the identity and
        /// account type strings first and in that order.
        /// </summary>
        public void SetMailboxType(string identity, string accountType, ExchangeOnlineCredentials credentials)
        { 

            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MosSetMailboxType, new { identity, accountType, credentials }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// All four values are forwarded unchanged with no local checks, so a call with
        /// enableForwarding false still sends any forwardingAccountName given.
        /// </summary>
        public void SetForwardingAddress(string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth, ExchangeOnlineCredentials credentials)
        { 

            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetForwardingAddress, new { accountName, enableForwarding, forwardingAccountName, forwardToBoth, credentials }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// This method takes an identity where the mail tip methods take a mailboxName, and the
        /// property sent is named identity to match.
        /// </summary>
        public List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(ExchangeOnlineCredentials credentials, string identity)
        {
             

            var response = AsyncHelpers.RunSync(() =>SendPostRequestAsync<List<ExchangeOnlineEmailAddress>, Object >(EnviromentHelper.GetMailboxEmailAddress, new { credentials, identity }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data; 
        }
        #endregion

        #region OutboundConnectorJournaling
        /// <summary>
        /// The credentials object itself is the body, so its fields are sent at the top level
        /// rather than nested under a credentials property as in the anonymous-object calls.
        /// </summary>
        public List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() =>SendPostRequestAsync< List<ExchangeOnlineOutboundConnector>, ExchangeOnlineCredentials>(EnviromentHelper.GetOutboundConnectorList, credentials));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }
        #endregion 

        /// <summary>
        /// The whole array goes in one request; a null or empty array is not checked here and
        /// reaches the endpoint as is.
        /// </summary>
        public void SetMailBoxAddresses(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineEmailAddress[] addresses)
        { 

            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailBoxAddresses, new { credentials, identity, addresses }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Only one address is sent, together with the recipient type that the call passes to the
        /// endpoint.
        /// </summary>
        public void AddMailBoxAddress(ExchangeOnlineCredentials credentials, string identity, string address, ExchangeOnlineRecipientType recipientType)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.AddMailBoxAddress, new { credentials, identity, address, recipientType }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// The read type differs from the update type taken by SetMailboxOrganization, so a fetched
        /// value cannot be passed straight back.
        /// </summary>
        public ExchangeOnlineMailboxOrganization GetMailboxOrganization(ExchangeOnlineCredentials credentials, string mailboxName)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxOrganization, object>(EnviromentHelper.GetMailboxOrganization, new { credentials, mailboxName }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The body property is named organization, and it carries the update type rather than the
        /// type GetMailboxOrganization returns.
        /// </summary>
        public void SetMailboxOrganization(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxOrganization, new { credentials, mailboxName, organization }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// For one mailbox, this call costs one round trip; GetMailboxesUsage covers many names in
        /// one request.
        /// </summary>
        public ExchangeOnlineMailboxUsage GetMailboxUsage(ExchangeOnlineCredentials credentials, string mailboxName)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxUsage, Object>(EnviromentHelper.GetMailboxUsage, new { credentials, mailboxName }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// All names travel in a single request and a single array comes back; a failure for the
        /// batch throws once rather than per mailbox.
        /// </summary>
        public ExchangeOnlineMailboxUsage[] GetMailboxesUsage(ExchangeOnlineCredentials credentials, string[] mailboxesNames)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxUsage[], Object>(EnviromentHelper.GetMailboxesUsage, new { credentials, mailboxesNames }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The result is ExchangeOnlineMailboxDelegation, and changes are written back with the
        /// separate update type that SetMailboxDelegation takes.
        /// </summary>
        public ExchangeOnlineMailboxDelegation GetMailboxDelegation(ExchangeOnlineCredentials credentials, string mailboxName)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxDelegation, Object>(EnviromentHelper.GetMailboxDelegation, new { credentials, mailboxName }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The update object is sent under the property name delegation along with the mailbox
        /// name.
        /// </summary>
        public void SetMailboxDelegation(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxDelegation, new { credentials, mailboxName, delegation }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// As with GetOutboundConnectorList, the credentials alone form the body, and the endpoint
        /// returns the group list as table items.
        /// </summary>
        public List<ExchangeOnlineDistributionGroupTableItem> GetExchangeOnlineDistributionGroups(ExchangeOnlineCredentials credentials)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeOnlineDistributionGroupTableItem>, ExchangeOnlineCredentials>(EnviromentHelper.GetExchangeOnlineDistributionGroups, credentials));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The read type is ExchangeOnlineMailboxMemberOf, while writing back uses the separate
        /// update type that SetMailboxMemberOf takes.
        /// </summary>
        public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(ExchangeOnlineCredentials credentials, string mailboxName)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxMemberOf, Object>(EnviromentHelper.GetMailboxMemberOf, new { credentials, mailboxName }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The update is sent under the property name memberOfList, which comes from the parameter
        /// name.
        /// </summary>
        public void SetMailboxMemberOf(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxMemberOf, new { credentials, mailboxName, memberOfList }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// The same features type is used for reading and writing, so a value fetched here can be
        /// changed and passed straight to SetMailboxFeatures.
        /// </summary>
        public ExchangeOnlineMailoboxFeatures GetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailoboxFeatures, Object>(EnviromentHelper.GetMailboxFeatures, new { credentials, mailboxName }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The features object is sent whole under the property name features, with no check that
        /// it differs from what the mailbox already holds.
        /// </summary>
        public void SetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailoboxFeatures features)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxFeatures, new { credentials, mailboxName, features }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// The whole group description is sent as newDistributionGroup, and nothing about the
        /// created group is read back.
        /// </summary>
        public void CreateDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateDistributionGroup newDistributionGroup)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.CreateDistributionGroup, new { credentials, newDistributionGroup }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Deletion goes through POST like every other call here, addressing the group by the
        /// identity string.
        /// </summary>
        public void DeleteDistributionGroup(ExchangeOnlineCredentials credentials, string identity)
        { 
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteDistributionGroup, new { credentials, identity }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

    }
}
