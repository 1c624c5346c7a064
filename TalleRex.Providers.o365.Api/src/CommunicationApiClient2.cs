/*
 * Reads tenant service information and messages from the Office 365 management API, and manages
 * the Partner Center application consent that permits those reads. The constructor authenticates
 * through Communication2Authenticator and then posts the consent at once, so each instance has
 * attempted it before any query runs. Queries fetch tenant-wide JSON, convert it into
 * ServiceInformation and Incident entities, and copy that result to every requested domain.
 * ConvertCentre maps SharePoint site entities to SharePointOnline models. Remote calls block on
 * Result or Wait, so errors arrive wrapped in AggregateException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using TalleRex.Base.Extensions;
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
using TalleRex.Providers.o365.Api.Authenticators;
using TalleRex.Providers.o365.Api.Entities.CommunicationAPI;
using TalleRex.Providers.o365.Api.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharePointOnline = TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.Providers.o365.Api
{
    public class CommunicationApiClient2 : Communication2Authenticator
    {
        private const string ResourceUrl = @"https://manage.office.com/";

        private readonly string _cspApplicationDisplayName;
        public CommunicationApiClient2(
                string partnerId,
                string tenantId,
                string applicationId,
                string applicationSecret,
                string applicationDisplayName,
                string refreshToken) : base(
                    partnerId,
                    tenantId,
                    applicationId,
                    applicationSecret,
                    refreshToken,
                    ResourceUrl)
        {
            // The display name must be stored before the consent call below, because
            // SetCustomerConsentForOffice365Api puts it in the consent body.
            _cspApplicationDisplayName = applicationDisplayName;

            // Every construction runs a Partner Center login and a consent POST, and an exception
            // there propagates out of the constructor.
            SetCustomerConsentForOffice365Api();
        }

        public Dictionary<string, ServiceInformation[]> GetServiceInformationForDomains(string[] domainList, string locale)
        {
            var result = new Dictionary<string, ServiceInformation[]>();
            foreach (var domain in domainList)
            {
                var headers = GetRequiredHeaders();
                // The request path depends only on TenantId. Each domain in the list therefore
                // gets the same tenant-wide service list, fetched again for every domain.
                var requestResult = Task.Run(async () =>
                    await RequestManager.Get<ServiceInformationsResult>($"api/v1.0/{TenantId}/ServiceComms/Services", "application/json", headers)).Result;

                // An empty list skips the domain, and repeating a domain in domainList makes Add
                // throw ArgumentException.
                if (requestResult.ServiceInformations.Length == 0)
                    continue;

                result.Add(
                    domain,
                    requestResult.ServiceInformations
                        .Select(si =>
                        {
                            // Fills ServiceName and FeatureNames in place from the display names.
                            // For example, features with display names X and Y give FeatureNames
                            // [X, Y].
                            si.ServiceName = si.DisplayName;
                            si.FeatureNames = si.Features.Select(f => f.DisplayName).ToArray();
                            return si;
                        }).ToArray());
            }

            return result;
        }

        public TenantDomainEventList GetEventsForDomains(string[] domainList, EventType[] eventTypes, int pastDays, string locale)
        {
            // Event types are matched by their enum names against each message's MessageType,
            // case-insensitively, through EqualsCI.
            var eventTypesStr = eventTypes.Select(t => t.ToString());
            var headers = GetRequiredHeaders();
            // One request fetches all tenant messages; filtering by type and by date happens
            // locally.
            var response = Task.Run(async () => await RequestManager.Get<JObject>($"api/v1.0/{TenantId}/ServiceComms/Messages", "application/json", headers)).Result;

            var incidents = ConvertToIncidents(response, eventTypesStr);

            // Every domain receives the same incidents, kept only when StartTime is later than
            // pastDays before now. With pastDays 7, an incident that started 3 days ago stays and
            // one from 10 days ago is dropped. The maintenance and message-center arrays are
            // always empty.
            return new TenantDomainEventList
            {
                Events = domainList.Select(domain => new TenantDomainEventItem
                {
                    DomainName = domain,
                    Incidents = incidents.Where(i => i.StartTime > DateTime.UtcNow.AddDays(-pastDays)).ToArray(),
                    InternalMessageCenterMessages = new Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.InternalMessageCenterMessage[0],
                    MessageCenterMessagees = new Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.MessageCenterMessage[0],
                    PlannedMaintenances = new Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.PlannedMaintenance[0],
                }).ToArray()
            };
        }

        /// <summary>
        /// Turns the items under the JSON's value array into Incident objects, keeping only those
        /// whose MessageType matches one of the requested type names.
        /// </summary>
        private List<Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident> ConvertToIncidents(JObject messages, IEnumerable<string> eventTypesStr)
        {
            var incidents = new List<Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident>();
            // eventTypesStr is a deferred Select, so the enum names are evaluated again for every
            // message tested.
            foreach (var val in messages["value"].AsEnumerable().Where(v => eventTypesStr.Any(s => s.EqualsCI(v.Value<string>("MessageType")))))
            {
                // StartTime and each message's PublishedTime are converted to local time, while
                // EndTime and LastUpdatedTime are stored as parsed.
                incidents.Add(
                    new Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident
                    {
                        Id = val.Value<string>("Id"),
                        Title = val.Value<string>("Title"),
                        Status = val.Value<string>("Status"),
                        StartTime = val.Value<DateTime>("StartTime").ToLocalTime(),
                        EndTime = val.Value<DateTime?>("EndTime"),
                        LastUpdatedTime = val.Value<DateTime>("LastUpdateTime"),
                        AffectedServiceHealthStatus = new[]
                        {
                            new ServiceHealthStatus
                            {
                                // Each incident lists exactly one affected service with exactly
                                // one feature, both taken from the item's Workload and Feature
                                // fields.
                                InternalName = val.Value<string>("Workload"),
                                ServiceName = val.Value<string>("WorkloadDisplayName"),
                                Status = ConvertToServiceStatus(val.Value<string>("Status")),
                                ServiceFeatureStatus = new [] { new ServiceFeatureHealthStatus
                                {
                                    // The service and its feature get the same status, both
                                    // derived from the item's Status text.
                                    Status = ConvertToServiceStatus(val.Value<string>("Status")),
                                    FeatureName = val.Value<string>("FeatureDisplayName"),
                                    InternalName = val.Value<string>("Feature"),
                                }} ,
                            }
                        },
                        Messages = val.Value<JArray>("Messages").Select(t => new Message
                        {
                            PublishedTime = ((DateTime)t["PublishedTime"]).ToLocalTime(),
                            MessageText = (string)t["MessageText"],
                        }).ToArray(),
                    });
            }

            return incidents;
        }

        private ServiceStatus ConvertToServiceStatus(string status)
        {
            // A null or empty status counts as operational instead of going through the parse.
            if (status.IsNullOrEmpty())
                return ServiceStatus.ServiceOperational;

            ServiceStatus serviceStatus;
            // The status is split on spaces, each word is passed through FirstCharToUpper, and the
            // words are joined without separators before parsing. Text that matches no member
            // leaves serviceStatus at the enum's default value, because the TryParse result is not
            // checked.
            Enum.TryParse(
                status
                    .Split(' ')
                    .Select(s => s.FirstCharToUpper())
                    .Aggregate("", (s, s1) => s + s1),
                out serviceStatus);
            return serviceStatus;
        }

        #region CustomerConsent in Partner Center API

        // https://msdn.microsoft.com/en-us/library/partnercenter/mt473798.aspx

        /// <summary>
        /// Gets all of the consents given by a customer for Partner Center applications. 
        /// </summary>
        public void GetCustomerConsents()
        {
            // Writes the customer's consents to the console as indented JSON instead of returning
            // them.
            var token = LoginToPartnerCenter();
            var partnerCenterApiEndpoint = $"https://api.partnercenter.microsoft.com/v1";
            Console.WriteLine(JsonConvert.SerializeObject(Task.Run(async () =>
            await ApiCalls.GetAsync(
                token.Token,
                partnerCenterApiEndpoint +
                $"/customers/{TenantId}/applicationconsents")).Result, Formatting.Indented));
        }

        /// <summary>
        /// Sets the consent that will allow your system to perform the user impersonation.
        /// Used for Office 365 API's
        /// </summary>
        public JObject SetCustomerConsentForOffice365Api()
        {
            var token = LoginToPartnerCenter();
            // The body grants the application identified by CSPApplicationId the
            // ServiceHealth.Read and ActivityFeed.Read scopes under a single enterprise
            // application entry.
            var content =
                new JObject
                {
                    { "displayName", _cspApplicationDisplayName },
                    { "applicationId", CSPApplicationId},
                    { "applicationGrants", new JArray(JObject.Parse(@"{""enterpriseApplicationId"": ""c5393580-f805-4401-95e8-94b7a6ef2fc2"", ""scope"":""ServiceHealth.Read, ActivityFeed.Read""}"))},
                };

            var partnerCenterApiEndpoint = $"https://api.partnercenter.microsoft.com/v1";
            // Returns the Partner Center response as ApiCalls.PostAsync provides it, blocking
            // until the call completes.
            return Task.Run(async () => await ApiCalls.PostAsync(
                token.Token,
                $"{partnerCenterApiEndpoint}/customers/{TenantId}/applicationconsents",
                content.ToString())).Result;
        }

        /// <summary>
        /// Removes the consent that you set up for an application.
        /// </summary>
        public void DeleteCustomerConsentForOffice365Api()
        {
            var token = LoginToPartnerCenter();
            var partnerCenterApiEndpoint = $"https://api.partnercenter.microsoft.com/v1";
            // Deletes by CSPApplicationId, the same id the consent body carries, and waits for
            // completion without reading any result.
            Task.Run(async () => await ApiCalls.DeleteAsync(
                token.Token,
                $"{partnerCenterApiEndpoint}/customers/{TenantId}/applicationconsents/{CSPApplicationId}")).Wait();
        }
        #endregion
    }

    /// <summary>
    /// Extension conversions from OfficeDevPnP site entities to SharePointOnline models.
    /// </summary>
    internal static class ConvertCentre
    {
        public static SharePointOnline.SharePointOnlineSiteCollection Get(this OfficeDevPnP.Core.Entities.SiteEntity siteCollection)
        {
            // A null site yields an empty model instead of an exception.
            if (siteCollection == null)
                return new SharePointOnline.SharePointOnlineSiteCollection();
            // Id is the Url's string hash, so it is only as stable as String.GetHashCode. The
            // storage fields are the entity's values divided by 1024.
            return new SharePointOnline.SharePointOnlineSiteCollection
            {
                Id = siteCollection.Url.GetHashCode(),
                Url = siteCollection.Url,
                OwnerEmail = siteCollection.SiteOwnerLogin,
                OwnerLogin = siteCollection.SiteOwnerLogin,
                LocaleId = siteCollection.Lcid,
                Title = siteCollection.Title,
                Diskspace = siteCollection.StorageUsage / 1024,
                MaxSiteStorage = siteCollection.StorageMaximumLevel / 1024,
                WarningStorage = siteCollection.StorageWarningLevel / 1024,
            };
        }

        public static SharePointOnline.SharePointOnlineSiteDiskSpace GetDiskSpace(this OfficeDevPnP.Core.Entities.SiteEntity siteCollection)
        {
            if (siteCollection == null)
                return new SharePointOnline.SharePointOnlineSiteDiskSpace();
            // Dividing by 1024.0 keeps the fraction, so a StorageUsage of 1536 gives a DiskSpace
            // of 1.5.
            return new SharePointOnline.SharePointOnlineSiteDiskSpace
            {
                Url = siteCollection.Url,
                DiskSpace = siteCollection.StorageUsage / 1024.0,
            };
        }

    }
}
