/*
 * Part of the controller that sits between callers and the Microsoft Online Services provider.
 * Each provider call gets a fresh proxy bound to a service id, which is usually resolved from an
 * organization's package through GetMosServiceId. The code checks Office 365 user quota and
 * availability, reads and updates Azure subscription security policy, and suspends or resumes
 * Azure and Microsoft Online subscriptions for whole packages. It also keeps the stored Office 365
 * offer catalogue and its prices in step with a pricing table, reads users' licenses, and switches
 * off Exchange service plans. Most public methods record their work through TaskManager tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.LicenseServer;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.Utils;

namespace TalleRex.EnterpriseServer
{
	public partial class MicrosoftOnlineServicesController
    {
        #region Private methods

        /// <summary>
        /// Loads the extra settings for the service (and for the item, when one is given), then
        /// lets ServiceProviderProxy.Init bind the new proxy to that service, so every call here
        /// works on its own instance.
        /// </summary>
        internal static MicrosoftOnlineServices GetMicrosoftOnlineServices(int serviceId, int itemId = 0)
        {
            var result = new MicrosoftOnlineServices();
            var serviceSettingsAdditional = MicrosoftOnlineServiceUtils.GetMsolServiceAdditionalSettings(serviceId, itemId);
            ServiceProviderProxy.Init(result, serviceId, serviceSettingsAdditional);

            return result;
        }

        #endregion

        #region Global


        /// <summary>
        /// Only basic statistics are loaded. A null result counts as "no room". For example, with
        /// AllocatedO365Users 10 and O365Users 9, one new user gives 10 &lt;= 10, which passes,
        /// while two give 11 and fail.
        /// </summary>
        public static bool CheckO365UserQuota(int itemId, int newUsersCount = 1, bool withLog = false)
        {
            var stats = OrganizationController.OrganizationStatisticsSelectively(itemId, onlyBasicStats: true, loadActiveServicesTypes: false, loadAdditionalStats: false);
            if (stats == null)
            {
                return false;
            }
            // -1 / Unlimited Licenses
            return stats.AllocatedO365Users == -1
                || stats.O365Users + newUsersCount <= stats.AllocatedO365Users;
        }

		/// <summary>
		/// A false result means either the name is taken or the check failed, because every
		/// exception is logged and swallowed and execution falls through to the final return.
		/// </summary>
		public static bool  CheckO365UserAvailability(int itemId, string userPrincipalName)
		{
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CheckO365UserAvailability");
            try
            {
                // The cast gives access to PackageId, which selects the Microsoft Online service
                // for the organization. The null check throws into the catch below, so a missing
                // organization also ends in false.
                var org = (ServiceProviderItem)OrganizationController.GetOrganization(itemId);

                if (org == null)
                    throw new NullReferenceException("Organization not found");

                var settings = OrganizationController.GetOrganizationO365Settings(itemId);

                return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId)).CheckO365UserAvailability(settings, userPrincipalName);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                // The task opened before the try is closed here on every path, including the early
                // return of the provider's answer.
                TaskManager.CompleteTask();
            }

            return false;
		}

        /// <summary>
        /// Passes straight through to the provider with no task logging, so any exception reaches
        /// the caller.
        /// </summary>
        public static IntResult VerifyServiceSettings(int serviceId)
        {
            return GetMicrosoftOnlineServices(serviceId).VerifyServiceSettings();
        }

		#endregion

		#region Azure security policy

		/// <summary>
		/// The task is opened only inside the catch, so a log entry exists only for failures. The
		/// bare throw then passes the original exception and stack trace on to the caller.
		/// </summary>
		public static SecurityPolicy GetSecurityPolicy(int itemId, string subscriptionId, string tenantId)
		{
			try
			{
				var org = (ServiceProviderItem)OrganizationController.GetOrganization(itemId);

				if (org == null)
					throw new NullReferenceException("Organization not found");

				var settings = OrganizationController.GetOrganizationO365Settings(itemId);

				return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId)).GetSecurityPolicy(settings, subscriptionId);
			}
			catch (Exception ex)
			{
				TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_AZURE_SECURITY_POLICY");
				TaskManager.WriteError(ex);
				TaskManager.CompleteTask();
				throw;
			}
		}

		/// <summary>
		/// Works as read, modify, write: the current policy is fetched, its contact emails are
		/// replaced, and the whole policy object is sent back.
		/// </summary>
		public static void UpdateSubscriptionSecurityPolicySecurityContactEmails(int itemId, string subscriptionId, List<string> securityEmails, string tenantId)
		{
			try
			{
				var org = (ServiceProviderItem)OrganizationController.GetOrganization(itemId);

				if (org == null)
					throw new NullReferenceException("Organization not found");

				var settings = OrganizationController.GetOrganizationO365Settings(itemId);
				var service = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

				var securityPolicy = service.GetSecurityPolicy(settings, subscriptionId);

				if (securityPolicy == null)
					throw new NullReferenceException("Security policy for subscription " + subscriptionId + " not found");

                // When the policy has no Properties or no SecurityContactConfiguration, the emails
                // are not applied, but the policy is still sent back unchanged without an error.
                if (securityPolicy.Properties?.SecurityContactConfiguration != null)
                    securityPolicy.Properties.SecurityContactConfiguration.SecurityContactEmails = securityEmails;

                service.UpdateSubscriptionSecurityPolicy(settings, securityPolicy);
			}
			catch (Exception ex)
			{
				TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "UPDATE_AZURE_SECURITY_POLICY");
				TaskManager.WriteError(ex);
				TaskManager.CompleteTask();
				throw;
			}
		}

        /// <summary>
        /// Unlike the other organization lookups here, missing O365 settings are also rejected
        /// before the provider is called. Failures are logged and rethrown.
        /// </summary>
        public static bool IsAssignApiAppWithRoleToSubscription(int itemId, string role)
        {
            try
            {
                var org = (ServiceProviderItem)OrganizationController.GetOrganization(itemId);

                if (org == null)
                    throw new NullReferenceException("Organization not found");

                var settings = OrganizationController.GetOrganizationO365Settings(itemId);

                if (settings == null)
                    throw new NullReferenceException("Organization settings not found");

                return GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId)).IsAssignApiAppWithRoleToSubscription(settings, role);

            }
            catch (Exception ex)
            {
                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "IS_ASSIGN_ROLE_TO_AZURE_APP");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        #endregion

        #region Package Suspend/Resume Methods

        /// <summary>
        /// Packages with no Microsoft Online service (id 0 or less) are skipped. There is no
        /// try/catch, so an exception from any organization goes to the caller and the remaining
        /// organizations and packages are not processed.
        /// </summary>
        internal static void SuspendMicrosoftOnlineSubscriptions(List<PackageInfo> packages)
		{
            foreach (var package in packages)
            {
                var serviceId = PackageController.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");
                if (serviceId > 0)
                {
                    var service = GetMicrosoftOnlineServices(serviceId);
                    //get organizations
                    var organizations = OrganizationController.GetOrganizations(package.PackageId,true);
                    //go through organizations and suspend exchange online subscription
                    foreach (var org in organizations)
                    {
                        var settings = OrganizationController.GetOrganizationO365Settings(org.Id);
                        if (settings != null)
                        {
                            // Azure is suspended only when both a tenant and an Azure subscription
                            // id are stored. The Microsoft Online step below needs just the
                            // tenant.
                            if (settings.TenantId != null && settings.OrganizationAzureSettings?.SubscriptionId != null)
                            {
                                AzureSubscriptionsController.SuspendAzureSubscription(org.Id);
                            }
                        }
                        if (settings != null)
                        {
                            if (settings.TenantId != null)
                            {
                                //get available subscriptions
                                var availableSubscriptions = service.GetMosSubscriptions(settings);
                                //go through available subscriptions and suspend them

                                foreach (var availableSubscription in availableSubscriptions)
                                {
                                    // Each subscription is sent back with its current quantity and
                                    // the Suspend action, so only its state changes. The id is
                                    // formatted with the "D" specifier.
                                    service.UpdateSubscriptionQuantity(
                                        settings,
                                        availableSubscription.Id.ToString("D"),
                                        availableSubscription.Quantity,
                                        SubscriptionStateAction.Suspend);
                                }
                            }
                        }
                    }
                }
            }
		}

        /// <summary>
        /// Mirrors the suspend path, but brings Azure back by attaching an offer, and unsuspends
        /// only the subscriptions that back licenses in use.
        /// </summary>
        internal static void ResumeMicrosoftOnlineSubscriptions(List<PackageInfo> packages)
        {
            foreach (var package in packages)
            {
                var serviceId = PackageController.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices");
                if (serviceId > 0)
                {
                    var service = GetMicrosoftOnlineServices(serviceId);
                    //get organizations
                    var organizations = OrganizationController.GetOrganizations(package.PackageId, true);
                    //go through organizations and resume exchange online subscription
                    foreach (var org in organizations)
                    {                        
                        var settings = OrganizationController.GetOrganizationO365Settings(org.Id);
                        if (settings != null)
                        {
                            if (settings.TenantId !=null && settings.OrganizationAzureSettings?.SubscriptionId != null)
                            {
                                // The first offer returned is taken as the default. When there are
                                // no offers, or the first has an empty id, the Azure step is
                                // skipped for this organization.
                                var azureOffers = AzureSubscriptionsController.GetAzureOffers();
                                var defaultAzureOffer = azureOffers.FirstOrDefault();
                                var defaultAzureOfferId = defaultAzureOffer?.OfferId;

                                if (!string.IsNullOrEmpty(defaultAzureOfferId))
                                {
                                    AzureSubscriptionsController.AddOrAttachAzureSubscription(org.Id, defaultAzureOfferId, SecurityContext.User.EffectiveUserId, "00000000-0000-0000-0000-000000000000");
                                }
                            }
                        }

                        if (settings != null)
                        {
                            if (settings.TenantId != null)
                            {
                                var availableSubscriptions = service.GetMosSubscriptions(settings);
                                var allAssignedLicenses = service.GetAllAssignedLicenses(settings);

                                // Only licenses with consumed units are considered, so
                                // subscriptions whose licenses have no assigned units stay
                                // suspended. A subscription shared by several licenses is sent
                                // Unsuspend once for each of them.
                                foreach (var license in allAssignedLicenses.Where(l => l.ConsumedUnits > 0))
                                {
                                    var subscriptions = license.Subscriptions;
                                    foreach (var subscription in subscriptions)
                                    {
                                        // Subscriptions named by a license but missing from the
                                        // tenant's available list are ignored.
                                        var foundSubscription = availableSubscriptions.FirstOrDefault(s => s.Id == subscription.OcpSubscriptionId);
                                        if (foundSubscription != null)
                                        {
                                            service.UpdateSubscriptionQuantity(
                                                settings,
                                                foundSubscription.Id.ToString("D"),
                                                foundSubscription.Quantity,
                                                SubscriptionStateAction.Unsuspend);
                                        }
                                    }
                                }
                                
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region O365 Offer

        /// <summary>
        /// Merges each pricing-table offer with the provider's offer details and then inserts or
        /// updates it. An exception stops the loop, but offers already saved stay saved, and the
        /// error is recorded on the returned result.
        /// </summary>
        public static Providers.Common.ResultObject ImportO365Offers(IEnumerable<O365Offer> offersFromPricingTable)
		{
			var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "IMPORT_O365_OFFERS");
			try
			{
				// Any Microsoft Online service will do, because offer details come from the
				// provider rather than from a tenant.
				var service = GetFirstMosService();
                if (service == null)
                    throw new ApplicationException("There is no Microsoft Online Services in system.");

                // Keys are lowercased so that lookups ignore case. Two offers whose ids differ
                // only in case make ToDictionary throw, and the whole import fails before any
                // offer is saved.
                var offersWithExtraData = service.GetO365OffersDetail().ToDictionary(offer => offer.OfferId.ToLower());

                foreach (var offerFromPricingTable in offersFromPricingTable)
                {
                    // The flag is reset first, so an offer that reappears in the provider details
                    // loses a "not available" mark left by an earlier import.
                    offerFromPricingTable.IsNotAvailableForPurchase = false;//set default value
                    var offerWithExtraData = offersWithExtraData.ContainsKey(offerFromPricingTable.OfferId.ToLower()) 
                        ? offersWithExtraData[offerFromPricingTable.OfferId.ToLower()]
                        : null;
                    if (offerWithExtraData != null)//Get OfferLicenseDetails
                    {
                        offerFromPricingTable.IsAddOn = offerWithExtraData.IsAddOn;
                        offerFromPricingTable.UnitType = offerWithExtraData.UnitType;
                        offerFromPricingTable.PrerequisiteOffersIds = offerWithExtraData.PrerequisiteOffersIds;
                        // A null OfferUrl in the provider details throws here, which ends the
                        // import at this offer.
                        offerFromPricingTable.OfferUrl = offerWithExtraData.OfferUrl.ToLower();
                    }
                    else//offer not available to purchase yet - set flag
                    {
                        // Offers the provider doesn't list are marked unavailable only when they
                        // have no license agreement type.
                        if (offerFromPricingTable.LicenseAgreementType == O365AgreementType.None)
                        {
                            offerFromPricingTable.IsNotAvailableForPurchase = true;
                        }
                    }

					//If offer does not exist yet
					if (GetO365Offer(offerFromPricingTable.OfferId) == null)
					{
						// Existence is checked by reading the stored offer. Updates pass false, so
						// resource groups that were already saved are left as they are.
						AddO365Offer(offerFromPricingTable);
					}
					else
					{
						UpdateO365Offer(offerFromPricingTable, false);                        
					}
				}

            }
            catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_IMPORT_O365_OFFERS", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				// The result is handed to the task only on failure, so that its errors are written
				// to the task log.
				if (!result.IsSuccess)
					TaskManager.CompleteResultTask(result);
				else
					TaskManager.CompleteResultTask();
			}

			return result;
		}

		/// <summary>
		/// Walks the packages from PackageController.GetMyPackages(1) in order, and within each one
		/// its child packages. It returns the proxy for the first package that has a Microsoft
		/// Online service, or null when none has.
		/// </summary>
		private static MicrosoftOnlineServices GetFirstMosService()
		{
			MicrosoftOnlineServices result = null;

			var myPackages = PackageController.GetMyPackages(1);
			foreach (var package in myPackages)
			{
				var spackages = PackageController.GetPackagePackages(package.PackageId, true);
				foreach (var spackage in spackages)
				{
					var serviceId = PackageController.GetPackageServiceId(spackage.PackageId, "MicrosoftOnlineServices");
					if (serviceId > 0)
					{
						result = GetMicrosoftOnlineServices(serviceId);
						// This break leaves only the inner loop. The null check below then stops
						// the outer loop too.
						break;
					}
				}

				if (result != null)
					break;
			}

			return result;
		}

        /// <summary>
        /// Each offer loaded from the database is enriched with FillOfferWithExtraData before the
        /// array is returned.
        /// </summary>
        public static O365Offer[] GetO365Offers()
        {
            var result = ObjectUtils.CreateListFromDataReader<O365Offer>(DataProvider.GetO365Offers());

            foreach (var offer in result)
            {
                FillOfferWithExtraData(offer);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Matching ignores case. For example, ids ["A", "b"] with an add-on "B" give ["A"]. The
        /// offers are loaded once, and the filter is rerun over that array for each id.
        /// </summary>
        public static string[] ExcludeOfferAddonsAndNotAvailableIds(string[] offersIds)
        {
            var allAddons = GetO365OffersWithoutExtraData().Where(o => o.IsAddOn || o.IsNotAvailableForPurchase); // Offer-add-ons and pre-release(NotAvailableForPurchase) offers

            return offersIds.Where(id => allAddons.All(addon => !addon.OfferId.Equals(id, StringComparison.InvariantCultureIgnoreCase))).ToArray();
        }

        public static O365Offer[] GetO365OffersWithoutExtraData()
        {
            var result = ObjectUtils.CreateListFromDataReader<O365Offer>(DataProvider.GetO365Offers());

            return result.ToArray();
        }

        /// <summary>
        /// The provider already returns an array. Each add-on is completed with its prerequisite
        /// offers before it is returned.
        /// </summary>
        public static O365Offer[] GetO365OfferAddons(string offerId)
        {
            var result = DataProvider.GetO365OfferAddons(offerId);

            foreach (var offer in result)
            {
                DataProvider.AddToO365OfferPrerequisiteOffers(offer);
            }

            return result;
        }

        /// <summary>
        /// Same offer list as GetO365OffersWithoutExtraData, but each offer also gets its
        /// prerequisite offers, with no call to FillOfferWithExtraData.
        /// </summary>
        public static O365Offer[] GetO365OffersWithPrerequisiteOffers()
		{
			var result = ObjectUtils.CreateListFromDataReader<O365Offer>(DataProvider.GetO365Offers());

			foreach (var offer in result)
			{
				DataProvider.AddToO365OfferPrerequisiteOffers(offer);
			}

			return result.ToArray();
		}

		/// <summary>
		/// ImportO365Offers treats a null result from this lookup as "offer not stored yet".
		/// </summary>
		public static O365Offer GetO365Offer(string offerId)
		{
			var result = ObjectUtils.FillObjectFromDataReader<O365Offer>(DataProvider.GetO365Offer(offerId));
		    FillOfferWithExtraData(result);
            return result;
		}

        /// <summary>
        /// Prerequisite offers are added before FillOfferWithExtraData runs, so that step already
        /// sees them.
        /// </summary>
        public static O365Offer GetO365OfferWithPrerequisiteOffers(string offerId)
        {
            var result = ObjectUtils.FillObjectFromDataReader<O365Offer>(DataProvider.GetO365Offer(offerId));
            DataProvider.AddToO365OfferPrerequisiteOffers(result);
            FillOfferWithExtraData(result);
            return result;
        }

		/// <summary>
		/// Inserts the offer row, then its prices, then its resource groups. Prices go through
		/// AddO365OfferPrice, which logs and swallows its own errors, so a failed price does not
		/// mark this result as failed.
		/// </summary>
		public static ResultObject AddO365Offer(O365Offer offer)
		{
			var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "ADD_OFFICE365_OFFER");
			try
			{
				DataProvider.AddO365Offer(offer);

				foreach (var price in offer.Prices)
				{
					AddO365OfferPrice(price);
				}

                SaveO365ResourceGroups(offer.OfferId, offer.ResourceGroups);
            }
            catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_ADD_OFFICE365_OFFER", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
					TaskManager.CompleteResultTask(result);
				else
					TaskManager.CompleteResultTask();
			}

			return result;
		}

		/// <summary>
		/// Replaces all prices by deleting and re-inserting them. Unlike AddO365Offer, this calls
		/// DataProvider directly, so a price failure does fail the result. Resource groups are
		/// saved only when updateResourcesGroups is true.
		/// </summary>
		public static ResultObject UpdateO365Offer(O365Offer offer, bool updateResourcesGroups = true)
		{
			var result = TaskManager.StartResultTask<ResultObject>("ORGANIZATION", "UPDATE_OFFICE365_OFFER", offer.OfferId);
			try
			{
				DataProvider.UpdateO365Offer(offer);

				//Update prices
				DataProvider.DeleteO365OfferPrices(offer.OfferId);
				foreach (var price in offer.Prices)
				{
					DataProvider.AddO365OfferPrice(price);
				}

                if (updateResourcesGroups)
                {
                    SaveO365ResourceGroups(offer.OfferId, offer.ResourceGroups);                    
                }
            }
            catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_UPDATE_OFFICE365_OFFER", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
					TaskManager.CompleteResultTask(result);
				else
					TaskManager.CompleteResultTask();
			}

			return result;
		}

		/// <summary>
		/// Deletes only through DataProvider.DeleteO365Offer. A failure is returned in the result,
		/// not thrown.
		/// </summary>
		public static ResultObject DeleteO365Offer(string offerId)
		{
			var result = TaskManager.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "DELETE_OFFICE365_OFFER", offerId);
			try
			{
				DataProvider.DeleteO365Offer(offerId);
			}
			catch (Exception ex)
			{
				result.AddError("MICROSOFT_ONLINE_SERVICES_DELETE_OFFICE365_OFFER", ex);
				TaskManager.WriteError(ex);
			}
			finally
			{
				if (!result.IsSuccess)
					TaskManager.CompleteResultTask(result);
				else
					TaskManager.CompleteResultTask();
			}

			return result;
		}

        public static O365OfferPrice[] GetO365OfferPrices(string offerId)
        {
            var result = ObjectUtils.CreateListFromDataReader<O365OfferPrice>(DataProvider.GetO365OfferPrices(offerId));

            return result.ToArray();
        }

        /// <summary>
        /// Errors are written to the task log and swallowed, so a caller has no return value that
        /// shows a failure.
        /// </summary>
        public static void AddO365OfferPrice(O365OfferPrice price)
		{
			TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ADD_OFFICE365_OFFER_PRICE");
			try
			{
				DataProvider.AddO365OfferPrice(price);
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Like AddO365OfferPrice, this logs a failure and does not rethrow it.
		/// </summary>
		public static void DeleteO365OfferPrices(string offerId)
		{
			TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "DELETE_OFFICE365_OFFER_PRICES", offerId);
			try
			{
				DataProvider.DeleteO365OfferPrices(offerId);
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		#endregion

		#region O365 License

		/// <summary>
		/// Unless withFullOfferPath is set, OfferId is cut at the first colon, so "abc:def" becomes
		/// "abc". The offer lookup then uses that shortened id to fill the name, URL and add-on
		/// flag.
		/// </summary>
		public static List<O365UserLicense> GetUserO365Licenses(int itemId, int accountId, bool loadExtraData = true, bool withFullOfferPath = false)
        {
            var result = ObjectUtils.CreateListFromDataReader<O365UserLicense>(DataProvider.GetO365UserLicenses(accountId));

            foreach (var license in result)
            {
                if (license.OfferId != null && !withFullOfferPath)
                {
                    license.OfferId = license.OfferId.Split(':')[0];
                }

                var offer = GetO365Offer(license.OfferId);
                if (offer != null)
                {
                    license.Name = offer.DisplayName;
                    license.OfferUrl = offer.OfferUrl;
                    license.IsAddon = offer.IsAddOn;
                }
            }

           
            // Extra data needs the account's user principal name and Azure object id, so the
            // account is loaded only when extra data is requested.
            if (loadExtraData)
            {
                var account = GetAccount(itemId, accountId);
                FillLicensesWithExtraData(itemId, account.UserPrincipalName, account.AzureObjectId, result);
            }

            return result;
        }

        /// <summary>
        /// Same colon handling as GetUserO365Licenses, but the licenses are not enriched from the
        /// offer catalogue.
        /// </summary>
        public static List<O365UserLicense> GetOrganizationO365Licenses(int itemId, bool withFullOfferPath = false)
        {
            var result = ObjectUtils.CreateListFromDataReader<O365UserLicense>(DataProvider.GetO365OrganizationLicenses(itemId));

            if (!withFullOfferPath)
            {
                foreach (var license in result)
                {
                    if (license.OfferId != null)
                    {
                        license.OfferId = license.OfferId.Split(':')[0];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Looks up one license by its id and applies the same colon handling to OfferId.
        /// </summary>
        public static O365UserLicense GetUserO365LicenseById(int licenseId, bool withFullOfferPath = false)
        {
            var result = ObjectUtils.FillObjectFromDataReader<O365UserLicense>(DataProvider.GetO365UserLicenseById(licenseId));

            if (result.OfferId != null && !withFullOfferPath)
            {
                result.OfferId = result.OfferId.Split(':')[0];
            }

            return result;
        }

        /// <summary>
        /// Reloads every license of the account with extra data and keeps those with the same
        /// SkuId. It then marks as not in use each service plan whose name starts with EXCHANGE,
        /// leaving EXCHANGE_S_FOUNDATION alone, and writes the licenses back only when something
        /// was marked.
        /// </summary>
        internal static ResultObject DisableExchangeOnlineServicePlan(O365UserLicense license, Guid skuId)
        {
            var result = new ResultObject { IsSuccess = true };

            var accountLicenses = GetUserO365Licenses(license.ItemId, license.AccountId).Where(userLicense => userLicense.SkuId == skuId).ToArray();

            var hasChanges = false;
            foreach (var currentLicense in accountLicenses)
            {
                // With plans EXCHANGE_S_STANDARD, EXCHANGE_S_FOUNDATION and SHAREPOINTSTANDARD,
                // only the first is switched off. The prefix test ignores case because the name is
                // uppercased first.
                var exchangeServicePlans = currentLicense.ServicePlans.Where(sp =>
                    sp.ServicePlanName.ToUpper().StartsWith("EXCHANGE") &&
                    !sp.ServicePlanName.Equals("EXCHANGE_S_FOUNDATION", StringComparison.InvariantCultureIgnoreCase));//Do not Disable ExchangeSFoundation

                foreach (var servicePlan in exchangeServicePlans)
                {
                    servicePlan.IsInUse = false;
                    // The flag is set even when a plan was already not in use, so any matching
                    // plan leads to an update call.
                    hasChanges = true;
                }
            }

            if (hasChanges)
            {
                // The returned result comes from the update. The one-off task below records the
                // change under the account id.
                result = UpdateUserO365Licenses(license.ItemId, license.AccountId, accountLicenses);

                TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "EXCHANGE_ONLINE_SERVICEPLAN_DISABLED");
                TaskManager.Write($"ExchangeOnline service plan disabled. AccountId={license.AccountId}");
                TaskManager.CompleteTask();
            }

            // When nothing matched, the result is the initial success object and no update is
            // sent.
            return result;
        }

        #endregion
    }
}
