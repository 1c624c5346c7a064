/*
 * Forwards Exchange Online operations to the enterprise server, one route under
 * "esExchangeOnline/" per operation. These cover dynamic distribution groups, the runspace cache,
 * Microsoft 365 security policies, mailbox permissions and disclaimers. Most operations come as a
 * pair: the async method awaits SendPostRequestAsync directly, and the sync method wraps the
 * identical call in AsyncHelpers.RunSync so it can return a plain value. Both halves of a pair
 * build the same route and payload, then check IsSuccess and either throw the exception the
 * response produces or hand back its Data. The methods read and write no fields, so everything a
 * call needs travels in its arguments.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esExchangeOnline : ServiceProxy
    {
        /// <summary>
        /// This is the sync form for callers that cannot await. Its route string and payload must
        /// stay identical to the async twin below, or the two forms would reach different server
        /// actions.
        /// </summary>
        public ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity)
        {
            // The anonymous object's member names are taken from the parameter names. Renaming
            // itemId or identity therefore also renames the fields in the request body the server
            // receives.
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupEmailOptions, object>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupEmailOptions"), new
                {
                    itemId,
                    identity,
                }));
            // A failed response is turned into an exception rather than a null result, so callers
            // never see Data from an unsuccessful call.
            if (!response.IsSuccess)
            {
                // GetException builds the exception from the response itself, and it is thrown as
                // returned, without any wrapping.
                throw response.GetException();
            }

            // Data is returned as received. No null check is made here, so whatever was
            // deserialized into the options type is passed straight on.
            return response.Data;
        }

        /// <summary>
        /// This is the awaitable counterpart of the method above. It awaits the request instead of
        /// wrapping it and shares the same route, payload and failure rule.
        /// </summary>
        public async Task<ExchangeOnlineDynamicDistributionGroupEmailOptions> GetDynamicDistributionGroupEmailOptionsAsync(int itemId, string identity)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupEmailOptions, object>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupEmailOptions"), new
            {
                itemId,
                identity,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The whole options object is sent under the member name group. The bool result is the
        /// server's answer and is returned only after a successful response.
        /// </summary>
        public bool UpdateDynamicDistributionGroupEmailOptions(int itemId, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/UpdateDynamicDistributionGroupEmailOptions"), new
                {
                    itemId,
                    group,
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<bool> UpdateDynamicDistributionGroupEmailOptionsAsync(int itemId, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/UpdateDynamicDistributionGroupEmailOptions"), new
            {
                itemId,
                group,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The recipient array is returned exactly as deserialized. A null array is not replaced
        /// with an empty one, so callers iterating the result should allow for either.
        /// </summary>
        public DynamicDistributionGroupRecipient[] GetDynamicDistributionGroupRecipients(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<DynamicDistributionGroupRecipient[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupRecipients"), new
                {
                    itemId,
                    identity,
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// This awaits the same route and two-field payload as the sync recipients call, and
        /// returns the array under the same no-substitution rule.
        /// </summary>
        public async Task<DynamicDistributionGroupRecipient[]> GetDynamicDistributionGroupRecipientsAsync(int itemId, string identity)
        {
            var response = await SendPostRequestAsync<DynamicDistributionGroupRecipient[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupRecipients"), new
            {
                itemId,
                identity,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Unlike the calls above, packageId is sent as the bare body value rather than inside an
        /// anonymous object. The server receives a single integer, not a field named packageId.
        /// </summary>
        public bool IsExchangeOnlineExists(int packageId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/IsExchangeOnlineExists"), packageId));

            // A false Data value means the server answered no. A failed request throws here
            // instead, so false never stands for an error.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// This uses the same bare-integer body as the sync form. Keep the two in step if the body
        /// shape ever changes.
        /// </summary>
        public async Task<bool> IsExchangeOnlineExistsAsync(int packageId)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/IsExchangeOnlineExists"), packageId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The non-generic SendPostRequestAsync is used because there is no result to read. Success
        /// is still checked, so a server-side failure surfaces as an exception instead of passing
        /// silently.
        /// </summary>
        public void ClearExpiredItemsOfCache()
        {
            // An empty anonymous object is posted as the body, so the request carries no
            // parameters at all.
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/ClearExpiredItemsOfCache"), new
                {
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task ClearExpiredItemsOfCacheAsync()
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/ClearExpiredItemsOfCache"), new
            {
            });
            // The awaited response is still checked even though nothing is returned from it.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// This posts the same empty body as the cache-clearing call, but is typed to read an int
        /// count back from Data.
        /// </summary>
        public int CountOfCachedRunspaceItems()
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/CountOfCachedRunspaceItems"), new
                {
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Async form of the count; on success it returns Data as received, with no range check on
        /// the number.
        /// </summary>
        public async Task<int> CountOfCachedRunspaceItemsAsync()
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/CountOfCachedRunspaceItems"), new
            {
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Both string arrays are passed through unchanged, including null or empty ones. Any
        /// meaning of an empty domains or doNotRewriteUrls list is decided by the server.
        /// </summary>
        public bool Microsoft365SecuritySafeLinksSettingsIsConfigured(int itemId, string[] domains, string[] doNotRewriteUrls)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecuritySafeLinksSettingsIsConfigured"), new
                {
                    itemId,
                    domains,
                    doNotRewriteUrls
                }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// This awaits the same route and three-field payload as the sync check above and returns
        /// the server's bool.
        /// </summary>
        public async Task<bool> Microsoft365SecuritySafeLinksSettingsIsConfiguredAsync(int itemId, string[] domains, string[] doNotRewriteUrls)
        {
            var response = await
                SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecuritySafeLinksSettingsIsConfigured"), new
                {
                    itemId,
                    domains,
                    doNotRewriteUrls
                });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// This sends the same three fields as the IsConfigured check but returns nothing.
        /// Completing without an exception is the only sign of success.
        /// </summary>
        public void Microsoft365SecuritySafeLinksSettingsConfigure(int itemId, string[] domains, string[] doNotRewriteUrls)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecuritySafeLinksSettingsConfigure"), new
                {
                    itemId,
                    domains,
                    doNotRewriteUrls
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async form of the configure call; the awaited response is checked and then discarded.
        /// </summary>
        public async Task Microsoft365SecuritySafeLinksSettingsConfigureAsync(int itemId, string[] domains, string[] doNotRewriteUrls)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecuritySafeLinksSettingsConfigure"), new
            {
                itemId,
                domains,
                doNotRewriteUrls
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Like IsExchangeOnlineExists, this posts packageId as the bare body rather than as a
        /// named field.
        /// </summary>
        public bool Microsoft365SecuritySafeLinksLicenseExists(int packageId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecuritySafeLinksLicenseExists"), packageId));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        public async Task<bool> Microsoft365SecuritySafeLinksLicenseExistsAsync(int packageId)
        {
            var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecuritySafeLinksLicenseExists"), packageId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The whole spam filtering config object travels under the member name
        /// esEoSpamFilteringConfigs, so that parameter name is part of the request's field names.
        /// </summary>
        public bool Microsoft365SecuritySpamFilteringSettingsIsConfigured(int itemId, EsEoSpamFilteringConfigs esEoSpamFilteringConfigs)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecuritySpamFilteringSettingsIsConfigured"), new
                {
                    itemId,
                    esEoSpamFilteringConfigs,
                }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// This awaits the same two-field payload as the sync spam filtering check.
        /// </summary>
        public async Task<bool> Microsoft365SecuritySpamFilteringSettingsIsConfiguredAsync(int itemId, EsEoSpamFilteringConfigs esEoSpamFilteringConfigs)
        {
            var response = await
                SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecuritySpamFilteringSettingsIsConfigured"), new
                {
                    itemId,
                    esEoSpamFilteringConfigs,
                });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// This void configure call pairs with the IsConfigured check above. Both post the same
        /// itemId and config object, but to different routes.
        /// </summary>
        public void Microsoft365SecuritySpamFilteringSettingsConfigure(int itemId, EsEoSpamFilteringConfigs esEoSpamFilteringConfigs)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecuritySpamFilteringSettingsConfigure"), new
                {
                    itemId,
                    esEoSpamFilteringConfigs,
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async configure call; success is known only from the absence of a thrown exception.
        /// </summary>
        public async Task Microsoft365SecuritySpamFilteringSettingsConfigureAsync(int itemId, EsEoSpamFilteringConfigs esEoSpamFilteringConfigs)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecuritySpamFilteringSettingsConfigure"), new
            {
                itemId,
                esEoSpamFilteringConfigs,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Four fields are posted. accessForIdentity and accessByIdentity are both strings, so
        /// swapping the arguments still compiles but sends each identity under the other's name.
        /// </summary>
        public bool AddMailboxPermissionFullAccess(int itemId, string accessForIdentity, string accessByIdentity, bool automapping)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/AddMailboxPermissionFullAccess"), new
                {
                    itemId,
                    accessForIdentity,
                    accessByIdentity,
                    automapping,
                }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// This sends the same four fields as the sync form and returns the server's bool once the
        /// response succeeds.
        /// </summary>
        public async Task<bool> AddMailboxPermissionFullAccessAsync(int itemId, string accessForIdentity, string accessByIdentity, bool automapping)
        {
            var response = await
                SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/AddMailboxPermissionFullAccess"), new
                {
                    itemId,
                    accessForIdentity,
                    accessByIdentity,
                    automapping
                });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// This posts itemId and identity and returns nothing. A failure is reported only through
        /// the thrown exception.
        /// </summary>
        public void HideMailboxFromAddressLists(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/HideMailboxFromAddressLists"), new
                {
                    itemId,
                    identity,
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async form with the same two-field payload; the response is checked and not otherwise
        /// used.
        /// </summary>
        public async Task HideMailboxFromAddressListsAsync(int itemId, string identity)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/HideMailboxFromAddressLists"), new
            {
                itemId,
                identity,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The disclaimer calls name the organization orgItemId instead of itemId, so this payload
        /// field name differs from the other operations here. The create flag is sent as given.
        /// </summary>
        public void SetDisclaimer(int orgItemId, ExchangeDisclaimer disclaimer, bool create)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDisclaimer"), new
                {
                    orgItemId,
                    disclaimer,
                    create,
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// This awaits the same three-field payload, with orgItemId, disclaimer and create, as the
        /// sync SetDisclaimer.
        /// </summary>
        public async Task SetDisclaimerAsync(int orgItemId, ExchangeDisclaimer disclaimer, bool create)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDisclaimer"), new
            {
                orgItemId,
                disclaimer,
                create,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Three integers are sent by name. Because all three are int, passing them in the wrong
        /// order compiles and posts the wrong ids.
        /// </summary>
        public void AddDisclaimerMember(int orgItemId, int accountId, int disclaimerId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/AddDisclaimerMember"), new
                {
                    orgItemId,
                    accountId,
                    disclaimerId,
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async form; it carries the same risk of swapped int arguments as the sync version.
        /// </summary>
        public async Task AddDisclaimerMemberAsync(int orgItemId, int accountId, int disclaimerId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/AddDisclaimerMember"), new
            {
                orgItemId,
                accountId,
                disclaimerId,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// This uses the same three-field payload as AddDisclaimerMember; only the route name
        /// differs.
        /// </summary>
        public void RemoveDisclaimerMember(int orgItemId, int accountId, int disclaimerId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveDisclaimerMember"), new
                {
                    orgItemId,
                    accountId,
                    disclaimerId,
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task RemoveDisclaimerMemberAsync(int orgItemId, int accountId, int disclaimerId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveDisclaimerMember"), new
            {
                orgItemId,
                accountId,
                disclaimerId,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Only the organization id and disclaimer id are posted, with no account id.
        /// </summary>
        public void RemoveDisclaimer(int orgItemId, int disclaimerId)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveDisclaimer"), new
                {
                    orgItemId,
                    disclaimerId,
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async form posting the same two ids as the sync removal.
        /// </summary>
        public async Task RemoveDisclaimerAsync(int orgItemId, int disclaimerId)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveDisclaimer"), new
            {
                orgItemId,
                disclaimerId,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The updateAccountsWithoutDisclaimer flag is forwarded alongside the settings object. No
        /// result is read, so success means only that no exception was thrown.
        /// </summary>
        public void UpdateOrganizationEmailDisclaimerSettings(int itemId, ExchangeDisclaimerSettings settings, bool updateAccountsWithoutDisclaimer)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/UpdateOrganizationEmailDisclaimerSettings"), new
                {
                    itemId,
                    settings,
                    updateAccountsWithoutDisclaimer,
                }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// This awaits the same three-field payload as the sync settings update.
        /// </summary>
        public async Task UpdateOrganizationEmailDisclaimerSettingsAsync(int itemId, ExchangeDisclaimerSettings settings, bool updateAccountsWithoutDisclaimer)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/UpdateOrganizationEmailDisclaimerSettings"), new
            {
                itemId,
                settings,
                updateAccountsWithoutDisclaimer,
            });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// This posts itemId and the standard protection configs, under the member name configs,
        /// and returns the server's bool. It follows the same throw-on-failure rule as the other
        /// IsConfigured checks.
        /// </summary>
        public bool Microsoft365SecurityStandardProtectionSettingsIsConfigured(int itemId, EsEoStandardProtectionPolicyConfigs configs)
        {
            var response = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/Microsoft365SecurityStandardProtectionSettingsIsConfigured"), new
                {
                    itemId,
                    configs
                }));

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
    }
}
