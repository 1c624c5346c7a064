/*
 * Manages Microsoft Online Services data for hosted organizations: Azure security policies,
 * suspending and resuming subscriptions per package, the stored catalogue of Office 365 offers and
 * prices, and users' licenses. Calls that touch a tenant first load the organization and its O365
 * settings, look up the package's Microsoft Online Services service id, then go through the proxy
 * returned by GetMicrosoftOnlineServices. Offer and license reads map data-provider readers into
 * objects and may enrich them with FillOfferWithExtraData or prerequisite-offer lookups.
 * Task-manager tasks wrap the work: ResultObject methods gather errors into their result, the void
 * price methods only log, and the security-policy and role-check methods log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.CoreEsToServerProxy;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.HostedSolution.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Data;
using TalleRex.EnterpriseServer.Source;

namespace TalleRex.EnterpriseServer
{
    public partial class MicrosoftOnlineServicesController : BaseDbContextController, IMicrosoftOnlineServicesController
    {
        #region Subscriptions

        /// <summary>
        /// Reads the security policy of one subscription through the proxy of the organization's
        /// package; tenantId is accepted but the lookup uses only the organization settings and
        /// subscriptionId.
        /// </summary>
        public SecurityPolicy GetSecurityPolicy(int itemId, string subscriptionId, string tenantId)
        {
            try
            {
                // A missing organization is turned into an exception here, so it reaches the catch
                // block and is logged like any other failure.
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                    throw new NullReferenceException("Organization not found");

                var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var service = GetMosServiceId(organization.PackageId);
                var proxy = GetMicrosoftOnlineServices(service);
                var securityPolicy = proxy.GetSecurityPolicy(organizationSettings, subscriptionId);

                return securityPolicy;
            }
            catch (Exception ex)
            {
                // The task is opened only on failure, just to record the error, and the bare throw
                // passes the original exception and stack trace on to the caller.
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_SECURITY_POLICY");
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Sets the security contact emails on a subscription with a read-modify-write: fetch the
        /// policy, replace the list, send the whole policy back.
        /// </summary>
        public void UpdateSubscriptionSecurityPolicySecurityContactEmails(int itemId, string subscriptionId, List<string> securityEmails, string tenantId)
        {
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                    throw new NullReferenceException("Organization not found");

                var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var service = GetMosServiceId(organization.PackageId);
                var proxy = GetMicrosoftOnlineServices(service);
                var securityPolicy = proxy.GetSecurityPolicy(organizationSettings, subscriptionId);

                // A null policy aborts here, before anything is written back.
                if (securityPolicy == null)
                    throw new NullReferenceException("Security policy for subscription " + subscriptionId + " not found");

                // The new list replaces the old one rather than being merged with it. If
                // Properties or SecurityContactConfiguration is null, the emails are dropped
                // without error and the policy is still sent back unchanged.
                if (securityPolicy.Properties?.SecurityContactConfiguration != null)
                    securityPolicy.Properties.SecurityContactConfiguration.SecurityContactEmails = securityEmails;

                proxy.UpdateSubscriptionSecurityPolicy(organizationSettings, securityPolicy);
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "UPDATE_AZURE_SECURITY_POLICY");
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Unlike the two methods above, this one also rejects missing O365 settings before calling
        /// the proxy; the role check itself is done by the proxy.
        /// </summary>
        public bool IsAssignApiAppWithRoleToSubscription(int itemId, string role)
        {
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                    throw new NullReferenceException("Organization not found");

                var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                if (organizationSettings == null)
                    throw new NullReferenceException("Organization settings not found");

                var service = GetMosServiceId(organization.PackageId);
                var proxy = GetMicrosoftOnlineServices(service);
                return proxy.IsAssignApiAppWithRoleToSubscription(organizationSettings, role);
            }
            catch (Exception ex)
            {
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "IS_ASSIGN_ROLE_TO_AZURE_APP");
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Runs for each package in turn; packages with no Microsoft Online Services service (id 0
        /// or less) are skipped.
        /// </summary>
        public void SuspendMicrosoftOnlineSubscriptions(List<PackageInfo> packages)
        {
            foreach (var package in packages)
            {
                int serviceId = _packageController.Value.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");

                if (serviceId > 0)
                {
                    var proxy = GetMicrosoftOnlineServices(serviceId);

                    // Every organization of the package is visited, and one proxy is shared by all
                    // of them.
                    foreach (var org in _organizationController.Value.GetOrganizations(package.PackageId, true))
                    {
                        var orgSettings = _organizationController.Value.GetOrganizationO365Settings(org.Id);

                        // Only organizations with both a tenant and an Azure subscription id get
                        // their Azure subscription suspended.
                        if ((orgSettings != null) && (orgSettings.TenantId != null) && (orgSettings?.OrganizationAzureSettings?.SubscriptionId != null))
                        {
                            _azureSubscriptionsController.Value.SuspendAzureSubscription(org.Id);
                        }

                        if ((orgSettings != null) && (orgSettings.TenantId != null))
                        {
                            // Each subscription of the tenant is sent with its current quantity,
                            // so the count stays the same and only the SuspendPlan state action
                            // changes.
                            var subscriptions = proxy.GetMosSubscriptions(orgSettings, null);
                            foreach (var subscription in subscriptions)
                            {
                                proxy.UpdateSubscriptionQuantity(orgSettings, subscription.Id.ToString("D"), subscription.Quantity,
                                    SubscriptionStateAction.SuspendPlan);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors SuspendMicrosoftOnlineSubscriptions, but the Azure subscription is added or
        /// re-attached instead of suspended, and only some Office subscriptions are resumed.
        /// </summary>
        public void ResumeMicrosoftOnlineSubscriptions(List<PackageInfo> packages)
        {
            foreach (var package in packages)
            {
                int serviceId = _packageController.Value.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");

                if (serviceId > 0)
                {
                    var proxy = GetMicrosoftOnlineServices(serviceId);

                    foreach (var org in _organizationController.Value.GetOrganizations(package.PackageId, true))
                    {
                        var orgSettings = _organizationController.Value.GetOrganizationO365Settings(org.Id);

                        if ((orgSettings != null) && (orgSettings.TenantId != null) && (orgSettings?.OrganizationAzureSettings?.SubscriptionId != null))
                        {
                            // The first offer returned by GetAzureOffers is used. With no offers,
                            // or an empty OfferId, the Azure step is skipped for this
                            // organization.
                            var offer = _azureSubscriptionsController.Value.GetAzureOffers().FirstOrDefault();
                            var offerId = offer?.OfferId;
                            if (!string.IsNullOrEmpty(offerId))
                            {
                                // The current effective user is passed as the acting user, and the
                                // last argument is always Guid.Empty in its "D" string form.
                                _azureSubscriptionsController.Value.AddOrAttachAzureSubscription(org.Id, offerId, _securityContext.Value.User.EffectiveUserId, Guid.Empty.ToString());
                            }
                        }

                        if ((orgSettings != null) && (orgSettings.TenantId != null))
                        {
                            var subscriptions = proxy.GetMosSubscriptions(orgSettings, null);
                            // Only license entries with at least one consumed unit count. For
                            // example, an account with ConsumedUnits 0 adds no subscription to
                            // resume.
                            var usersWithE1E2AlanLicenses = proxy.GetAllAssignedLicenses(orgSettings).Where(l => l.ConsumedUnits > 0);
                            foreach (var account in usersWithE1E2AlanLicenses)
                            {
                                foreach (var subscription in account.Subscriptions)
                                {
                                    // License subscriptions are matched to tenant subscriptions by
                                    // OcpSubscriptionId. Tenant subscriptions that no counted
                                    // account refers to are not resumed, and a subscription shared
                                    // by several accounts is sent once per account.
                                    var mosSubscription = subscriptions.FirstOrDefault(s => s.Id == subscription.OcpSubscriptionId);
                                    if (mosSubscription != null)
                                    {
                                        proxy.UpdateSubscriptionQuantity(orgSettings, mosSubscription.Id.ToString("D"), mosSubscription.Quantity,
                                            SubscriptionStateAction.ResumePlan);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion Subscriptions

        #region MOS offers

        /// <summary>
        /// Merges a pricing-table offer list with the offer details reported by the first Microsoft
        /// Online Services service found, then stores each offer, adding new ones and updating
        /// existing ones.
        /// </summary>
        public ResultObject ImportO365Offers(IEnumerable<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer> offersFromPricingTable)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "IMPORT_O365_OFFERS");

            try
            {
                // A single service supplies the details for all offers, so the import fails at
                // once when no package has the service.
                var mosService = GetFirstMosService();
                if (mosService == null)
                    throw new ApplicationException("There is no Microsoft Online Services in system.");

                // Keys are lower-cased, so the match below ignores case: an incoming "ABC" finds a
                // detail stored as "abc". Two details whose ids differ only in case make
                // ToDictionary throw, and the whole import fails.
                var offersDetails = mosService.GetO365OffersDetail().ToDictionary(o => o.OfferId.ToLower());

                foreach (var offer in offersFromPricingTable)
                {
                    // Reset on every run, so an offer marked unavailable earlier can become
                    // available again.
                    offer.IsNotAvailableForPurchase = false;

                    var offerDetails = offersDetails.ContainsKey(offer.OfferId.ToLower()) ? offersDetails[offer.OfferId.ToLower()] : null;
                    if (offerDetails != null)
                    {
                        offer.IsAddOn = offerDetails.IsAddOn;
                        offer.UnitType = offerDetails.UnitType;
                        offer.PrerequisiteOffersIds = offerDetails.PrerequisiteOffersIds;
                        offer.OfferUrl = offerDetails.OfferUrl.ToLower();
                    }
                    else if (offer.LicenseAgreementType == default(O365AgreementType))
                    {
                        offer.IsNotAvailableForPurchase = true;
                    }

                    // The update keeps the resource groups already stored. AddO365Offer and
                    // UpdateO365Offer run their own tasks and their ResultObjects are ignored
                    // here, so their errors do not reach this method's result.
                    if (GetO365Offer(offer.OfferId) == null)
                        AddO365Offer(offer);
                    else
                        UpdateO365Offer(offer, false);
                }
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_IMPORT_O365_OFFERS", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // A result with errors is passed on when the task is completed; a successful
                // result is not.
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }

        /// <summary>
        /// Walks the active child packages of each package from GetMyPackages and returns the proxy
        /// for the first one with a Microsoft Online Services service id above zero. Returns null
        /// if none has one.
        /// </summary>
        private Proxy.MicrosoftOnlineServices GetFirstMosService()
        {
            Proxy.MicrosoftOnlineServices result = null;

            var packages = _packageController.Value.GetMyPackages((int)TalleRex.Core.Common.UserRole.Administrator);
            foreach (var package in packages)
            {
                var packagesActivePackages = _packageController.Value.GetPackagePackages(package.PackageId, true);
                foreach (var packagesActivePackage in packagesActivePackages)
                {
                    int service = _packageController.Value.GetPackageServiceId(packagesActivePackage.PackageId, "MicrosoftOnlineServices");

                    if (service > 0)
                    {
                        result = GetMicrosoftOnlineServices(service);
                        // The break only leaves the inner loop; the null check below then stops
                        // the outer loop too.
                        break;
                    }
                }
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Every offer is enriched one by one, so the cost grows with the size of the catalogue.
        /// </summary>
        public O365Offer[] GetO365Offers()
        {
            var offers = ObjectUtils.CreateListFromDataReader<O365Offer>(_dataProvider.Value.GetO365Offers());
            foreach (O365Offer offer in offers)
            {
                FillOfferWithExtraData(offer);
            }

            return offers.ToArray();
        }

        /// <summary>
        /// Keeps the ids that match no add-on and no unavailable offer, compared without regard to
        /// case. Order and duplicates are kept: for input ["A", "b", "b"] and an add-on "a", the
        /// result is ["b", "b"].
        /// </summary>
        public string[] ExcludeOfferAddonsAndNotAvailableIds(string[] offersIds)
        {
            // The catalogue is read once. The Where runs again for each id, but only over the
            // array already loaded.
            var allAddons = GetO365OffersWithoutExtraData().Where(o => o.IsAddOn || o.IsNotAvailableForPurchase);
            return offersIds.Where(id => allAddons.All(addon => !addon.OfferId.Equals(id, StringComparison.InvariantCultureIgnoreCase))).ToArray();
        }

        public O365Offer[] GetO365OffersWithoutExtraData()
        {
            var offers = ObjectUtils.CreateListFromDataReader<O365Offer>(_dataProvider.Value.GetO365Offers());
            return offers.ToArray();
        }

        /// <summary>
        /// Add-ons come from the data provider as an array, and each one is filled in place with
        /// its prerequisite offers.
        /// </summary>
        public O365Offer[] GetO365OfferAddons(string offerId)
        {
            O365Offer[] offerAddons = _dataProvider.Value.GetO365OfferAddons(offerId);
            foreach (O365Offer offer in offerAddons)
            {
                //Get prerequisite offers
                _dataProvider.Value.AddToO365OfferPrerequisiteOffers(offer);
            }

            return offerAddons;
        }

        /// <summary>
        /// Same rows as GetO365OffersWithoutExtraData, plus prerequisite offers, without
        /// FillOfferWithExtraData.
        /// </summary>
        public O365Offer[] GetO365OffersWithPrerequisiteOffers()
        {
            var offers = ObjectUtils.CreateListFromDataReader<O365Offer>(_dataProvider.Value.GetO365Offers());
            foreach (O365Offer offer in offers)
            {
                //Get prerequisite offers
                _dataProvider.Value.AddToO365OfferPrerequisiteOffers(offer);
            }

            return offers.ToArray();
        }

        /// <summary>
        /// ImportO365Offers takes a null result here to mean the offer is not stored yet.
        /// </summary>
        public TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer GetO365Offer(string offerId)
        {
            var offer = ObjectUtils.FillObjectFromDataReader<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer>(_dataProvider.Value.GetO365Offer(offerId));

            FillOfferWithExtraData(offer);

            return offer;
        }

        /// <summary>
        /// Prerequisite offers are loaded before the extra data is filled in.
        /// </summary>
        public TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferWithPrerequisiteOffers(string offerId)
        {
            var offer = ObjectUtils.FillObjectFromDataReader<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer>(_dataProvider.Value.GetO365Offer(offerId));

            _dataProvider.Value.AddToO365OfferPrerequisiteOffers(offer);

            FillOfferWithExtraData(offer);

            return offer;
        }

        /// <summary>
        /// Inserts the offer row, then its prices, then its resource groups, in that order.
        /// </summary>
        public ResultObject AddO365Offer(TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer offer)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "ADD_OFFICE365_OFFER");

            try
            {
                _dataProvider.Value.AddO365Offer(offer);

                foreach (var price in offer.Prices)
                {
                    // Each price goes through AddO365OfferPrice, which logs and swallows its own
                    // errors, so a failed price does not mark this result as failed.
                    AddO365OfferPrice(price);
                }

                SaveO365ResourceGroups(offer.OfferId, offer.ResourceGroups);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_OFFICE365_OFFER", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }
            return result;
        }

        /// <summary>
        /// Replaces all stored prices of the offer with offer.Prices. Resource groups are saved
        /// only when updateResourcesGroups is true, which ImportO365Offers turns off.
        /// </summary>
        public ResultObject UpdateO365Offer(TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer offer, bool updateResourcesGroups = true)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("ORGANIZATION", "UPDATE_OFFICE365_OFFER", offer.OfferId);

            try
            {
                _dataProvider.Value.UpdateO365Offer(offer);

                // Old prices are deleted first so none linger next to the new set. The new prices
                // are then written straight to the data provider, with no task for each price.
                _dataProvider.Value.DeleteO365OfferPrices(offer.OfferId);

                foreach (var price in offer.Prices)
                {
                    _dataProvider.Value.AddO365OfferPrice(price);
                }

                if (updateResourcesGroups)
                    SaveO365ResourceGroups(offer.OfferId, offer.ResourceGroups);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_OFFICE365_OFFER", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }

        /// <summary>
        /// Only the data-provider delete is called here, and any error is stored in the returned
        /// result.
        /// </summary>
        public ResultObject DeleteO365Offer(string offerId)
        {
            var result = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "DELETE_OFFICE365_OFFER", offerId);
            try
            {
                _dataProvider.Value.DeleteO365Offer(offerId);
            }
            catch (Exception ex)
            {
                result.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_OFFICE365_OFFER", ex);
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                if (!result.IsSuccess)
                    _taskManager.Value.CompleteResultTask(result);
                else
                    _taskManager.Value.CompleteResultTask();
            }

            return result;
        }

        public TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365OfferPrice[] GetO365OfferPrices(string offerId)
        {
            var prices = ObjectUtils.CreateListFromDataReader<TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365OfferPrice>(_dataProvider.Value.GetO365OfferPrices(offerId));
            return prices.ToArray();
        }

        /// <summary>
        /// Failures are logged and not rethrown, so callers cannot tell whether the price was
        /// stored.
        /// </summary>
        public void AddO365OfferPrice(TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365.O365OfferPrice price)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "ADD_OFFICE365_OFFER_PRICE");

            try
            {
                _dataProvider.Value.AddO365OfferPrice(price);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Same pattern as AddO365OfferPrice: errors are logged in the task and do not reach the
        /// caller.
        /// </summary>
        public void DeleteO365OfferPrices(string offerId)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "DELETE_OFFICE365_OFFER_PRICES", offerId);
            try
            {
                _dataProvider.Value.DeleteO365OfferPrices(offerId);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        #endregion MOS offers

        /// <summary>
        /// Builds an account's licenses from stored rows, trims each OfferId to its offer part
        /// unless withFullOfferPath is set, names each license from the matching stored offer, then
        /// optionally adds extra data for the account.
        /// </summary>
        public List<O365UserLicense> GetUserO365Licenses(int itemId, int accountId, bool loadExtraData = true, bool withFullOfferPath = false)
        {
            var licenses = ObjectUtils.CreateListFromDataReader<O365UserLicense>(_dataProvider.Value.GetO365UserLicenses(accountId));
            foreach (O365UserLicense license in licenses)
            {
                //filter Plan part from OfferId (3bb9827b-4a12-4fbf-9386-028adce1daea:EXCHANGESTANDARD)
                if (license.OfferId != null && !withFullOfferPath)
                    license.OfferId = license.OfferId.Split(':')[0];

                // The offer is looked up with the trimmed id when trimming applies. When
                // withFullOfferPath is true the full "offer:plan" id is used, and the lookup may
                // find nothing, leaving Name, OfferUrl and IsAddon unset.
                var offer = GetO365Offer(license.OfferId);

                if (offer != null)
                {
                    license.Name = offer.DisplayName;
                    license.OfferUrl = offer.OfferUrl;
                    license.IsAddon = offer.IsAddOn;
                }
            }

            if (loadExtraData)
            {
                // The account's UserPrincipalName and AzureObjectId are what
                // FillLicensesWithExtraData receives together with the license list.
                var account = GetAccount(itemId, accountId);

                FillLicensesWithExtraData(itemId, account.UserPrincipalName, account.AzureObjectId, licenses);
            }

            return licenses;
        }

        /// <summary>
        /// Unlike GetUserO365Licenses, this only trims OfferId and does not add offer names or
        /// extra data.
        /// </summary>
        public List<O365UserLicense> GetOrganizationO365Licenses(int itemId, bool withFullOfferPath = false)
        {
            var licenses = ObjectUtils.CreateListFromDataReader<O365UserLicense>(_dataProvider.Value.GetO365OrganizationLicenses(itemId));
            if (!withFullOfferPath)
            {
                foreach (O365UserLicense license in licenses)
                {
                    //filter Plan part from OfferId (3bb9827b-4a12-4fbf-9386-028adce1daea:EXCHANGESTANDARD)
                    if (license.OfferId != null)
                        license.OfferId = license.OfferId.Split(':')[0];
                }
            }

            return licenses;
        }

        /// <summary>
        /// For example, "X:EXCHANGESTANDARD" becomes "X" unless withFullOfferPath is true.
        /// </summary>
        public O365UserLicense GetUserO365LicenseById(int licenseId, bool withFullOfferPath = false)
        {
            var license = ObjectUtils.FillObjectFromDataReader<O365UserLicense>(_dataProvider.Value.GetO365UserLicenseById(licenseId));

            if (license.OfferId != null && !withFullOfferPath)
                license.OfferId = license.OfferId.Split(':')[0];

            return license;
        }

        /// <summary>
        /// Turns off the Exchange service plans in an account's licenses for one SKU and saves the
        /// licenses only if at least one plan changed. Otherwise it returns a result marked
        /// successful without writing anything.
        /// </summary>
        public ResultObject DisableExchangeOnlineServicePlan(O365UserLicense license, Guid skuId)
        {
            var res = new ResultObject() { IsSuccess = true };

            // Loaded with the default loadExtraData, so the account's extra license data is filled
            // in before its service plans are read.
            var userLicenses = GetUserO365Licenses(license.ItemId, license.AccountId).Where(userLicense => userLicense.SkuId == skuId).ToArray();

            var containsExchangeOnlineServices = false;
            foreach (var userLicense in userLicenses)
            {
                // The prefix check ignores case, and EXCHANGE_S_FOUNDATION is excluded. For
                // example, "EXCHANGE_S_STANDARD" is turned off, "EXCHANGE_S_FOUNDATION" stays on,
                // and a plan whose name does not start with "Exchange" is untouched.
                foreach (var servicePlan in userLicense.ServicePlans.Where(sp => sp.ServicePlanName.ToUpper().StartsWith("EXCHANGE") && !sp.ServicePlanName.Equals("EXCHANGE_S_FOUNDATION", StringComparison.InvariantCultureIgnoreCase)))
                {
                    servicePlan.IsInUse = false;
                    containsExchangeOnlineServices = true;
                }
            }

            if (containsExchangeOnlineServices)
            {
                // All licenses with this SKU are sent back, including any whose plans did not
                // change.
                res = UpdateUserO365Licenses(license.ItemId, license.AccountId, userLicenses);
                // The log entry is written after the update whatever result the update returned.
                _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "EXCHANGE_ONLINE_SERVICEPLAN_DISABLED");
                _taskManager.Value.Write($"ExchangeOnline service plan disabled. AccountId={license.AccountId}");
                _taskManager.Value.CompleteTask();
            }

            return res;
        }
    }
}
