/*
 * Reads and places Microsoft Online subscriptions, orders, entitlements, licenses and domain DNS
 * records for a tenant described by OrganizationO365Settings. Partner API calls (CREST
 * collections) and Graph API calls are made through clients built from the settings, and
 * Get-MsolAccountSku and Get-MsolSubscription run in a PowerShell runspace. Async partner calls
 * are run synchronously with .Result or .Wait, so each method blocks until every request returns.
 * Licence lookups match a Graph SkuId against the last path segment of an entitlement's
 * ProductUri. From there they follow the entitlement's subscription link to its offer. Each public
 * method logs start and end, and logs any exception before passing it on.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading.Tasks;
using TalleRex.Core;
using TalleRex.Extensions;
using TalleRex.Providers.DNS;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.Exceptions;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.o365.Api;
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using TalleRex.Providers.o365.Api.Entities.GraphApi;
using TalleRex.Providers.o365.Api.Interfaces;
using System.DirectoryServices.AccountManagement;
using System.Web;
using ServicePlanInfo = Microsoft.Azure.ActiveDirectory.GraphClient.ServicePlanInfo;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : ExchangeOnlines.ExchangeOnline, IMicrosoftOnlineServices, ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService
    {
        #region MOS Subscriptions
        /// <summary>
        /// Lists partner subscriptions, optionally narrowed to one offer, and sets each one's Payer
        /// from its order. This takes one extra order request per subscription, so the cost grows
        /// with the subscription count.
        /// </summary>
        public virtual List<MosSubscription> GetMosSubscriptions(OrganizationO365Settings settings, O365Offer offer, O365Offer[] parentOffers)
        {
            Log.WriteStart("GetMosSubscription");
            try
            {
                var result = new List<MosSubscription>();
                PartnerClient partnerClient = GetPartnerApiClient(settings);
                // With a null offer every subscription is kept. Otherwise OfferUri must end with
                // OfferId, ignoring case under the current culture, so "…/ABC1" matches OfferId
                // "abc1". Where is deferred, so the filter runs during the foreach below.
                var subscriptions =
                    Task.Run(
                            async () =>
                                await partnerClient.CrestSubscriptionCollection.ExecuteAsync())
                        .Result.Items.Where(
                            x =>
                                offer == null ||
                                x.OfferUri.EndsWith(offer.OfferId, StringComparison.CurrentCultureIgnoreCase));

                foreach (var subscription in subscriptions)
                {
                    var sub = Convert(subscription);

                    var order = Task.Run(
                        async () =>
                            await partnerClient.CrestOrderCollection.GetByLink(subscription.Links.Order))
                        .Result;
                    // The payer is the last '/'-separated segment of the payer link, so
                    // "x/y/<guid>" yields "<guid>". new Guid throws FormatException if that
                    // segment is not a GUID, and the whole call then fails.
                    sub.Payer = new Guid(order.Links.Payer.Href.Split(new[] {'/'}).Last());

                    result.Add(sub);
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("GetMosSubscription", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("GetMosSubscription");
            }
        }

        /// <summary>
        /// Creates the mos order.
        /// </summary>
        public virtual void CreatMosOrder(OrganizationO365Settings settings, O365Offer offer, int quantity, List<O365Offer> parentOffers = null)
        {
            Log.WriteStart("CreatMosSubscription");

            try
            {
                PartnerClient partnerClient = GetPartnerApiClient(settings);
                if (partnerClient == null)
                {
                    Log.WriteWarning("Partner API client is NULL");
                }
                var order = new CrestOrder();

                // Quantity is clamped so that an order never asks for fewer than one unit: 0 or -3
                // become 1, and 5 stays 5.
                var crestOrderItem = new CrestOrderItem
                {
                    Quantity = quantity <= 0 ? 1 : quantity,
                    OfferUri = offer.OfferUrl,
                    FriendlyName = offer.DisplayName,
                };

                Log.WriteWarning("OfferUri: " + crestOrderItem.OfferUri + "\r\n"
                                 + "FriendlyName: " + crestOrderItem.FriendlyName);

                order.AddOrderItem(crestOrderItem);

                // Wait blocks until the order is submitted. A failure arrives as an
                // AggregateException, which the catch below logs and passes to Throw.
                Task.Run(async () => await partnerClient.CrestOrderCollection.AddAsync(order)).Wait();
            }
            catch (Exception ex)
            {
                Log.WriteError("CreatMosSubscription", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("CreatMosSubscription");
            }
        }
        #endregion

        #region Dns

        /// <summary>
        /// Fetches the DNS records the tenant requires for a domain and maps them to DnsRecord
        /// values. An empty or null domain is rejected before any Graph call is made.
        /// </summary>
        public List<DnsRecord> GetO365DomainDnsRecords(string domain, OrganizationO365Settings settings)
        {
            Log.WriteStart("GetO365DomainDnsRecords");

            try
            {

                if (string.IsNullOrEmpty(domain))
                    throw new Exception("Domain is not set");

                var records =
                    GetGraphApiClient(settings).GetDomainDnsRecord(domain);

                foreach (var record in records)
                {
                    Log.WriteInfo("Dns Record Label='" + record.Label + "' withtype = '" + record.Type + "'");
                }
                
                // ToList forces the mapping to run inside the try, so parse or missing-value
                // errors are logged by the catch instead of surfacing later during enumeration.
                return records.Select(x =>
                    {
                        var result = new DnsRecord()
                        {
                            RecordName = x.Label,
                            RecordType = (DnsRecordType)Enum.Parse(typeof(DnsRecordType), x.Type.ToUpperInvariant()),
                        };

                        // Only CNAME, SRV, TXT and MX get RecordData. Any other parsed type is
                        // returned with just its name and type.
                        switch (result.RecordType)
                        {
                            case DnsRecordType.CNAME:
                                result.RecordData = x.CanonicalName;
                                break;
                            case DnsRecordType.SRV:
                                result.RecordData = x.NameTarget;
                                // SRV records must carry port, priority and weight, because .Value
                                // on an empty nullable throws InvalidOperationException.
                                result.SrvPort = x.Port.Value;
                                result.SrvPriority = x.Priority.Value;
                                result.SrvWeight = x.Weight.Value;
                                break;
                            case DnsRecordType.TXT:
                                result.RecordData = x.Text;
                                break;
                            case DnsRecordType.MX:
                                result.RecordData = x.MailExchange;
                                // The MX preference becomes MxPriority and must be present for the
                                // same reason.
                                result.MxPriority = x.Preference.Value;
                                break;
                        }

                        return result;
                    }).ToList();
            }
            catch (Exception ex)
            {
                Log.WriteError("GetO365DomainDnsRecords", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("GetO365DomainDnsRecords");
            }
        }
        #endregion

        #region User
        /// <summary>
        /// Returns all service plans of the given SKU, each marked IsInUse by Convert, then clears
        /// IsInUse for plans the user has disabled. A user that Graph cannot find raises "user not
        /// found".
        /// </summary>
        public virtual List<O365LicenseServicePlan> GetUserO365ServicePlans(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, Guid skuId)
        {
            Log.WriteStart("GetUserO365ServicePlans");

            try
            {
                var graphApiClient = GetGraphApiClient(settings);

                var user = graphApiClient.GetUserByObjectId(azureObjectId, userPrincipalName, null);

                if (user == null)
                    throw new Exception("user not found");

                var subscribed = graphApiClient.GetSubscribedSkuBySkuId(skuId);

                var result = Convert(subscribed.ServicePlans);

                // Disabled plans are read from the user's first assigned license, and First throws
                // InvalidOperationException if the user has none.
                foreach (var disabledPlan in user.AssignedLicenses.First().DisabledPlans)
                {
                    // A disabled plan id that is not among the SKU's plans is skipped, so it has
                    // no effect.
                    var servicePlan = result.FirstOrDefault(x => x.ServicePlanId == disabledPlan);

                    if(servicePlan != null)
                        servicePlan.IsInUse = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("GetUserO365ServicePlans", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("GetUserO365ServicePlans");
            }
        }

        /// <summary>
        /// Copies each partner entitlement into an O365Entitlement. A null entitlement response
        /// yields an empty list instead of an error.
        /// </summary>
        public virtual List<O365Entitlement> GetO365Entitlements(OrganizationO365Settings settings)
        {
            Log.WriteStart("GetO365Entitlements");

            var result = new List<O365Entitlement>();
            try
            {
                var graphApiClient = GetGraphApiClient(settings);

                var partnerClient = GetPartnerApiClient(settings);

                var entitlements =
                    Task.Run(
                        async () =>
                            await partnerClient.CrestEntitlementsCollection.ExecuteAsync()
                        ).Result;
               

                if (entitlements != null)
                {
                    foreach (var entitlement in entitlements)
                    {
                        // A null ProductUri is logged as an empty string, so the concatenation
                        // prints nothing in its place.
                        Log.WriteWarning(
                            "Name: " + entitlement.FriendlyName + ", Id: " + (entitlement).Id + "\r\n"
                            + "ProductUri: " + (entitlement.ProductUri != null ? entitlement.ProductUri : "") + "\r\n"
                            + "Quantity: " + entitlement.Quantity + ", State: " + entitlement.State);

                       
                        result.Add(new O365Entitlement()
                        {
                            Id = (entitlement).Id,
                            Name = entitlement.FriendlyName,
                            ProductUri = entitlement.ProductUri,
                            Quantity = entitlement.Quantity,
                            State = entitlement.State
                        });
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("GetO365Entitlements", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("GetO365Entitlements");
            }
        }

        /// <summary>
        /// Links each licence assigned to one user to the offer it was bought under. The
        /// entitlement collection is read once, and the subscription lookup runs only for licences
        /// that match an entitlement.
        /// </summary>
        public virtual List<O365UserLicense> GetUserO365Licenses(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings)
        {
            Log.WriteStart("GetUserO365Licenses");

            var result = new List<O365UserLicense>();
            try
            {

                var graphApiClient = GetGraphApiClient(settings);

                var partnerClient = GetPartnerApiClient(settings);
                var entitlements =
                    Task.Run(
                        async () =>
                            await partnerClient.CrestEntitlementsCollection.ExecuteAsync()
                        ).Result;

                foreach (var license in graphApiClient.GetUserAssignedLicensesByObjectId(azureObjectId, userPrincipalName))
                {
                    // Matching compares the last '/'-segment of ProductUri with the SkuId string,
                    // ignoring case. Guid.ToString gives lowercase hex, so an upper-case id in the
                    // URI still matches. Licences with no matching entitlement are left out of the
                    // result.
                    var entitlement =
                        entitlements.Items.FirstOrDefault(
                            x =>
                                x.ProductUri.Split(new[] {'/'}).Last().Equals(license.SkuId.ToString(),
                                    StringComparison.InvariantCultureIgnoreCase));
                    if (entitlement != null)
                    {
                        var subscription =
                            Task.Run(
                                async () =>
                                    await partnerClient.CrestSubscriptionCollection.GetByLink(entitlement.Links.Subscription))
                                .Result;

                        // OfferId is the last segment of the offer link, and SkuId.Value needs the
                        // Graph licence to carry a SKU id.
                        result.Add(new O365UserLicense
                        {

                            OfferUrl = subscription.Links.Offer.Href,
                            OfferId = subscription.Links.Offer.Href.Split(new[] { '/' }).LastOrDefault(),
                            SkuId = license.SkuId.Value,
                        });
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("GetUserO365Licenses", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("GetUserO365Licenses");
            }
        }

        /// <summary>
        /// Bulk form of GetUserO365Licenses. Entitlements are fetched once and reused for every
        /// user, and each result row is tagged with the owner's AccountId so that rows from
        /// different users can be told apart.
        /// </summary>
        public virtual List<O365UserLicense> GetUsersO365Licenses(OrganizationUser[] users, OrganizationO365Settings settings)
        {
            Log.WriteStart("GetUsersO365Licenses");

            var result = new List<O365UserLicense>();
            try
            {
            var graphApiClient = GetGraphApiClient(settings);

                var partnerClient = GetPartnerApiClient(settings);
                
                var entitlements =  partnerClient.CrestEntitlementsCollection.ExecuteAsync().Result;
            
                foreach (var user in users)
            {
                foreach (var license in graphApiClient.GetUserAssignedLicensesByObjectId(user.AzureObjectId, user.UserPrincipalName))
                {
                    // A null entitlement response leaves every licence unmatched, so nothing is
                    // added for any user instead of an exception being thrown.
                    var entitlement = entitlements != null ? entitlements.Items.FirstOrDefault(x => x.ProductUri.Split(new[] { '/' }).Last().Equals(license.SkuId.ToString(), StringComparison.InvariantCultureIgnoreCase)) : null;

                    if (entitlement != null)
                    {
                        var subscription =
                                Task.Run(async () => await partnerClient.CrestSubscriptionCollection.GetByLink(entitlement.Links.Subscription))
                                .Result;
                        
                        result.Add(new O365UserLicense
                        {
                            OfferUrl = subscription.Links.Offer.Href,
                            OfferId = subscription.Links.Offer.Href.Split(new[] { '/' }).LastOrDefault(),
                            SkuId = license.SkuId.Value,
                            AccountId = user.AccountId
                        });
                    }
                }
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("GetUsersO365Licenses", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("GetUsersO365Licenses");
            }
        }

        /// <summary>
        /// The public entry always asks for full information, so subscriptions are attached to each
        /// SKU.
        /// </summary>
        public List<MsolAccountLicense> GetAllAssignedLicenses(OrganizationO365Settings settings)
        {
            return GetAllAssignedLicensesInternal(settings, true);
        }

        /// <summary>
        /// Connects a runspace to MSOnline with the partner credentials and refresh-token settings,
        /// then lists the tenant's account SKUs. When fullInfo is set, it also lists the tenant's
        /// subscriptions and attaches them to the SKUs. settings.TenantId must be set, because
        /// .Value throws on null.
        /// </summary>
        internal List<MsolAccountLicense> GetAllAssignedLicensesInternal(OrganizationO365Settings settings, bool fullInfo)
        {
            Log.WriteStart("GetAssignedLicenses");

            object[] pipelineout;

            try
            {
                 Runspace runspace = _runspaceHelper.OpenRunspace();
                 _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out pipelineout, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);


                Command command = new Command("Get-MsolAccountSku");
                command.Parameters.Add("TenantId", settings.TenantId.Value);
                // The same pipelineout variable is passed to both connect and execute, so it holds
                // only the output of the latest command.
                var result = _runspaceHelper.ExecuteShellCommand(runspace, command, false, out pipelineout).ConvertToList<MsolAccountLicense>();

                if (fullInfo)
                {
                    command = new Command("Get-MsolSubscription");
                    command.Parameters.Add("TenantId", settings.TenantId.Value);

                    var subscriptions =
                        _runspaceHelper.ExecuteShellCommand(runspace, command, false, out pipelineout)
                            .ConvertToList<MsolAccountSubsctiption>();

                    // Each SKU gets the subscriptions whose ObjectId appears in its
                    // SubscriptionIds. A SKU listing ids {A, B} receives those two subscriptions
                    // in the order Get-MsolSubscription returned them. Subscriptions referenced by
                    // no SKU are not attached anywhere.
                    foreach (var license in result)
                        license.Subscriptions =
                            subscriptions.Where(s => license.SubscriptionIds.Any(i => i == s.ObjectId)).ToArray();
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("GetAssignedLicenses", ex);
                // The rethrown error names the tenant in "D" GUID format, or "null" when TenantId
                // is missing, so failures can be traced to a tenant.
                throw Throw(new ApplicationException("GetAssignedLicenses. TenantId:" + (settings.TenantId?.ToString("D") ?? "null"), ex));
            } 
            finally
            {
                Log.WriteEnd("GetAssignedLicenses");
            }
        }

        /// <summary>
        /// Every plan starts with IsInUse set to true. Callers such as GetUserO365ServicePlans
        /// clear the flag afterwards for disabled plans.
        /// </summary>
        protected List<O365LicenseServicePlan> Convert(IList<ServicePlanInfo> servicePlans)
        {
            return servicePlans.Select(Convert).ToList();
        }

        private O365LicenseServicePlan Convert(ServicePlanInfo servicePlan)
        {
            // ServicePlanId.Value throws InvalidOperationException if Graph returns a plan without
            // an id.
            return new O365LicenseServicePlan()
            {
                ServicePlanId = servicePlan.ServicePlanId.Value,
                ServicePlanName = servicePlan.ServicePlanName,
                IsInUse = true
            };
        }

        #endregion

        #region License

        /// <summary>
        /// Assigns the offer to one user by sending a one-element list through the bulk path and
        /// returns the SKU id used. A non-empty StatusCode on the single result item is raised as
        /// an exception whose message is that code.
        /// </summary>
        public Guid AssignLicenseToUser(OrganizationUser user, OrganizationO365Settings settings, O365Offer offer)
        {
            Log.WriteStart("AssignLicenseToUser");

            try
            {
                var result = AssignLicenseToUsersInternal(new List<OrganizationUser>() { user }, settings, offer);

                var first = result.Items.First();
                if (!string.IsNullOrEmpty(first.StatusCode))
                    throw new Exception(first.StatusCode);

                return result.SkuId;
            }
            catch (Exception ex)
            {
                Log.WriteError("AssignLicenseToUser", ex);
                // Unlike the other methods here, the original exception is rethrown unchanged
                // instead of being passed through Throw.
                throw;
            }
            finally
            {
                Log.WriteEnd("AssignLicenseToUser");
            }
        }

        /// <summary>
        /// Passes the whole list through unchanged. Per-user status codes in the returned
        /// BulkAssignResult are not checked here, so callers must inspect each item themselves.
        /// </summary>
        public BulkAssignResult AssignLicenseToUsers(List<OrganizationUser> users, OrganizationO365Settings settings,  O365Offer offer)
        {
            Log.WriteStart("AssignLicenseToUsers");

            try
            {   
                return AssignLicenseToUsersInternal(users, settings, offer);
            }
            catch (Exception ex)
            {
                Log.WriteError("AssignLicenseToUsers", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("AssignLicenseToUsers");
            }
        }

        #endregion
    }
}
