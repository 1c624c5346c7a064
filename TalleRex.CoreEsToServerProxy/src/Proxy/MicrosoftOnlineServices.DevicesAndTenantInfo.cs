/*
 * Exposes Exchange Online, Office 365, OneDrive, password-expiry and Azure rate-card operations as
 * blocking methods that forward each call to a remote endpoint through the request helpers
 * inherited from ServiceProxy. Every method follows the same path. It packs its arguments into an
 * anonymous object, except the single GET, which sends no body. It sends that to an endpoint taken
 * from EnviromentHelper and waits on the task with AsyncHelpers.RunSync. It throws a plain
 * Exception carrying response.Error when IsSuccess is false, and otherwise returns response.Data
 * or nothing. The methods keep no state of their own and need no particular call order.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        #region Exchnage Online requests

        /// <summary>
        /// Posts the credentials and the rule object to the journaling-rule update endpoint and
        /// returns normally only when the response reports success.
        /// </summary>
        public void UpdateJournalingRule(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineJournalingRule rule)
        {
            // Anonymous object members take the names of the variables used, so this body has
            // members named credentials and rule; renaming a parameter changes the member names
            // handed to SendPostRequestAsync, and the same holds for every call below.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateJournalingRule, new {credentials, rule}));
            if (!response.IsSuccess)
            {
                // Failures surface as a base Exception whose message is only the error text from
                // the response, so callers cannot tell failure kinds apart by exception type;
                // every method here repeats this pattern.
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Like the other void methods, this uses the non-generic SendPostRequestAsync and reads
        /// only IsSuccess and Error from the response.
        /// </summary>
        public void RemoveJournalingRule(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MosRemoveJournalingRule, new {credentials, identity}));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Single-mailbox counterpart of GetMailboxesStatistics: posts credentials plus one
        /// identity string and returns the Data typed as ExchangeOnlineMailboxStatistics.
        /// </summary>
        public ExchangeOnlineMailboxStatistics GetMailboxStatistics(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxStatistics>(EnviromentHelper.MosGetMailboxStatistics, new {credentials, identity}));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the whole identities array in one request under the member name identities, so the
        /// caller gets the array exactly as returned in Data, or an exception when the response is
        /// not successful.
        /// </summary>
        public ExchangeOnlineMailboxStatistics[] GetMailboxesStatistics(ExchangeOnlineCredentials credentials, string[] identities)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxStatistics[]>(EnviromentHelper.MosGetMailboxesStatistics, new { credentials, identities }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Reads one outbound connector by identity; SetOutboundConnector posts a whole connector
        /// object, and RemoveOutboundConnector again addresses it by identity.
        /// </summary>
        public ExchangeOnlineOutboundConnector GetOutboundConnector(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineOutboundConnector>(EnviromentHelper.GetOutboundConnector, new { credentials, identity }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The full connector object is posted under the member name connector, with no separate
        /// identity argument.
        /// </summary>
        public void SetOutboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineOutboundConnector connector)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetOutboundConnector, new { credentials, connector }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        public void RemoveOutboundConnector(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveOutboundConnector, new { credentials, identity }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Lists mobile devices for accountName; the single-device methods below address a device
        /// by the id string, posted under the member name id.
        /// </summary>
        public ExchangeOnlineMobileDevice[] GetMobileDevices(ExchangeOnlineCredentials credentials, string accountName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMobileDevice[]>(EnviromentHelper.MosGetMobileDevices, new { credentials, accountName }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns one device as Data, with the same id-based request shape used by the wipe,
        /// cancel and remove calls.
        /// </summary>
        public ExchangeOnlineMobileDevice GetMobileDevice(ExchangeOnlineCredentials credentials, string id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMobileDevice>(EnviromentHelper.MosGetMobileDevice, new { credentials, id }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Blocks until the wipe endpoint answers; a successful return reflects only that
        /// endpoint's response.
        /// </summary>
        public void WipeDataFromDevice(ExchangeOnlineCredentials credentials, string id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MosWipeDataFromDevice, new { credentials, id }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Posts the same credentials-and-id body as WipeDataFromDevice, only to the cancel
        /// endpoint.
        /// </summary>
        public void CancelRemoteWipeRequest(ExchangeOnlineCredentials credentials,  string id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MosCancelRemoteWipeRequest, new { credentials, id }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Same request shape as the wipe and cancel calls, sent to the device-removal endpoint.
        /// </summary>
        public void RemoveDevice(ExchangeOnlineCredentials credentials, string id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MosRemoveDevice, new { credentials, id }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Posts all four arguments as given, including the litigationHoldEnabled flag, with no
        /// checks on mailboxName or archiveDatabase here.
        /// </summary>
        public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(ExchangeOnlineCredentials credentials, string mailboxName, string archiveDatabase, bool litigationHoldEnabled)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxStorageUsageDetailed>(EnviromentHelper.GetMailboxStorageUsageDetailed, new { credentials, mailboxName, archiveDatabase, litigationHoldEnabled }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        #endregion

        #region Office 365 Messages

        /// <summary>
        /// Posts the tenant settings with the locale string and returns Data typed as
        /// ServiceInformationList; here the settings member is named settings, as in
        /// GetEventsForTenant.
        /// </summary>
        public ServiceInformationList GetServiceInformationForTenant(OrganizationO365Settings settings, string locale)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ServiceInformationList>(EnviromentHelper.GetServiceInformationForTenant, new { settings, locale }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Gets Admin Events(Planned Maintenance, Service Status or User Requests) for a tenant.
        /// </summary>
        /// <param name="settings">Tenant OrganizationO365Settings</param>
        /// <param name="eventTypes">The event types to request.</param>
        /// <param name="pastDays">The number of days back to read.</param>
        /// <param name="locale">The language preferred to read events.</param>
        public TenantDomainEventList GetEventsForTenant(OrganizationO365Settings settings, EventType[] eventTypes, int pastDays, string locale)
        {
            // eventTypes and pastDays are forwarded unchanged; pastDays gets no range check here,
            // so zero or negative values reach the endpoint as given.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TenantDomainEventList>(EnviromentHelper.GetEventsForTenant, new { settings, eventTypes, pastDays, locale }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        #endregion

        /// <summary>
        /// The settings member here is named o365Settings rather than settings, because the
        /// anonymous member takes the parameter's name; the user list goes as usersPrincipalNames.
        /// </summary>
        public List<O365OneDriveInfo> GetO365OneDrivesInfo(OrganizationO365Settings o365Settings, string[] usersPrincipalNames)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<O365OneDriveInfo>>(EnviromentHelper.GetO365OneDrivesInfo, new { o365Settings, usersPrincipalNames }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts one userPrincipalName with the tenant settings and returns the expiry information
        /// as Data.
        /// </summary>
        public MsolUserPasswordExpiryInfo GetUserPasswordExpiryInfo(OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            var response = AsyncHelpers.RunSync(() =>  SendPostRequestAsync<MsolUserPasswordExpiryInfo>(EnviromentHelper.GetUserPasswordExpiryInfo, new { o365Settings, userPrincipalName })   );
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

       
        #region Methods for statistics

        /// <summary>
        /// Same request shape as GetO365OneDrivesInfo, with the same member names; only the
        /// endpoint differs.
        /// </summary>
        public List<O365OneDriveInfo> GetO365OneDrivesInfoWithItemsNumber(OrganizationO365Settings o365Settings, string[] usersPrincipalNames)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<O365OneDriveInfo>>(EnviromentHelper.GetO365OneDrivesInfoWithItemsNumber, new { o365Settings, usersPrincipalNames }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }
        #endregion

        /// <summary>
        /// Takes no arguments and carries no tenant or user data, unlike GetUserPasswordExpiryInfo.
        /// </summary>
        public MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo()
        {
            // The only GET in this class, so no body is built and the endpoint alone selects what
            // is returned.
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<MsolUserPasswordExpiryInfo>(EnviromentHelper.GetPartnerPasswordExpiryInfo));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }



        #region Office365 Aggregator

        /// <summary>
        /// Returns the endpoint's answer converted to bool; whatever assignment it names happens on
        /// the remote side, not in this method.
        /// </summary>
        public bool OrgAdminImpersonationAssignmentIfNotYet(OrganizationO365Settings o365Settings)
        {
            // Unlike the other methods, o365Settings is posted directly as the body rather than
            // wrapped, so its own members form the top level of the request.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string>(EnviromentHelper.OrgAdminImpersonationAssignmentIfNotYet, o365Settings));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            // Data arrives as a string and goes through the ToBool extension; O365UserHasMailbox
            // and CheckO365UserAvailability convert their results the same way.
            return response.Data.ToBool();
        }

        /// <summary>
        /// Posts the tenant settings and one userPrincipalName, and returns the string result
        /// converted with ToBool.
        /// </summary>
        public bool O365UserHasMailbox(OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string>(EnviromentHelper.O365UserHasMailbox, new { o365Settings, userPrincipalName }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// Same request shape and string-to-bool conversion as O365UserHasMailbox, sent to the
        /// availability endpoint.
        /// </summary>
        public bool CheckO365UserAvailability(OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string>(EnviromentHelper.CheckO365UserAvailability, new {o365Settings, userPrincipalName}));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        #endregion

        #region Azure billing

        /// <summary>
        /// Posts currency and region as plain strings with no tenant settings or credentials, and
        /// returns the RateCard from Data.
        /// </summary>
        public RateCard GetAzureRateCard(string currency, string region)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RateCard>(EnviromentHelper.GetAzureRateCard, new {currency, region}));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        #endregion


    }
    
}
