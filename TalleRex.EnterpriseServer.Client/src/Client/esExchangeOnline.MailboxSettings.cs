/*
 * Wraps the mailbox-settings endpoints of the esExchangeOnline service as client proxy methods,
 * each posting its arguments to an "esExchangeOnline/..." path through the inherited
 * SendPostRequestAsync and unwrapping the reply. Most operations come as a pair: an async method
 * that awaits the request and a blocking one that runs the same request through
 * AsyncHelpers.RunSync. Both forms check IsSuccess, throw the exception the response supplies on
 * failure, and otherwise hand back its Data. No state is kept between calls; every method builds
 * its own request from its parameters.
 */
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esExchangeOnline : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Sends itemId and mailboxName as an anonymous object whose property names are inferred
        /// from the parameter names, so renaming a parameter also renames what the endpoint
        /// receives.
        /// </summary>
        async public Task<ExchangeOnlineMailboxMailTips> GetExchangeOnlineMaiboxMailTipAsync(int itemId, string mailboxName)
        {
            // The first generic argument fixes the type of Data in the response; the second,
            // dynamic, lets the anonymous request object be passed as it is.
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineMailboxMailTips, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMaiboxMailTip"), new
            {
                itemId,
                mailboxName
            });

            // A failed response is never returned to the caller: failure reaches callers only as
            // the thrown exception, so they need try/catch rather than a result check.
            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            // Reached only when IsSuccess is true, so Data is whatever the endpoint returned for a
            // successful call.
            return apiRecord.Data;

        }

        /// <summary>
        /// Blocking form of GetMailboxEmailAddressAsync, using the same endpoint path and payload,
        /// so a change to one must be repeated in the other.
        /// </summary>
        public ExchangeOnlineEmailAddress[] GetMailboxEmailAddress(int itemId, string identity)
        {
            // The lambda lets RunSync start the request itself and hand back the finished
            // response, so the rest of the method reads it like a plain value instead of awaiting
            // a Task.
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineEmailAddress[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxEmailAddress"), new
            {
                itemId,
                identity
            }));

            // The same success check as the async form, so both forms fail with the same exception
            // for the same response.
            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of GetMailboxEmailAddress; identity is posted under the property name
        /// "identity", unlike the methods here that post "mailboxName".
        /// </summary>
        async public Task<ExchangeOnlineEmailAddress[]> GetMailboxEmailAddressAsync(int itemId, string identity)
        {
            // Awaiting here means the caller's Task completes only after the response has been
            // checked below.
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineEmailAddress[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxEmailAddress"), new
            {
                itemId,
                identity
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Blocking read of the mail-flow settings, whose result type matches the object
        /// SetMailboxMailFlow sends back.
        /// </summary>
        public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(int itemId, string identity)
        {
            // Same path string as GetMailboxMailFlowAsync; the two must be kept identical.
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxMailFlow, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxMailFlow"), new
            {
                itemId,
                identity
            }));

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Awaited counterpart of GetMailboxMailFlow, returning the same
        /// ExchangeOnlineMailboxMailFlow type.
        /// </summary>
        async public Task<ExchangeOnlineMailboxMailFlow> GetMailboxMailFlowAsync(int itemId, string identity)
        {
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineMailboxMailFlow, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxMailFlow"), new
            {
                itemId,
                identity
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Posts the whole mailFlow object together with itemId and identity; nothing is returned,
        /// so a normal return is the only sign that the call succeeded.
        /// </summary>
        public void SetMailboxMailFlow(int itemId, string identity, ExchangeOnlineMailboxMailFlow mailFlow)
        {
            // Uses the non-generic SendPostRequestAsync overload, since no data is read back from
            // the response.
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxMailFlow"), new
            {
                itemId,
                identity,
                mailFlow
            }));

            // Without this check a failed update would pass silently, because the method has no
            // result for the caller to inspect.
            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }
        }

        /// <summary>
        /// Async form of SetMailboxMailFlow with the same payload, three properties named after its
        /// parameters.
        /// </summary>
        async public Task SetMailboxMailFlowAsync(int itemId, string identity, ExchangeOnlineMailboxMailFlow mailFlow)
        {
            // The response is declared as ApiResponse, the non-generic result of this overload,
            // which has IsSuccess and GetException but no Data read here.
            ApiResponse apiRecord = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxMailFlow"), new
            {
                itemId,
                identity,
                mailFlow
            });

            // Failure surfaces as a faulted Task once the thrown exception leaves this async
            // method.
            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }
        }

        /// <summary>
        /// Posts accountTypeId as a plain int and returns the int the endpoint reports, unchanged.
        /// </summary>
        public int SetMailboxType(int itemId, string identity, int accountTypeId)
        {
            // The int generic argument makes Data an int, so it can never be null here.
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxType"), new
            {
                itemId,
                identity,
                accountTypeId
            }));

            // On failure the exception is thrown before Data is read, so a default int is never
            // returned for a failed call.
            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of SetMailboxType with the same endpoint and three-property payload.
        /// </summary>
        async public Task<int> SetMailboxTypeAsync(int itemId, string identity, int accountTypeId)
        {
            var apiRecord = await SendPostRequestAsync<int, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxType"), new
            {
                itemId,
                identity,
                accountTypeId
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Blocking read of the mailbox's organization settings for the mailbox named by
        /// mailboxName.
        /// </summary>
        public ExchangeOnlineMailboxOrganization GetMailboxOrganization(int itemId, string mailboxName)
        {
            // The anonymous object here has two properties, itemId and mailboxName, in that order.
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxOrganization, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxOrganization"), new
            {
                itemId,
                mailboxName
            }));

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of GetMailboxOrganization, sharing its path and payload.
        /// </summary>
        async public Task<ExchangeOnlineMailboxOrganization> GetMailboxOrganizationAsync(int itemId, string mailboxName)
        {
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineMailboxOrganization, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxOrganization"), new
            {
                itemId,
                mailboxName
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Blocking read of mailbox usage, returning an ExchangeOnlineMailboxUsage.
        /// </summary>
        public ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName)
        {
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxUsage, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxUsage"), new
            {
                itemId,
                mailboxName
            }));

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of GetMailboxUsage.
        /// </summary>
        async public Task<ExchangeOnlineMailboxUsage> GetMailboxUsageAsync(int itemId, string mailboxName)
        {
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineMailboxUsage, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxUsage"), new
            {
                itemId,
                mailboxName
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Differs from GetMailboxUsage only in its endpoint path; the payload and result type are
        /// the same, so callers choose between them by path alone.
        /// </summary>
        public ExchangeOnlineMailboxUsage GetMailboxUsageWithUsingOwnRunspace(int itemId, string mailboxName)
        {
            // This path, not the GetMailboxUsage one, is what distinguishes the two methods;
            // changing it would merge their behaviour.
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxUsage, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxUsageWithUsingOwnRunspace"), new
            {
                itemId,
                mailboxName
            }));

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of GetMailboxUsageWithUsingOwnRunspace, posting to the same distinct path.
        /// </summary>
        async public Task<ExchangeOnlineMailboxUsage> GetMailboxUsageWithUsingOwnRunspaceAsync(int itemId, string mailboxName)
        {
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineMailboxUsage, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxUsageWithUsingOwnRunspace"), new
            {
                itemId,
                mailboxName
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Returns the endpoint's answer as a string; the parameter goes out under the property
        /// name "userPrincipalName".
        /// </summary>
        public string GetMailboxTypeIfExists(int itemId, string userPrincipalName)
        {
            // The string generic argument makes Data a string, passed to the caller without
            // inspection.
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxTypeIfExists"), new
            {
                itemId,
                userPrincipalName
            }));

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of GetMailboxTypeIfExists with the same endpoint and payload.
        /// </summary>
        async public Task<string> GetMailboxTypeIfExistsAsync(int itemId, string userPrincipalName)
        {
            var apiRecord = await SendPostRequestAsync<string, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxTypeIfExists"), new
            {
                itemId,
                userPrincipalName
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Blocking read of delegation settings for the mailbox named by mailboxName.
        /// </summary>
        public ExchangeOnlineMailboxDelegation GetMailboxDelegation(int itemId, string mailboxName)
        {
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxDelegation, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxDelegation"), new
            {
                itemId,
                mailboxName
            }));

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of GetMailboxDelegation.
        /// </summary>
        async public Task<ExchangeOnlineMailboxDelegation> GetMailboxDelegationAsync(int itemId, string mailboxName)
        {
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineMailboxDelegation, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxDelegation"), new
            {
                itemId,
                mailboxName
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Returns the send-on-behalf entries for the mailbox as an array, exactly as the endpoint
        /// returned them.
        /// </summary>
        public ExchangeOnlineMailboxSendOnBehalfItem[] GetMailboxSendOnBehalfUsers(int itemId, string mailboxName)
        {
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxSendOnBehalfItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxSendOnBehalfUsers"), new
            {
                itemId,
                mailboxName
            }));

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of GetMailboxSendOnBehalfUsers.
        /// </summary>
        async public Task<ExchangeOnlineMailboxSendOnBehalfItem[]> GetMailboxSendOnBehalfUsersAsync(int itemId, string mailboxName)
        {
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineMailboxSendOnBehalfItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxSendOnBehalfUsers"), new
            {
                itemId,
                mailboxName
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Returns the send-as entries as an ExchangeOnlineMailboxSendAsItem array.
        /// </summary>
        public ExchangeOnlineMailboxSendAsItem[] GetMailboxSendAsUsers(int itemId, string mailboxName)
        {
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxSendAsItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxSendAsUsers"), new
            {
                itemId,
                mailboxName
            }));

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of GetMailboxSendAsUsers.
        /// </summary>
        async public Task<ExchangeOnlineMailboxSendAsItem[]> GetMailboxSendAsUsersAsync(int itemId, string mailboxName)
        {
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineMailboxSendAsItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxSendAsUsers"), new
            {
                itemId,
                mailboxName
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Returns the full-access entries as an ExchangeOnlineMailboxFullAccessItem array.
        /// </summary>
        public ExchangeOnlineMailboxFullAccessItem[] GetMailboxFullAccessUsers(int itemId, string mailboxName)
        {
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxFullAccessItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxFullAccessUsers"), new
            {
                itemId,
                mailboxName
            }));

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of GetMailboxFullAccessUsers.
        /// </summary>
        async public Task<ExchangeOnlineMailboxFullAccessItem[]> GetMailboxFullAccessUsersAsync(int itemId, string mailboxName)
        {
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineMailboxFullAccessItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxFullAccessUsers"), new
            {
                itemId,
                mailboxName
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Calendar access comes back as ExchangeOnlineMailboxFolderAccessItem entries, a
        /// folder-level type rather than one specific to calendars.
        /// </summary>
        public ExchangeOnlineMailboxFolderAccessItem[] GetMailboxCalendarAccessUsers(int itemId, string mailboxName)
        {
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxFolderAccessItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxCalendarAccessUsers"), new
            {
                itemId,
                mailboxName
            }));

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of GetMailboxCalendarAccessUsers.
        /// </summary>
        async public Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxCalendarAccessUsersAsync(int itemId, string mailboxName)
        {
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineMailboxFolderAccessItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxCalendarAccessUsers"), new
            {
                itemId,
                mailboxName
            });

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Lists the mailboxes for an item; unlike every other method here, it posts itemId on its
        /// own instead of inside an anonymous object.
        /// </summary>
        public ExchangeOnlineMailboxTableItem[] GetExchangeOnlineMailboxesByItemId(int itemId)
        {
            // The bare int is the whole request, so the endpoint receives a single value rather
            // than an object with an itemId property; wrapping it would change the payload's
            // shape.
            var apiRecord = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxTableItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxesByItemId"), itemId));

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            return apiRecord.Data;
        }

        /// <summary>
        /// Async form of GetExchangeOnlineMailboxesByItemId, also posting the bare itemId.
        /// </summary>
        async public Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailboxesByItemIdAsync(int itemId)
        {
            // Same path and bare-int payload as the blocking form; keep the two identical.
            var apiRecord = await SendPostRequestAsync<ExchangeOnlineMailboxTableItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxesByItemId"), itemId);

            if (!apiRecord.IsSuccess)
            {
                throw apiRecord.GetException();
            }

            // The array is returned as it came from the response, with no copying or filtering.
            return apiRecord.Data;
        }
    }
}
