/*
 * Queries the tenant communications service for service information and events over the
 * RequestManager inherited from CommunicationAuthenticator. Each method builds a request entity
 * carrying a registration cookie and posts it as JSON. It then blocks on the asynchronous call, so
 * failures surface from Result as an AggregateException.
 */
using TalleRex.Providers.o365.Api.Authenticators;
using TalleRex.Providers.o365.Api.Entities.CommunicationAPI.RequestEntities;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;

namespace TalleRex.Providers.o365.Api
{
    public class CommunicationApiClient : CommunicationAuthenticator
    {
        #region Constructors

        public CommunicationApiClient(
               string serviceUri,
               string userName,
               string password) : base(serviceUri, userName, password)
        {
        }

        #endregion

        public Dictionary<string, ServiceInformation[]> GetServiceInformationForDomains(string[] domainList, string locale)
        {
            var result = new Dictionary<string, ServiceInformation[]>();
            foreach (var domain in domainList)
            {
                // A separate single-domain request is sent for each domain, and each one makes its
                // own GetRegistrationCookie call.
                var requestData = new CommunicationServiceInfoRequest(
                    cookie: GetRegistrationCookie(),
                    domains: new[] { domain },
                    locale: locale);

                var requestResult = Task.Run(async () => await RequestManager.Post<Dictionary<string, ServiceInformation[]>>(
                    "shdtenantcommunications.svc/GetServiceInformationForTenantDomains",
                    null,
                    "application/json",
                    requestData)).Result;

                // An empty response skips the domain. Otherwise only the response's first key and
                // its array are kept, and a key already in result makes Add throw
                // ArgumentException.
                if (requestResult.Count == 0)
                    continue;

                result.Add(
                    requestResult.Keys.First(),
                    requestResult[requestResult.Keys.First()]);
            }

            return result;
        }

        public TenantDomainEventInfo GetEventsForDomains(string[] domainList, EventType[] eventTypes, int pastDays, string locale)
        {
            // Unlike the per-domain lookup, all domains, event types and the pastDays window go
            // out in one request.
            var requestData = new CommunicationEventsRequest(
                GetRegistrationCookie(),
                domainList,
                eventTypes,
                pastDays,
                locale);

            return Task.Run(
                async () => await RequestManager.Post<TenantDomainEventInfo>(
                     "shdtenantcommunications.svc/GetEventsForTenantDomains",
                     null,
                    "application/json",
                    requestData)).Result;
        }
    }
}
