/*
 * Runs Office 365 tenant operations through Partner Center client objects reached via
 * PartnerCenterApiClientCustomers.Value and PartnerCenterApiClientSubscriptions.Value. These cover
 * customer lookup and creation, subscriptions and orders, license assignment and service plans,
 * plus one path that runs Get-MsolSubscription in a PowerShell runspace. Tenant-scoped methods
 * share a shape: they write a start log and return an empty, null or no-op result when
 * settings.TenantId is missing. They then call the client, log and rethrow on failure, and write
 * the end log in finally. Asynchronous client calls are wrapped in Task.Run(...).Wait(), so every
 * method blocks until the call completes. License reads are enriched by AddOfferIdsToLicenses, and
 * license changes first resolve an offer to its SKU id, with fixed-delay polling or retries around
 * user lookup and license changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using TalleRex.Core;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.o365.Api;

namespace TalleRex.Providers.MicrosoftOnline
{
    /// <summary>
    /// The partner credentials, AccountId, the two client holders and _runspaceHelper used
    /// throughout are inherited from MicrosoftOnlineServices, since none is declared in this class.
    /// </summary>
    public class MicrosoftOnlineServicesV2 : MicrosoftOnlineServices
    {
        /// <summary>
        /// Asks the customers client whether the tenant exists. Failures are logged and rethrown
        /// with throw;, which keeps the original stack trace, unlike the throw Throw(ex) used by
        /// the subscription methods below.
        /// </summary>
        public override BoolResult CustomerExist(Guid tenantId)
        {
            Log.WriteStart("CustomerExist");
            Log.WriteInfo("Guid : {0}", tenantId);
            try
            {
                return PartnerCenterApiClientCustomers.Value.IsCustomerExists(tenantId);
            }
            catch (Exception ex)
            {
                Log.WriteError("CustomerExist", ex);
                throw;
            }
            finally
            {
                Log.WriteEnd("CustomerExist");
            }
        }

        /// <summary>
        /// Returns the client's profile unchanged. No tenant check is made because tenantId is a
        /// non-nullable Guid, so Guid.Empty goes straight to the client.
        /// </summary>
        public override O365Profile GetProfileByTenantId(Guid tenantId)
        {
            Log.WriteStart("GetProfileByTenantId");
            Log.WriteInfo("Guid : {0}", tenantId);
            try
            {
                return PartnerCenterApiClientCustomers.Value.GetCustomerProfile(tenantId);
            }
            catch (Exception ex)
            {
                Log.WriteError("GetProfileByTenantId", ex);
                throw;
            }
            finally
            {
                Log.WriteEnd("GetProfileByTenantId");
            }
        }

        public override ResultObject UpdateProfile(Guid tenantId, O365Profile profile)
        {
            Log.WriteStart("UpdateProfile");

            Log.WriteInfo("Customer Guid : {0}", tenantId);

            try
            {
                return PartnerCenterApiClientCustomers.Value.UpdateProfile(tenantId, profile);
            }
            catch (Exception ex)
            {
                Log.WriteError("CreateCustomer", ex);
                throw;
            }
            finally
            {
                Log.WriteEnd("UpdateProfile");
            }
        }

        /// <summary>
        /// Both partner credential checks run before the try block. A missing user name or password
        /// therefore returns the result with one error added, without calling the API and without
        /// writing an end log.
        /// </summary>
        public override O365CustomerCreateResult CreateCustomer(O365CreateCustomer profile)
        {
            Log.WriteStart("CreateCustomer");
            var result = new O365CustomerCreateResult() { IsSuccess = true };

            if (string.IsNullOrEmpty(PartnerUserName))
            {
                result.AddError("Office 365 partner user name is not set");
                return result;
            }
           
            if (string.IsNullOrEmpty(PartnerPassword))
            {
                result.AddError("Office 365 partner password is not set");
                return result;
            }

            try
            {
                // A domain with no dot is treated as a bare prefix: "example" splits into one part
                // and becomes "example.onmicrosoft.com", while "example.com" splits into two and
                // is sent as given. The change is written back into profile, so the caller sees
                // the new Domain. A null Domain throws here and is logged and rethrown.
                if (profile.Domain.Split('.').Length == 1)
                {
                    profile.Domain = profile.Domain + ".onmicrosoft.com";
                }

                return PartnerCenterApiClientCustomers.Value.CreateCustomer(profile);
            }
            catch (Exception ex)
            {
                Log.WriteError("CreateCustomer", ex);
                throw;
            }
            finally
            {
                Log.WriteEnd("CreateCustomer");
            }
        }

        public override List<MosSubscription> GetMosSubscriptions(OrganizationO365Settings settings, O365Offer offer, O365Offer[] parentOffers)
        {
            Log.WriteStart("GetMosSubscription");
            try
            {
                var result = new List<MosSubscription>();

                // With no tenant, the empty list is returned without calling the client. The
                // parentOffers array is copied into a list, or passed as null when absent.
                if (settings.TenantId != null)
                {
                    foreach (var mosSubscription in PartnerCenterApiClientSubscriptions.Value.GetMosSubscriptions(settings.TenantId.Value, offer, parentOffers != null ? parentOffers.ToList() : null))
                    {
                        // Subscriptions with no payer are attributed to this provider's AccountId,
                        // parsed as a Guid. new Guid throws FormatException when AccountId is not
                        // in Guid form, which aborts the whole call through the catch below.
                        if (mosSubscription.Payer == Guid.Empty)
                        {
                            mosSubscription.Payer = new Guid(AccountId);
                        }

                        result.Add(mosSubscription);
                    }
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

        public override void CreatMosOrder(OrganizationO365Settings settings, O365Offer offer, int quantity, List<O365Offer> parentOffers = null)
        {
            Log.WriteStart("CreatMosSubscription");
            try
            {
                var tenantId = settings.TenantId;
                // A missing tenant only produces a warning. The method returns normally and no
                // order is placed, so callers get no exception for this case.
                if (tenantId == null)
                {
                    Log.WriteWarning("Tenant Id is NULL");
                    return;
                }

                Log.WriteInfo("OfferUri: " + offer.OfferUrl + "\r\n" +
                              "FriendlyName: " + offer.DisplayName);

                PartnerCenterApiClientSubscriptions.Value.CreateOrder(tenantId.Value, offer, quantity, parentOffers);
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

        public override List<O365UserLicense> GetUserO365Licenses(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings)
        {
            Log.WriteStart("GetUserO365Licenses");
            var result = new List<O365UserLicense>();

            try
            {
                if (settings.TenantId == null)
                {
                    return result;
                }

                // Polls for the user before reading licenses. IsUserExists is evaluated before i <
                // 7, so it runs up to 8 times with 7 sleeps of 3 seconds, about 21 seconds in all.
                // If the user is still not found when i reaches 7, the loop ends and licenses are
                // read anyway.
                var i = 0;
                while (!PartnerCenterApiClientSubscriptions.Value.IsUserExists(settings.TenantId.Value, azureObjectId) && i < 7)
                {
                    Thread.Sleep(3000);
                    i++;
                }
                result = PartnerCenterApiClientSubscriptions.Value.GetUserLicenses(settings.TenantId.Value, userPrincipalName, azureObjectId);
                // Fills offer ids and external flags on the returned licenses in place before they
                // are handed back.
                AddOfferIdsToLicenses(settings.TenantId.Value, result, settings);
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
        /// Sets OfferId, IsExternal and IsExternalExists on each license in place. A SKU found in
        /// the map fetched with false takes its offer id from that map; any other SKU is marked
        /// external and looked up in a second map fetched with true. That second map is fetched at
        /// most once, on the first unmatched SKU, and not at all if every SKU matches. A SKU
        /// missing from both maps keeps its current OfferId.
        /// </summary>
        private void AddOfferIdsToLicenses(Guid tenantId, List<O365UserLicense> result, OrganizationO365Settings settings)
        {
            var mosOffers = PartnerCenterApiClientSubscriptions.Value.GetOfferIdsForProductIds(tenantId, false);
            Dictionary<Guid, string> externalOffers = null;

            var allLicense = GetAllAssignedLicensesInternal(settings, false);
            foreach (var license in result)
            {
                // IsExternalExists is true only when an assigned license with the same SkuId lists
                // more than one subscription id; with one or none it becomes false.
                license.IsExternalExists = allLicense.Any(l => l.SkuId == license.SkuId && l.SubscriptionIds.Count>1);
                if(mosOffers.ContainsKey(license.SkuId))
                {
                    license.OfferId = mosOffers[license.SkuId];
                }
                else
                {
                    license.IsExternal = true;
                    if (externalOffers == null)
                    {
                        externalOffers = PartnerCenterApiClientSubscriptions.Value.GetOfferIdsForProductIds(tenantId, true);
                    }
                    if (externalOffers.ContainsKey(license.SkuId))
                    {
                        license.OfferId = externalOffers[license.SkuId];
                    }
                }
            }
        }

        /// <summary>
        /// Maps each SKU id to its OcpSubscriptionId by running Get-MsolSubscription for the tenant
        /// in a runspace connected with the partner and application settings. Any exception yields
        /// an empty dictionary rather than an error. This includes a failed connection, a property
        /// that can't be cast to Guid, or two subscriptions sharing a SkuId, which makes
        /// ToDictionary throw.
        /// </summary>
        public Dictionary<Guid, Guid> GetSubscriptionIdsForSkuIds(Guid tenantId)
        {
            Runspace runspace = null;
            try
            {
                object[] errors;

                runspace = _runspaceHelper.OpenRunspace();

                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out errors, TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth);
                
                Command command = new Command("Get-MsolSubscription");
                command.Parameters.Add("TenantId", tenantId);
                var subscriptions = _runspaceHelper.ExecuteShellCommand(runspace, command, false, out errors);
                             
                return subscriptions.Select(d => new { SkuId = (Guid)_runspaceHelper.GetPSObjectProperty(d, "SkuId"), SubscriptionId = (Guid)_runspaceHelper.GetPSObjectProperty(d, "OcpSubscriptionId") }).ToDictionary(arg => arg.SkuId, arg => arg.SubscriptionId);
            }
            catch (Exception)
            {              
            }
            finally
            {
                // Runs on both the success and failure paths so the runspace opened above is
                // closed. If OpenRunspace itself threw, runspace is still null when passed here.
                _runspaceHelper.CloseRunspace(runspace);
            }
            return new Dictionary<Guid, Guid>();
        }
        
        /// <summary>
        /// A failure for any one user aborts the whole call and discards the licenses already read.
        /// No user-existence polling is done here, unlike the single-user read above.
        /// </summary>
        public override List<O365UserLicense> GetUsersO365Licenses(OrganizationUser[] users, OrganizationO365Settings settings)
        {
            Log.WriteStart("GetUsersO365Licenses");
            var result = new List<O365UserLicense>();

            try
            {
                if (settings.TenantId == null)
                {
                    return result;
                }

                foreach (var user in users)
                {
                    var licenses =
                        PartnerCenterApiClientSubscriptions.Value.GetUserLicenses(settings.TenantId.Value, user.UserPrincipalName,
                            user.AzureObjectId);
                    foreach (var license in licenses)
                    {
                        // Stamps the local account id on each license so results stay attributable
                        // to their user once all users are merged into one list.
                        license.AccountId = user.AccountId;
                    }
                    result.AddRange(licenses);
                }

                // Offer ids are resolved once for the merged list, so the lookup maps are fetched
                // once per call rather than once per user.
                AddOfferIdsToLicenses(settings.TenantId.Value, result, settings);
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

        public override Guid? UpdateOfferLicenseQuantity(OrganizationO365Settings settings, O365Offer offer, int quantity, SubscriptionStateAction subscriptionAction)
        {
            Log.WriteStart("UpdateOfferLicenseQuantity");
            try
            {
                if (settings.TenantId != null)
                {
                    // The update is keyed by offer.OfferId with a null last argument. The method
                    // returns null on every path, including success, and a missing tenant skips
                    // the update without any message.
                    PartnerCenterApiClientSubscriptions.Value.UpdateSubscription(settings.TenantId.Value, offer.OfferId, quantity, subscriptionAction, null);
                    Log.WriteWarning("UpdateOfferLicenseQuantity finished");
                }

                return null;
            }
            catch (Exception ex)
            {
                Log.WriteError("UpdateOfferLicenseQuantity", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("UpdateOfferLicenseQuantity");
            }
        }

        public override void UpdateSubscriptionQuantity(OrganizationO365Settings settings, string subscriptionId, int quantity, SubscriptionStateAction subscriptionAction, int maxAllowedValue)
        {
            Log.WriteStart("UpdateSubscriptionQuantity");
            try
            {
                // The package quota bounds a new quantity; a negative maximum means no quota.
                if (subscriptionAction == SubscriptionStateAction.SetQuantity && maxAllowedValue >= 0 && quantity > maxAllowedValue)
                {
                    // For example, with maxAllowedValue 10, a SetQuantity of 12 throws and 10
                    // passes; with -1 any quantity passes, and other actions are never checked.
                    // The check runs before the tenant test and inside the try, so this exception
                    // is logged and passed through Throw even when TenantId is null.
                    throw new ArgumentOutOfRangeException(nameof(quantity), $"The package quota allows {maxAllowedValue} seat(s); {quantity} asked for subscription '{subscriptionId}'.");
                }

                if (settings.TenantId != null)
                {
                    PartnerCenterApiClientSubscriptions.Value.UpdateSubscriptionById(settings.TenantId.Value,
                        subscriptionId, quantity, subscriptionAction);
                    Log.WriteWarning("UpdateSubscriptionQuantity finished");
                }
            }
            catch (Exception ex)
            {
                Log.WriteError("UpdateSubscriptionQuantity", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("UpdateSubscriptionQuantity");
            }
        }

        protected override Guid? GetOfferProductId(OrganizationO365Settings settings, string offerUrl)
        {
            // Takes the text after the last '/' as the offer id, so "a/b/offerX" gives "offerX",
            // and a URL with no '/' is used whole; a null offerUrl throws. Returns null when there
            // is no tenant, otherwise whatever the client returns.
            var offerId = offerUrl.Split('/').Last();
            if (settings.TenantId != null)
            {
                return PartnerCenterApiClientSubscriptions.Value.GetOfferProductId(settings.TenantId.Value, offerId);
            }
            return null;
        }

        public override List<O365Entitlement> GetO365Entitlements(OrganizationO365Settings settings)
        {
            Log.WriteStart("GetO365Entitlements");
            var result = new List<O365Entitlement>();
            try
            {
                if (settings.TenantId != null)
                {
                    // Without a tenant the empty list is returned; otherwise the client's list
                    // replaces it.
                    result = PartnerCenterApiClientSubscriptions.Value.GetCustomerSubscribedSkus(settings.TenantId.Value);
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
        /// Assigns the offer's SKU to each user in turn and reports per-user outcomes instead of
        /// throwing. An empty StatusCode marks success, and any other value carries the error text.
        /// A missing product or tenant returns a single item with no UserPrincipalName, and only in
        /// the tenant case is SkuId already set.
        /// </summary>
        protected override BulkAssignResult AssignLicenseToUsersInternal(List<OrganizationUser> users, OrganizationO365Settings settings, O365Offer offer)
        {
            var productId = GetOfferProductId(settings, offer.OfferUrl);

            if (productId == null)
            {
                return new BulkAssignResult()
                       {
                           Items = new List<BulkAssignResultItem>()
                                   {
                                       new BulkAssignResultItem()
                                       {
                                           StatusCode = "Not found Product for Offer '" + offer.OfferUrl + "'"
                                       }
                                   }
                       };
            }
            var response = new BulkAssignResult() { SkuId = productId.Value };

            if (settings.TenantId == null)
            {
                response.Items = new List<BulkAssignResultItem>()
                                 {
                                     new BulkAssignResultItem()
                                     {
                                         StatusCode = "TenantId is Empty for organization"
                                     }
                                 };

                return response;
            }

            var tenantId = settings.TenantId.Value;

            foreach (var organizationUser in users)
            {
                try
                {
                    // Wait blocks until the async call finishes and wraps any failure in
                    // AggregateException, which is what GetExceptionMessage receives in the catch.
                    // A failure for one user is recorded and the loop moves on to the next.
                    Task.Run(async () =>
                    {
                        await PartnerCenterApiClientSubscriptions.Value.ChangeLicensesOfUsers(tenantId,
                            organizationUser.UserPrincipalName, organizationUser.AzureObjectId, productId, null, null);
                    }).Wait();

                    response.Items.Add(new BulkAssignResultItem()
                                       {
                                           UserPrincipalName = organizationUser.UserPrincipalName,
                                           StatusCode = string.Empty
                                       });
                }
                catch (Exception ex)
                {
                    response.Items.Add(new BulkAssignResultItem()
                                       {
                                           UserPrincipalName = organizationUser.UserPrincipalName,
                                           StatusCode = GetExceptionMessage(ex)
                                       });
                }
            }
            return response;
        }

        public override void RemoveLicenseFromUser(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, O365Offer offer)
        {
            Guid? productId;
            Log.WriteStart("RemoveLicenseFromUser");

            try
            {
                if (settings.TenantId == null)
                {
                    return;
                }

                // The SKU is looked up by offer.OfferId; OfferUrl appears only in the log text.
                productId = PartnerCenterApiClientSubscriptions.Value.GetOfferProductId(settings.TenantId.Value, offer.OfferId);

                Log.WriteWarning(
                    productId == null
                        ? "Sku not found, Offer: " + (offer.OfferUrl ?? offer.OfferId)
                        : string.Format("SkuId: {0}, TenantId: {1}, UserPrincipalName: {2}",
                            productId.Value,settings.TenantId.Value,
                            userPrincipalName));


                // The call is made even when productId is null, passing it as the SKU to remove;
                // the null case changes only what is logged above.
                Task.Run(async () =>
                {
                    await PartnerCenterApiClientSubscriptions.Value.ChangeLicensesOfUsers(settings.TenantId.Value,
                        userPrincipalName, azureObjectId, null, productId, null);
                }).Wait();
            }
            catch (Exception ex)
            {
                Log.WriteError("RemoveLicenseFromUser", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("RemoveLicenseFromUser");
            }
        }

        /// <summary>
        /// Swaps one offer's SKU for another's in a single ChangeLicensesOfUsers call and returns
        /// the added SKU id. Guid.Empty is returned when there is no tenant or the offer to add has
        /// no SKU. A missing SKU for the offer to remove is passed on as null.
        /// </summary>
        public override Guid ChangeUserLicense(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, O365Offer offerToAdd, O365Offer offerToRemove)
        {
            Log.WriteStart("ChangeUserLicense");
            try
            {
                var organizationId = settings.TenantId;
                if (organizationId == null)
                {
                    return Guid.Empty;
                }

                var skuIdToAdd = PartnerCenterApiClientSubscriptions.Value.GetOfferProductId(organizationId.Value, offerToAdd.OfferId);
                var skuIdToRemove = PartnerCenterApiClientSubscriptions.Value.GetOfferProductId(organizationId.Value, offerToRemove.OfferId);

                if (skuIdToAdd == null)
                {
                    return Guid.Empty;
                }

                // Retries failed changes every 5 seconds, with i counting failures. The ninth
                // failure (i = 9 > 8) is rethrown, so there are up to 9 attempts and 8 sleeps,
                // about 40 seconds of waiting. The rethrown exception then reaches the outer
                // catch, which logs it and passes it through Throw.
                var i = 0;
                while (true)
                {
                    try
                    {
                        Task.Run(async () =>
                        {
                            await PartnerCenterApiClientSubscriptions.Value.ChangeLicensesOfUsers(organizationId.Value,
                                userPrincipalName, azureObjectId, skuIdToAdd, skuIdToRemove, null);
                        }).Wait();

                        break;
                    }
                    catch (Exception)
                    {
                        i++;
                        if (i > 8)
                        {
                            throw;
                        }
                        Thread.Sleep(5000);
                    }
                }
                return skuIdToAdd.Value;
            }
            catch (Exception ex)
            {
                Log.WriteError("ChangeUserLicense", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("ChangeUserLicense");
            }
        }

        public override List<O365LicenseServicePlan> GetUserO365ServicePlans(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, Guid skuId)
        {
            Log.WriteStart("GetUserO365ServicePlans");
            try
            {
                var result = new List<O365LicenseServicePlan>();
                // Without a tenant, an empty list is returned and the client is not called.
                if (settings.TenantId == null)
                {
                    return result;
                }

                return PartnerCenterApiClientSubscriptions.Value.GetUserLicenseServicePlans(settings.TenantId.Value, userPrincipalName, azureObjectId, skuId);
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

        public override void UpdateUserLicensesServicePlans(string userPrincipalName, string azureObjectId, OrganizationO365Settings settings, List<O365UserLicense> licenses)
        {
            Log.WriteStart("UpdateUserLicensesServicePlans");
            try
            {
                // For each desired license, reads the user's current plans and, only when they
                // differ, sends the ids of plans with IsInUse false as the disabled list. Each
                // read goes through GetUserO365ServicePlans, so it writes its own start and end
                // log lines inside this method's.
                foreach (var license in licenses)
                {
                    var licenseServicePlans = GetUserO365ServicePlans(userPrincipalName, azureObjectId, settings, license.SkuId);

                    if (!ServicePlansAreEqual(license.ServicePlans, licenseServicePlans))
                    {
                        var disabledServicePlans = new List<string>();
                        foreach (var servicePlanId in license.ServicePlans.Where(x => x.IsInUse == false).Select(z => z.ServicePlanId))
                        {
                            disabledServicePlans.Add(servicePlanId.ToString());
                        }

                        // Without a tenant the current plans come back empty, so a non-empty
                        // desired list compares as different; this check keeps the change from
                        // being sent.
                        if (settings.TenantId != null)
                        {
                            Task.Run(async () =>
                            {
                                await PartnerCenterApiClientSubscriptions.Value.ChangeLicenseServicePlans(
                                    settings.TenantId.Value,
                                    userPrincipalName, azureObjectId, license.SkuId, disabledServicePlans);
                            }).Wait();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteError("UpdateUserLicensesServicePlans", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("UpdateUserLicensesServicePlans");
            }
        }

        /// <summary>
        /// Treats the lists as equal when they have the same length and each plan in the first
        /// joins a plan in the second with the same ServicePlanName and IsInUse. ServicePlanId is
        /// not compared. For example, two plans on each side where one IsInUse differs give a join
        /// count of 1, not 2, so the result is false.
        /// </summary>
        private bool ServicePlansAreEqual(List<O365LicenseServicePlan> servicePlans1, List<O365LicenseServicePlan> servicePlans2)
        {
            if (servicePlans1.Count != servicePlans2.Count)
            {
                return false;
            }

            var matchCount = servicePlans1.Join(servicePlans2,
                sp1 => new { Name = sp1.ServicePlanName, Status = sp1.IsInUse },
                sp2 => new { Name = sp2.ServicePlanName, Status = sp2.IsInUse },
                (sp1, sp2) => sp1).Count();

            return servicePlans1.Count == matchCount;
        }

        /// <summary>
        /// Unlike the other operations, the two offer reads write no start or end log; only
        /// failures are logged before being passed through Throw.
        /// </summary>
        public override O365Offer GetO365OfferDetail(string offerId)
        {
            try
            {
                return PartnerCenterApiClientSubscriptions.Value.GetOfferDetails(offerId);
            }
            catch (Exception ex)
            {
                Log.WriteError("GetO365OfferDetail", ex);
                throw Throw(ex);
            }
        }

        public override O365Offer[] GetO365OffersDetail()
        {
            try
            {
                return PartnerCenterApiClientSubscriptions.Value.GetOffersDetails();
            }
            catch (Exception ex)
            {
                Log.WriteError("GetO365OffersDetail", ex);
                throw Throw(ex);
            }
        }
    }
}
