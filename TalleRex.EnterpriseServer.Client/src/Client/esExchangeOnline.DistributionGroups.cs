using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    ///<summary>End User portal</summary>
    public partial class esExchangeOnline : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        ///<summary>Save primary feature of Exchange Online mailbox</summary>
        ///<param name="itemId"></param>
        ///<param name="mailboxName"></param>
        ///<param name="features"></param>
        ///<param name="accountId"></param>
        public void SaveMailboxFeatures(System.Int32 itemId, System.String mailboxName, TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures features, System.Int32 accountId)
        {
            // The sync overloads block the calling thread on the same POST that the Async twin
            // awaits, so both must keep the same route and payload names or the server sees two
            // different contracts.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SaveMailboxFeatures"), new { itemId = itemId, mailboxName = mailboxName, features = features, accountId = accountId }));
            // A failed response is never returned to the caller: it is turned into an exception
            // here, so callers can treat a normal return as success.
            if (!response.IsSuccess)
            {
                // GetException builds the exception from the server response, so the error the
                // caller sees comes from the remote side, not from this client.
                throw response.GetException();
            }    
        }
        ///<summary>Save primary feature of Exchange Online mailbox</summary>
        ///<param name="itemId"></param>
        ///<param name="mailboxName"></param>
        ///<param name="features"></param>
        ///<param name="accountId"></param>
        public async Task SaveMailboxFeaturesAsync(System.Int32 itemId, System.String mailboxName, TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures features, System.Int32 accountId)
        {
            // Awaited instead of run through AsyncHelpers.RunSync, so this version does not hold
            // the calling thread while the request is in flight.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SaveMailboxFeatures"), new { itemId = itemId, mailboxName = mailboxName, features = features, accountId = accountId });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        ///<remarks>This method is being used to migrate old rules to new role. Not for end user</remarks>
        ///<param name="itemId"></param>
        ///<param name="mailboxName"></param>
        public void StartManagedFolderAssistant(System.Int32 itemId, System.String mailboxName)
        {
            // The route string must match the server action name exactly; only the itemId and
            // mailboxName members of the anonymous object are sent, under those names.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/StartManagedFolderAssistant"), new { itemId = itemId, mailboxName = mailboxName }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }    
        }
        ///<remarks>This method is being used to migrate old rules to new role. Not for end user</remarks>
        ///<param name="itemId"></param>
        ///<param name="mailboxName"></param>
        public async Task StartManagedFolderAssistantAsync(System.Int32 itemId, System.String mailboxName)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/StartManagedFolderAssistant"), new { itemId = itemId, mailboxName = mailboxName });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        ///<remarks>Mailbox settings/Mailbox feature is not using this method. Method is new SaveMailboxFeatures.</remarks>
        ///<param name="itemId"></param>
        ///<param name="mailboxName"></param>
        ///<param name="messageCopyForSentAsEnabled"></param>
        public void SetMailboxMessageCopyForSentAsEnabled(System.Int32 itemId, System.String mailboxName, System.Boolean messageCopyForSentAsEnabled)
        {
            // The payload member is named messageCopyForSentAsEnabled to match the server
            // parameter; renaming the local or the member changes what the server binds.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxMessageCopyForSentAsEnabled"), new { itemId = itemId, mailboxName = mailboxName, messageCopyForSentAsEnabled = messageCopyForSentAsEnabled }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }    
        }
        ///<remarks>Mailbox settings/Mailbox feature is not using this method. Method is new SaveMailboxFeatures.</remarks>
        ///<param name="itemId"></param>
        ///<param name="mailboxName"></param>
        ///<param name="messageCopyForSentAsEnabled"></param>
        public async Task SetMailboxMessageCopyForSentAsEnabledAsync(System.Int32 itemId, System.String mailboxName, System.Boolean messageCopyForSentAsEnabled)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxMessageCopyForSentAsEnabled"), new { itemId = itemId, mailboxName = mailboxName, messageCopyForSentAsEnabled = messageCopyForSentAsEnabled });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        ///<remarks>Mailbox settings/Mailbox feature is not using this method. Method is new SaveMailboxFeatures.</remarks>
        ///<param name="itemId"></param>
        ///<param name="mailboxName"></param>
        ///<param name="messageCopyForSendOnBehalfEnabled"></param>
        public void SetMailboxMessageCopyForSendOnBehalfEnabled(System.Int32 itemId, System.String mailboxName, System.Boolean messageCopyForSendOnBehalfEnabled)
        {
            // Same shape as the SentAs call, but with a different route and flag name, so the two
            // settings are saved by separate requests.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxMessageCopyForSendOnBehalfEnabled"), new { itemId = itemId, mailboxName = mailboxName, messageCopyForSendOnBehalfEnabled = messageCopyForSendOnBehalfEnabled }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }    
        }
        ///<remarks>Mailbox settings/Mailbox feature is not using this method. Method is new SaveMailboxFeatures.</remarks>
        ///<param name="itemId"></param>
        ///<param name="mailboxName"></param>
        ///<param name="messageCopyForSendOnBehalfEnabled"></param>
        public async Task SetMailboxMessageCopyForSendOnBehalfEnabledAsync(System.Int32 itemId, System.String mailboxName, System.Boolean messageCopyForSendOnBehalfEnabled)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxMessageCopyForSendOnBehalfEnabled"), new { itemId = itemId, mailboxName = mailboxName, messageCopyForSendOnBehalfEnabled = messageCopyForSendOnBehalfEnabled });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        ///<summary>Check if the domain is accepted in Exchange server</summary>
        ///<remarks>This method is being used in Exchange domain controller page to check if domain accepted before create new bulk of domains</remarks>
        ///<param name="itemId"></param>
        ///<param name="domain"></param>
        public System.Boolean CheckIfDomainIsAccepted(System.Int32 itemId, System.String domain)
        {
            // The explicit type arguments ask for a bool in Data, with object as the payload type
            // because the body is an anonymous object.
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/CheckIfDomainIsAccepted"), new
            {
                itemId = itemId,
                domain = domain
            }));
            // This check comes before the read of Data, because on a failed response Data carries
            // no answer and must not be reported as false.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // A false here is the server's answer that the domain is not accepted; transport and
            // server errors are thrown above instead.
            return response.Data;
        }
        ///<summary>Check if the domain is accepted in Exchange server</summary>
        ///<remarks>This method is being used in Exchange domain controller page to check if domain accepted before create new bulk of domains</remarks>
        ///<param name="itemId"></param>
        ///<param name="domain"></param>
        public async Task<bool> CheckIfDomainIsAcceptedAsync(System.Int32 itemId, System.String domain)
        {
            // The route and members match the sync overload, so the two stay interchangeable.
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/CheckIfDomainIsAccepted"), new
            {
                itemId = itemId,
                domain = domain
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="newGroup"></param>
        public void CreateDistributionGroup(System.Int32 itemId, TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineCreateDistributionGroup newGroup)
        {
            // The whole newGroup object is sent as one member; its own fields travel as the
            // serializer writes them.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CreateDistributionGroup"), new { itemId = itemId, newGroup = newGroup }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }    
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="newGroup"></param>
        public async Task CreateDistributionGroupAsync(System.Int32 itemId, TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineCreateDistributionGroup newGroup)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CreateDistributionGroup"), new { itemId = itemId, newGroup = newGroup });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="newGroup"></param>
        public void CreateMailEnabledSecurityGroup(System.Int32 itemId, TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineCreateDistributionGroup newGroup)
        {
            // This takes the same request type as CreateDistributionGroup; only the route decides
            // that a mail-enabled security group is created.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CreateMailEnabledSecurityGroup"), new { itemId = itemId, newGroup = newGroup }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }    
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="newGroup"></param>
        public async Task CreateMailEnabledSecurityGroupAsync(System.Int32 itemId, TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineCreateDistributionGroup newGroup)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CreateMailEnabledSecurityGroup"), new { itemId = itemId, newGroup = newGroup });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        ///<remarks>This method should be posible to use only from bulk actions page this version is not createing from new page with ReplaceMode. BulkActions has own SP bulkimport</remarks>
        ///<param name="itemId"></param>
        ///<param name="groupsForImport"></param>
        public void ImportDistributionGroupsFromExchange(System.Int32 itemId, TalleRex.Providers.Base.HostedSolution.ExchangeAccount[] groupsForImport)
        {
            // The full groupsForImport array is sent in one request; with an empty array the
            // request is still made, and the result is up to the server.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/ImportDistributionGroupsFromExchange"), new { itemId = itemId, groupsForImport = groupsForImport }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }    
        }
        ///<remarks>This method should be posible to use only from bulk actions page this version is not createing from new page with ReplaceMode. BulkActions has own SP bulkimport</remarks>
        ///<param name="itemId"></param>
        ///<param name="groupsForImport"></param>
        public async Task ImportDistributionGroupsFromExchangeAsync(System.Int32 itemId, TalleRex.Providers.Base.HostedSolution.ExchangeAccount[] groupsForImport)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/ImportDistributionGroupsFromExchange"), new { itemId = itemId, groupsForImport = groupsForImport });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        ///<param name="itemId"></param>
        ///<param name="identifier"></param>
        public void DeleteDistributionGroup(System.Int32 itemId, System.String identifier)
        {
            // The identifier goes through unchanged; which form of identifier the server matches
            // on is decided there.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/DeleteDistributionGroup"), new { itemId = itemId, identifier = identifier }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }    
        }
        ///<param name="itemId"></param>
        ///<param name="identifier"></param>
        public async Task DeleteDistributionGroupAsync(System.Int32 itemId, System.String identifier)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/DeleteDistributionGroup"), new { itemId = itemId, identifier = identifier });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="identity"></param>
        public TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(System.Int32 itemId, System.String identity)
        {
            // Data is typed as the general settings object and returned as is, so a server reply
            // with no body passes through as whatever Data holds.
            ApiResponse<ExchangeOnlineDistributionGroupGeneralSettings> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDistributionGroupGeneralSettings, object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroupGeneralSettings"), new
            {
                itemId = itemId,
                identity = identity
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // Only reached on success, so a null here comes from the server reply, not from a
            // failed call.
            return response.Data;
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="identity"></param>
        public async Task<TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings> GetDistributionGroupGeneralSettingsAsync(System.Int32 itemId, System.String identity)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineDistributionGroupGeneralSettings, object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroupGeneralSettings"), new
            {
                itemId = itemId,
                identity = identity
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="newSettings"></param>
        public void SetDistributionGroupGeneralSettings(System.Int32 itemId, TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            // The full settings object is posted; any field left unset is sent in its default
            // state, and the server applies what it receives.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDistributionGroupGeneralSettings"), new { itemId = itemId, newSettings = newSettings }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }    
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="newSettings"></param>
        public async Task SetDistributionGroupGeneralSettingsAsync(System.Int32 itemId, TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDistributionGroupGeneralSettings"), new { itemId = itemId, newSettings = newSettings });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="groupName"></param>
        ///<param name="mailboxPrimaryEmailAddress"></param>
        public void AddDistributionGroupMember(System.Int32 itemId, System.String groupName, System.String mailboxPrimaryEmailAddress)
        {
            // The member is named by its primary address and the group by name; the two strings
            // are sent without any check here.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/AddDistributionGroupMember"), new { itemId = itemId, groupName = groupName, mailboxPrimaryEmailAddress = mailboxPrimaryEmailAddress }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }    
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="groupName"></param>
        ///<param name="mailboxPrimaryEmailAddress"></param>
        public async Task AddDistributionGroupMemberAsync(System.Int32 itemId, System.String groupName, System.String mailboxPrimaryEmailAddress)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/AddDistributionGroupMember"), new { itemId = itemId, groupName = groupName, mailboxPrimaryEmailAddress = mailboxPrimaryEmailAddress });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        ///<remarks>Use this option instead of outdated GetExchangeOnlineMailboxGeneralSettings</remarks>
        ///<param name="itemId"></param>
        ///<param name="identity"></param>
        public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailbox GetExchangeOnlineMailbox(System.Int32 itemId, System.String identity)
        {
            // Reads the mailbox through the GetExchangeOnlineMailbox route; the RunSpace variant
            // below uses its own route with the same payload and result type.
            ApiResponse<ExchangeOnlineMailbox> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailbox, object>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailbox"), new
            {
                itemId = itemId,
                identity = identity
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        ///<remarks>Use this option instead of outdated GetExchangeOnlineMailboxGeneralSettings</remarks>
        ///<param name="itemId"></param>
        ///<param name="identity"></param>
        public async Task<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailbox> GetExchangeOnlineMailboxAsync(System.Int32 itemId, System.String identity)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineMailbox, object>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailbox"), new
            {
                itemId = itemId,
                identity = identity
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        ///<remarks>Use this option instead of outdated GetExchangeOnlineMailboxGeneralSettings</remarks>
        ///<param name="itemId"></param>
        ///<param name="identity"></param>
        public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailbox GetExchangeOnlineMailboxWithUsingOwnRunSpace(System.Int32 itemId, System.String identity)
        {
            // This calls a separate server action from GetExchangeOnlineMailbox; the two share a
            // payload and result type but not a route, so changing one route does not change the
            // other.
            ApiResponse<ExchangeOnlineMailbox> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailbox, object>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxWithUsingOwnRunSpace"), new
            {
                itemId = itemId,
                identity = identity
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        ///<remarks>Use this option instead of outdated GetExchangeOnlineMailboxGeneralSettings</remarks>
        ///<param name="itemId"></param>
        ///<param name="identity"></param>
        public async Task<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailbox> GetExchangeOnlineMailboxWithUsingOwnRunSpaceAsync(System.Int32 itemId, System.String identity)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineMailbox, object>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxWithUsingOwnRunSpace"), new
            {
                itemId = itemId,
                identity = identity
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="identity"></param>
        public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] GetDistributionGroupEmailAdresses(System.Int32 itemId, System.String identity)
        {
            // The route keeps the spelling "Adresses"; it must match the server action name and
            // must not be corrected on one side only.
            ApiResponse<ExchangeOnlineEmailAddress[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineEmailAddress[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroupEmailAdresses"), new
            {
                itemId = itemId,
                identity = identity
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // Returns the array from the reply as is; an empty array and a null reply are passed
            // on to the caller unchanged.
            return response.Data;
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="identity"></param>
        public async Task<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress[]> GetDistributionGroupEmailAdressesAsync(System.Int32 itemId, System.String identity)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineEmailAddress[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetDistributionGroupEmailAdresses"), new
            {
                itemId = itemId,
                identity = identity
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="identity"></param>
        ///<param name="addresses"></param>
        public void SetDistributionGroupEmailAdresses(System.Int32 itemId, System.String identity, TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses)
        {
            // The addresses array is sent whole in one request, so the call sends the full list of
            // addresses rather than a change to it.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDistributionGroupEmailAdresses"), new { itemId = itemId, identity = identity, addresses = addresses }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }    
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="identity"></param>
        ///<param name="addresses"></param>
        public async Task SetDistributionGroupEmailAdressesAsync(System.Int32 itemId, System.String identity, TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDistributionGroupEmailAdresses"), new { itemId = itemId, identity = identity, addresses = addresses });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="address"></param>
        public System.Boolean CheckEmailAdressesAvailability(System.Int32 itemId, TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress address)
        {
            // Only one address is sent, in spite of the plural in the route name, which must still
            // match the server exactly.
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/CheckEmailAdressesAvailability"), new
            {
                itemId = itemId,
                address = address
            }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // True or false is the server's answer about that one address; errors are thrown above
            // and never come back as false.
            return response.Data;
        }
        ///<remarks>Distribution group has new logic. Please read comment in Exchange</remarks>
        ///<param name="itemId"></param>
        ///<param name="address"></param>
        public async Task<bool> CheckEmailAdressesAvailabilityAsync(System.Int32 itemId, TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress address)
        {
            // Awaited twin of the availability check, using the same route and members.
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/CheckEmailAdressesAvailability"), new
            {
                itemId = itemId,
                address = address
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
    }
}
