using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Controllers
{
	/// <summary>
	/// Every endpoint requires an authenticated caller. Those marked UnrestrictedAccess skip only
	/// the role permission check, not authentication.
	/// </summary>
	[Authorize]
	[Route("[controller]/[action]")]
	public class esEcommerceController : ControllerBase
	{
		private readonly IEcommerceController _ecommerceController;
		private readonly IWellsFargoController _wellsFargoController;
		private readonly IUserController _userController;
		private readonly SecurityContext _securityContext;

		/// <summary>
		/// All collaborators are supplied by dependency injection. The security context carries the
		/// caller's rights used by the product and category checks.
		/// </summary>
		public esEcommerceController(IEcommerceController ecommerceController, IWellsFargoController wellsFargoController,
			IUserController userController, SecurityContext securityContext)
		{
			_ecommerceController = ecommerceController;
			_wellsFargoController = wellsFargoController;
			_userController = userController;
			_securityContext = securityContext;
		}

		#region Public Methods

		#region Ecommerce

		/// <summary>
		/// Verifies the payment gateway settings using the transaction key stored in the ecommerce policy; this doesn't save the settings
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="apiLoginId">The Api login id.</param>
		/// <param name="environment">The environment.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public bool VerifyStoredSettings([UserId] int userId, string apiLoginId, string environment)
		{
			// The stored key is chosen to match the environment being verified, so a sandbox check
			// never sends the live transaction key and the reverse.
			string apiTransactionKey = StoredPolicySecret(userId,
				IsSandbox(environment) ? UserSettings.ECOMMERCE_POLICY_ApiTransactionKey_For_Test : UserSettings.ECOMMERCE_POLICY_ApiTransactionKey);
			return _ecommerceController.VerifySettings(apiLoginId, apiTransactionKey, environment);
		}

		/// <summary>
		/// Makes a hello request to Wells Fargo for the new credentials using the stored Consumer Secret from the ecommerce policy.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="credentials">Wells Fargo credentials</param>
		/// <param name="environment">Wells Fargo environment</param>
		/// <returns>Wells Fargo result</returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public WellsFargoResultObject HelloWellsFargoWithStoredSecret([UserId] int userId, WellsFargoCredentials credentials, WellsFargoEnvironment environment)
		{
			// Any ConsumerSecret sent by the caller is overwritten with the stored one. Both
			// Sandbox and Qwinsndbx use the test secret; every other environment uses the live
			// one.
			credentials.ConsumerSecret = StoredPolicySecret(userId,
				environment == WellsFargoEnvironment.Sandbox || environment == WellsFargoEnvironment.Qwinsndbx
					? UserSettings.ECOMMERCE_POLICY_WFG_ApiConsumerSecret_ForTest
					: UserSettings.ECOMMERCE_POLICY_WFG_ApiConsumerSecret);
			return _wellsFargoController.HelloWellsFargo(credentials, environment);
		}

		/// <summary>
		/// Verifies TaxJar settings with stored policy secret.
		/// </summary>
		/// <param name="userId">user id</param>
		/// <param name="address">Address.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public bool VerifyStoredTaxJarSettings([UserId] int userId, TaxJarAddress address)
		{
			// The token comes only from the stored policy, so the client never needs to hold it.
			return _ecommerceController.VerifyTaxJarSettings(StoredPolicySecret(userId, UserSettings.ECOMMERCE_POLICY_TAXJAR_ApiToken), address);
		}

		/// <summary>
		/// Verifies the payment gateway settings; this doesn't save the settings
		/// </summary>
		/// <param name="apiLoginId">The Api login id.</param>
		/// <param name="apiTransactionKey">The api transaction key.</param>
		/// <param name="environment">The environment.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment)
		{
			return _ecommerceController.VerifySettings(apiLoginId, apiTransactionKey, environment);
		}

		/// <summary>
		/// Checks whether account is ecommerce owner
		/// </summary>
		/// <param name="userId">User id</param>
		/// <returns></returns>
		[HttpPost]
		[UnrestrictedAccess("Only enabling check")]
		[AiExposed]
		public bool IsEcommerceOwner([UserId] int userId)
		{
			return _ecommerceController.IsEcommerceOwner(userId);
		}

		/// <summary>
		/// Gets the ids of hosting plans where the specified boolean quota is enabled.
		/// </summary>
		/// <param name="quotaName">The quota name.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName)
		{
			return _ecommerceController.GetHostingPlanIdsWithEnabledBooleanQuota(quotaName);
		}

		/// <summary>
		/// Makes a hello request to Wells Fargo for the provided credentials.
		/// </summary>
		/// <param name="credentials">Wells Fargo credentials</param>
		/// <param name="environment">Wells Fargo environment</param>
		/// <returns>Wells Fargo result</returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public WellsFargoResultObject HelloWellsFargo(WellsFargoCredentials credentials, WellsFargoEnvironment environment)
		{
			return _wellsFargoController.HelloWellsFargo(credentials, environment);
		}

		#endregion

		#region Customer Profile

		/// <summary>
		/// Creates the customer profile in the Payment Gateway.
		/// Internal use only
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void CreateCustomerProfile(CustomerProfile customerProfile, string existingId)
		{
			// Customer profiles created through this endpoint always use the VISACheckout payment
			// profile type.
			_ecommerceController.CreateCustomerProfile(customerProfile, existingId, Base.Ecommerce.PaymentProfileType.VISACheckout);
		}

		/// <summary>
		/// Updates the customer profile in the Payment Gateway.
		/// Internal use only
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void UpdateCustomerProfile(CustomerProfile customerProfile)
		{
			_ecommerceController.UpdateCustomerProfile(customerProfile);
		}

		/// <summary>
		/// Deletes the customer profile in the Payment Gateway.
		/// Internal use only
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void DeleteCustomerProfile([UserId] int userid)
		{
			_ecommerceController.DeleteCustomerProfile(userid);
		}

		/// <summary>
		/// Get customer profile from the Payment Gateway.
		/// Internal use only
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public CustomerProfile GetCustomerProfile([UserId] int userId)
		{
			return _ecommerceController.GetCustomerProfile(userId);
		}

		/// <summary>
		/// Gets customer profiles that aren't linked with any BillingProfile
		/// Internal use only
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public CustomerProfile[] GetFreeCustomerProfiles([UserId] int userId)
		{
			return _ecommerceController.GetFreeCustomerProfiles(userId);
		}

		/// <summary>
		/// Gets the customer profiles that match the given userid or email
		/// Internal use only
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public CustomerProfile[] GetCustomerProfilesForImport([UserId] int userId)
		{
			return _ecommerceController.GetCustomerProfilesForImport(userId);
		}

		/// <summary>
		/// Check whether account is ecommerce owner and user has enough rights to update Customer Profiles for current user (its children included)
		/// </summary>
		/// <param name="userId">User id</param>
		/// <returns>true if user has enough permissions to update customer profiles, otherwise - false</returns>
		[HttpPost]
		[UnrestrictedAccess("Only permission check")]
		public bool AllowUpdateCustomerProfile([UserId] int userId)
		{
			return _ecommerceController.AllowUpdateCustomerProfile(userId);
		}

		/// <summary>
		/// Checks whether account is ecommerce owner
		/// </summary>
		/// <param name="userId">User id</param>
		/// <returns>true if ecommerce is enabled, otherwise - false</returns>
		[HttpPost]
		[UnrestrictedAccess("Only enabling check")]
		public bool ECommerceEnabled([UserId] int userId)
		{
			return _ecommerceController.ECommerceEnabled(userId);
		}

		/// <summary>
		/// Checks whether the user is an ecommerce customer
		/// Internal use only
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public bool IsEcommerceCustomer([UserId] int userId)
		{
			return _ecommerceController.IsEcommerceCustomer(userId);
		}

		#endregion

		#region Ecommerce product category management

		/// <summary>
		/// Creates the ec product category.
		/// </summary>
		/// <param name="category">The category.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.AdminOrReseller)]
		public void CreateEcProductCategory(ProductCategory category)
		{
			DemandCategoryWrite(category, true);
			_ecommerceController.CreateEcProductCategory(category);
		}

		/// <summary>
		/// Updates the ec product category.
		/// </summary>
		/// <param name="category">The category.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.AdminOrReseller)]
		public void UpdateEcProductCategory(ProductCategory category)
		{
			DemandCategoryWrite(category, false);
			_ecommerceController.UpdateEcProductCategory(category);
		}

		/// <summary>
		/// Deletes the ec product category.
		/// </summary>
		/// <param name="id">The id.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.AdminOrReseller)]
		public void DeleteEcProductCategory(int id)
		{
			// The category is loaded first so the check runs against its stored owner. If no
			// category is found, the check receives a null owner. The check comes before the
			// delete so a denied call changes nothing.
			_securityContext.CheckProductCategoryWriteAccess(_ecommerceController.GetEcProductCategory(id)?.UserId);
			_ecommerceController.DeleteEcProductCategory(id);
		}

		/// <summary>
		/// Gets the ec product category.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public ProductCategory GetEcProductCategory(int id)
		{
			ProductCategory category = _ecommerceController.GetEcProductCategory(id);
			// A category that does not exist and one the caller may not read both return null, so
			// a caller cannot tell them apart.
			return category != null && _securityContext.CanReadProductCategory(category.UserId) ? category : null;
		}

		/// <summary>
		/// Gets the ec product categories.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public ProductCategory[] GetEcProductCategories([UserId] int userId)
		{
			return _ecommerceController.GetEcProductCategories(userId);
		}


		/// <summary>
		/// Gets the EC subscription billing address attached to a subscription if it exists for user.
		/// </summary>
		/// <param name="userId">User.</param>
		/// <param name="subscriptionId">Subscription id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress([UserId] int userId, int subscriptionId)
		{
			return _ecommerceController.GetEcSubscriptionBillingAddress(userId, subscriptionId);
		}

		/// <summary>
		/// Creates the EC subscription billing address.
		/// </summary>
		/// <param name="address">The address.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void CreateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
		{
			_ecommerceController.CreateEcSubscriptionBillingAddress(address);
		}

		/// <summary>
		/// Updates the EC subscription billing address.
		/// </summary>
		/// <param name="address">The address.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void UpdateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
		{
			_ecommerceController.UpdateEcSubscriptionBillingAddress(address);
		}

		#endregion

		#region Invoice Term management

		/// <summary>
		/// Creates the EC invoice term.
		/// </summary>
		/// <param name="term">The term.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.Admin)]
		public void CreateEcInvoiceTerm(InvoiceTerm term)
		{
			_ecommerceController.CreateEcInvoiceTerm(term);
		}

		/// <summary>
		/// Updates the EC invoice term.
		/// </summary>
		/// <param name="term">The term.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.Admin)]
		public void UpdateEcInvoiceTerm(InvoiceTerm term)
		{
			_ecommerceController.UpdateEcInvoiceTerm(term);
		}

		/// <summary>
		/// Sets the EC default invoice term.
		/// </summary>
		/// <param name="id">The id.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.Admin)]
		public void SetEcDefaultInvoiceTerm(int id)
		{
			_ecommerceController.SetEcDefaultInvoiceTerm(id);
		}

		/// <summary>
		/// Deletes the EC invoice term.
		/// </summary>
		/// <param name="id">The id.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.Admin)]
		public void DeleteEcInvoiceTerm(int id)
		{
			_ecommerceController.DeleteEcInvoiceTerm(id);
		}

		/// <summary>
		/// Gets the EC invoice terms.
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public InvoiceTerm[] GetEcInvoiceTerms()
		{
			return _ecommerceController.GetEcInvoiceTerms();
		}

		/// <summary>
		/// Gets the EC invoice term by id.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public InvoiceTerm GetEcInvoiceTerm(int id)
		{
			return _ecommerceController.GetEcInvoiceTerm(id);
		}


		/// <summary>
		/// Gets the invoice term for user.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public InvoiceTerm GetEcUserInvoiceTerm([UserId] int userId)
		{
			return _ecommerceController.GetEcUserInvoiceTerm(userId);
		}

		#endregion

		#region Product Plan management

		/// <summary>
		/// Creates the ec product.
		/// </summary>
		/// <param name="product">The product.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.AdminOrReseller)]
		public void CreateEcProduct(Product product)
		{
			DemandProductWrite(product);
			_ecommerceController.CreateEcProduct(product);
		}

		/// <summary>
		/// Updates the ec product.
		/// </summary>
		/// <param name="product">The product.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.AdminOrReseller)]
		public void UpdateEcProduct(Product product)
		{
			DemandProductWrite(product);
			_ecommerceController.UpdateEcProduct(product);
		}

		/// <summary>
		/// Publishes product prices and optional product cost updates.
		/// </summary>
		/// <param name="planId">Product id.</param>
		/// <param name="cost">Optional new product cost.</param>
		/// <param name="prices">Changed price values.</param>
		/// <param name="allowLargeChange">True when senior role confirmed a large markup change.</param>
		/// <returns>Price changes.</returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.AdminOrReseller)]
		public List<EcPriceChange> SetEcProductPricing(int planId, decimal? cost, EcPriceUpdate[] prices, bool allowLargeChange = false)
		{
			// Write access to the plan is checked before any price or cost is changed.
			_securityContext.CheckProductWriteAccess(planId);
			return _ecommerceController.SetEcProductPricing(planId, cost, prices, allowLargeChange);
		}

		/// <summary>
		/// Looks up live Mix-Or-Sync addon reconciliation data for one product or all products.
		/// </summary>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read, AccountTypes = PeerPermContext.Admin)]
		public List<EcMosAddonReconciliation> GetEcMosReconciliation(int? planId = null)
		{
			return _ecommerceController.GetEcMosReconciliation(planId);
		}

		/// <summary>
		/// Reports whether each of a product's cost-less plan price ids has subscriptions and/or transactions,
		/// so the UI can populate billing-table exception dropdowns.
		/// </summary>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public List<EcPriceRowUsage> GetEcPriceRowUsage(int planId)
		{
			// Without read access an empty list is returned rather than null.
			return _securityContext.GetProductReadAccess(planId) != SecurityContext.ProductReadAccess.None
				? _ecommerceController.GetEcPriceRowUsage(planId)
				: new List<EcPriceRowUsage>();
		}

		/// <summary>
		/// Enables or disables the requested cost-less plan price rows of a product.
		/// </summary>
		/// <param name="planId">Product id.</param>
		/// <param name="rows">Requested rows and desired enabled state.</param>
		/// <param name="allowDisableWithActiveSubscriptions">True when a senior role confirmed disabling rows that are in use.</param>
		/// <returns>Rows actually changed, with the change type.</returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.AdminOrReseller)]
		public List<EcPriceRowChange> SetEcPriceRowsEnabled(int planId, EcPriceRowState[] rows, bool allowDisableWithActiveSubscriptions = false)
		{
			// Write access is checked before any row is enabled or disabled.
			_securityContext.CheckProductWriteAccess(planId);
			return _ecommerceController.SetEcPriceRowsEnabled(planId, rows, allowDisableWithActiveSubscriptions);
		}

		/// <summary>
		/// Deletes the ec product.
		/// </summary>
		/// <param name="planId">The plan id.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.AdminOrReseller)]
		public void DeleteEcProduct(int planId)
		{
			// Write access is checked before the product is deleted.
			_securityContext.CheckProductWriteAccess(planId);
			_ecommerceController.DeleteEcProduct(planId);
		}

		/// <summary>
		/// Gets the ec product.
		/// </summary>
		/// <param name="planId">The plan id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public Product GetEcProduct(int planId)
		{
			// Access is looked up by the requested plan id, and the product's Cost is cleared
			// unless the caller's level includes it.
			return ReadableProduct(_ecommerceController.GetEcProduct(planId), _securityContext.GetProductReadAccess(planId));
		}

		/// <summary>
		/// Gets the ec product with archived prices.
		/// </summary>
		/// <param name="planId">The plan id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public Product GetEcProductWitArchivedPrices(int planId)
		{
			// Uses the same access rules as GetEcProduct; archived prices do not change who may
			// read the product.
			return ReadableProduct(_ecommerceController.GetEcProductWitArchivedPrices(planId), _securityContext.GetProductReadAccess(planId));
		}

		/// <summary>
		/// Gets the customer's products.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="isAddon">if set to <c>true</c> [is addon].</param>
		/// <param name="visibleInMarketPlace">The visible in market place.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public Product[] GetCustomerProducts([UserId] int userId, bool isAddon, bool? visibleInMarketPlace)
		{
			// The result is filtered per product, so it may be shorter than what the backend
			// returned.
			return ReadableProducts(_ecommerceController.GetCustomerProducts(userId, isAddon, visibleInMarketPlace));
		}

		/// <summary>
		/// Gets the admin's domain products.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="isAddon">if set to <c>true</c> [is addon].</param>
		/// <param name="visibleInMarketPlace">The visible in market place.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public Product[] GetAdminProducts([UserId] int userId, bool isAddon, bool? visibleInMarketPlace)
		{
			return ReadableProducts(_ecommerceController.GetAdminProducts(userId, isAddon, visibleInMarketPlace));
		}

		/// <summary>
		/// Gets the addon products of the product.
		/// </summary>
		/// <param name="planId">The plan id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public Product[] GetAddonProducts(int planId, bool includeDomains, bool? visibleInMarketPlace)
		{
			// Without read access to the base plan, an empty array is returned and the backend is
			// never queried. With access, each addon is still filtered by its own plan's access.
			return _securityContext.GetProductReadAccess(planId) != SecurityContext.ProductReadAccess.None
				? ReadableProducts(_ecommerceController.GetAddonProducts(planId, includeDomains, visibleInMarketPlace))
				: [];
		}

		/// <summary>
		/// Determines whether the product is a domain product.
		/// </summary>
		/// <param name="planId">The plan id.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public bool IsDomainProduct(int planId)
		{
			// Without read access the result is false, the same as for a product that is not a
			// domain product.
			return _securityContext.GetProductReadAccess(planId) != SecurityContext.ProductReadAccess.None
				&& _ecommerceController.IsDomainProduct(planId);
		}

		/// <summary>
		/// Gets the product prices.
		/// </summary>
		/// <param name="planId">The plan id.</param>
		/// <param name="includeArchivedPrices">if set to <c>true</c> [include archived prices].</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public ProductPrice[] GetProductPrices(int planId, bool includeArchivedPrices)
		{
			// Without read access an empty array is returned rather than null.
			return _securityContext.GetProductReadAccess(planId) != SecurityContext.ProductReadAccess.None
				? _ecommerceController.GetProductPrices(planId, includeArchivedPrices)
				: [];
		}

		/// <summary>
		/// Gets the price of product.
		/// </summary>
		/// <param name="priceid">The priceid.</param>
		/// <returns></returns>
		[AiExposed]
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public ProductPrice GetProductPrice(int priceid)
		{
			ProductPrice price = _ecommerceController.GetProductPrice(priceid);
			// Access can only be decided after the price is loaded, because it depends on the plan
			// the price belongs to. A missing price and a denied one both return null.
			return price != null && _securityContext.GetProductReadAccess(price.PlanId) != SecurityContext.ProductReadAccess.None ? price : null;
		}

		/// <summary>
		/// Applies a read-access level to one product. No access, or a missing product, gives null.
		/// Any level below CostAndAvailablePrice keeps the product but clears its Cost. The passed
		/// instance itself is changed, not a copy.
		/// </summary>
		private Product ReadableProduct(Product product, SecurityContext.ProductReadAccess access)
		{
			if (product == null || access == SecurityContext.ProductReadAccess.None)
				return null;

			if (access != SecurityContext.ProductReadAccess.CostAndAvailablePrice)
				product.Cost = null;

			return product;
		}

		/// <summary>
		/// Filters a product list by the caller's access. Administrators get the list unchanged,
		/// including costs. Others lose products they cannot read and see Cost cleared where their
		/// level does not include it. A null list is returned as null.
		/// </summary>
		private Product[] ReadableProducts(Product[] products)
		{
			if (products == null || _securityContext.IsAdministrator)
				return products;

			// Access for all plan ids is fetched in one lookup rather than once per product. Every
			// PlanId in the list is then read from this dictionary.
			Dictionary<int, SecurityContext.ProductReadAccess> access = _securityContext.GetProductReadAccess(products.Select(p => p.PlanId));
			return products
				.Select(p => ReadableProduct(p, access[p.PlanId]))
				.Where(p => p != null)
				.ToArray();
		}

		/// <summary>
		/// Enforces write rules for a category before it is created or updated. New categories are
		/// checked against the owner given in the request. Updates are checked against the owner
		/// already stored, and only an administrator may move a category to a different owner.
		/// </summary>
		private void DemandCategoryWrite(ProductCategory category, bool isNew)
		{
			ArgumentNullException.ThrowIfNull(category);
			ProductCategory stored = null;
			if (isNew)
			{
				// For a new category nothing is stored yet, so the owner named in the request is
				// the only one that can be checked.
				_securityContext.CheckProductCategoryWriteAccess(category.UserId);
			}
			else
			{
				// Updates are authorised against the stored owner rather than the submitted one.
				// Otherwise a caller could name their own user id and gain write access to someone
				// else's category.
				stored = _ecommerceController.GetEcProductCategory(category.Id);
				_securityContext.CheckProductCategoryWriteAccess(stored?.UserId);
				// Non-administrators may edit a category but may not hand it to a different owner.
				if (!_securityContext.IsAdministrator && category.UserId != stored!.UserId)
					throw new UnauthorizedAccessException("Access to the product category is denied.");
			}

			// A parent id of zero or less counts as having no parent and is not checked.
			// Administrators may attach a category to any parent.
			if (category.ParentId.HasValue && category.ParentId.Value > 0 && !_securityContext.IsAdministrator)
			{
				var parentCategory = _ecommerceController.GetEcProductCategory(category.ParentId.Value);
				// The parent must belong to the category's owner. That is the stored owner on
				// update and the requested owner on create. A parent that does not exist is denied
				// the same way as a foreign one.
				if (parentCategory == null || parentCategory.UserId != (stored?.UserId ?? category.UserId))
					throw new UnauthorizedAccessException("Access to the product category is denied.");
			}
		}

		/// <summary>
		/// Enforces write rules for a product before it is created or updated. Write access to the
		/// plan is always checked. Administrators stop there; everyone else must also be able to
		/// read the chosen category and write every parent plan referenced by the prices.
		/// </summary>
		private void DemandProductWrite(Product product)
		{
			ArgumentNullException.ThrowIfNull(product);
			_securityContext.CheckProductWriteAccess(product.PlanId);
			if (_securityContext.IsAdministrator)
				return;

			// A category id of zero or less counts as no category. Only read access is needed, so
			// a reseller may file a product under a category it can see but does not own.
			if (product.CategoryId.HasValue && product.CategoryId.Value > 0)
			{
				var productCategory = _ecommerceController.GetEcProductCategory(product.CategoryId.Value);
				if (productCategory == null || !_securityContext.CanReadProductCategory(productCategory.UserId))
					throw new UnauthorizedAccessException("Access to the product category is denied.");
			}

			// A null price list is treated as empty. Parent plan ids of zero or less are skipped,
			// and duplicates are collapsed so each parent plan is checked only once. For example,
			// prices with parents 7, 7 and 0 produce a single check on plan 7.
			foreach (int parentId in (product.Prices ?? [])
				.Where(p => p.ParentPlanId.HasValue && p.ParentPlanId.Value > 0)
				.Select(p => p.ParentPlanId.Value)
				.Distinct())
				_securityContext.CheckProductWriteAccess(parentId);
		}

		/// <summary>
		/// Reads a secret from the user's own ecommerce policy. Settings are read without
		/// inheritance, so a value set only on a parent account is not used. A missing policy or a
		/// missing key yields an empty string instead of null.
		/// </summary>
		private string StoredPolicySecret(int userId, string key)
		{
			return _userController.GetUserSettingsNotInherited(userId, UserSettings.ECOMMERCE_POLICY)?[key] ?? string.Empty;
		}

		/// <summary>
		/// Only the exact word SANDBOX, in any letter case, selects the test key. Any other value,
		/// including null, selects the live key.
		/// </summary>
		private static bool IsSandbox(string environment)
		{
			return string.Equals(environment, "SANDBOX", StringComparison.OrdinalIgnoreCase);
		}

		#endregion

		#region Customer Payment Profiles management

		/// <summary>
		/// Gets the customer payment profile.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public EsCustomerPaymentProfile GetCustomerPaymentProfile([UserId] int userId, int id)
		{
			return _ecommerceController.GetCustomerPaymentProfile(userId, id);
		}

		/// <summary>
		/// Gets the customer payment profiles for the specified user.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public EsCustomerPaymentProfile[] GetCustomerPaymentProfiles([UserId] int userId)
		{
			return _ecommerceController.GetCustomerPaymentProfiles(userId);
		}

		/// <summary>
		/// Adds the customer payment profile.
		/// </summary>
		/// <param name="userId">Пользователь</param>
		/// <param name="customerPaymentProfile">Платежные реквизиты</param>
		/// <param name="attachedCustomerProfileId">ID профиля покупателя, к которому будет прикреплен создаваемый платежный профиль</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public int CreateCustomerPaymentProfile([UserId] int userId, EsCustomerPaymentProfile customerPaymentProfile, string attachedCustomerProfileId)
		{
			return _ecommerceController.CreateCustomerPaymentProfile(userId, customerPaymentProfile, attachedCustomerProfileId);
		}

		/// <summary>
		/// Updates the customer payment profile.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="customerPaymentProfile">The customer payment profile.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void UpdateCustomerPaymentProfile([UserId] int userId, EsCustomerPaymentProfile customerPaymentProfile)
		{
			_ecommerceController.UpdateCustomerPaymentProfile(userId, customerPaymentProfile);
		}

		/// <summary>
		/// Deletes the customer payment profile.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void DeleteCustomerPaymentProfile([UserId] int userId, int id)
		{
			_ecommerceController.DeleteCustomerPaymentProfile(userId, id);
		}

		/// <summary>
		/// Gets the payment profile types for the specified user.
		/// </summary>
		/// <param name="userid">The userid.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public PaymentProfileType[] GetPaymentProfileTypes([UserId] int userid)
		{
			return _ecommerceController.GetPaymentProfileTypes(userid);
		}

		/// <summary>
		/// Gets the default payment profile type.
		/// </summary>
		/// <param name="userid">The userid.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public PaymentProfileType GetDefaultPaymentProfileType([UserId] int userid)
		{
			return _ecommerceController.GetDefaultPaymentProfileType(userid);
		}

		#endregion

		#region Customer Payment Profiles transactions management

		/// <summary>
		/// Gets the tab transactions MS SQL data source.
		/// Internal use only
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="paymenProfileId">The payment profile id.</param>
		/// <param name="sortColumn">The sort column.</param>
		/// <param name="startRow">The start row.</param>
		/// <param name="maximumRows">The maximum rows.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public DataTable GetPaymentProfileTransactionsDataSource([UserId] int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows)
		{
			return _ecommerceController.GetPaymentProfileTransactionsDataSource(userId, paymenProfileId, sortColumn, startRow, maximumRows);
		}

		/// <summary>
		/// Gets the payment profile transactions data source count.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="paymenProfileId">The payment profile id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public int GetPaymentProfileTransactionsDataSourceCount([UserId] int userId, int paymenProfileId)
		{
			return _ecommerceController.GetPaymentProfileTransactionsDataSourceCount(userId, paymenProfileId);
		}

		/// <summary>
		/// Gets the tab transactions MS SQL data source row.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="transactionId">The transaction id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public DataTable GetPaymentProfileTransactionsRow([UserId] int userId, int transactionId)
		{
			return _ecommerceController.GetPaymentProfileTransactionsRow(userId, transactionId);
		}

		/// <summary>
		/// Gets the balance of payment profile among all its invoices.
		/// Internal use only
		/// </summary>
		/// <param name="userid">The userid.</param>
		/// <param name="paymenProfileId">The payment profile id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public decimal GetPaymentProfileBalance([UserId] int userid, int paymenProfileId)
		{
			return _ecommerceController.GetPaymentProfileBalance(userid, paymenProfileId);
		}

		/// <summary>
		/// Processes the payment profile payment.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id (id of account statement).</param>
		/// <param name="paymentProfileId">Payment profile id.</param>
		/// <param name="amount">The amount.</param>
		/// <param name="comment">The comment.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void ProcessPaymentProfilePayment([UserId] int userId, int id, int paymentProfileId, decimal amount, string comment)
		{
			_ecommerceController.ProcessPaymentProfilePayment(userId, id, paymentProfileId, amount, comment);
		}

		/// <summary>
		/// Processes the payment profile offline payment.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id (id of account statement).</param>
		/// <param name="paymentProfileId">Payment profile id.</param>
		/// <param name="amount">The amount.</param>
		/// <param name="comment">The comment.</param>
		/// <param name="attachmentId">The attachment id array.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void ProcessPaymentProfileOfflinePayment([UserId] int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId)
		{
			_ecommerceController.ProcessPaymentProfileOfflinePayment(userId, id, paymentProfileId, amount, comment, attachmentId);
		}

		/// <summary>
		/// Adjusts the payment profile balance.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id (id of account statement).</param>
		/// <param name="amount">The amount.</param>
		/// <param name="comment">The comment.</param>
		/// <param name="attachmentId">The attachment id array.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void AdjustPaymentProfileBalance([UserId] int userId, int id, decimal amount, string comment, int[] attachmentId)
		{
			_ecommerceController.AdjustPaymentProfileBalance(userId, id, amount, comment, attachmentId);
		}

		/// <summary>
		/// Are the dates of the subscription and statement the same
		/// Internal use only
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public bool IsSameBillingDates([UserId] int userid)
		{
			return _ecommerceController.IsSameBillingDates(userid);
		}

		#endregion

		#region Subscription management

		/// <summary>
		/// Gets the subscriptions MS SQL data source.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="parentId">The parent id.</param>
		/// <param name="canceled">if set to <c>true</c> [status = 'canceled'], else [status &lt;&gt; 'canceled'].</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public DataTable GetSubscriptionsDataSource([UserId] int userId, int? parentId, bool canceled)
		{
			return _ecommerceController.GetSubscriptionsDataSource(userId, parentId, canceled);
		}

		/// <summary>
		/// Gets the ec subscription.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public Subscription GetEcSubscription([UserId] int userId, int id)
		{
			return _ecommerceController.GetEcSubscription(userId, id);
		}

		/// <summary>
		/// Gets the ec subscription by user id.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public Subscription[] GetEcSubscriptionsByUserId([UserId] int userId)
		{
			return _ecommerceController.GetEcSubscriptionsByUserId(userId);
		}

		/// <summary>
		/// Gets the subscription addons.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="parentId">The parent id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public Subscription[] GetEcSubscriptionAddons([UserId] int userId, int parentId)
		{
			return _ecommerceController.GetEcSubscriptionAddons(userId, parentId);
		}

		/// <summary>
		/// Gets the id of EC subscription with existing non-deleted package Id on OS
		/// </summary>
		/// <param name="packageId">The package id on OS side.</param>
		/// <returns>The id of subscription or null if subscription isn't found</returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public int? GetEcSubscriptionIdByPackageId([PackageId(false)] int packageId)
		{
			return _ecommerceController.GetEcSubscriptionIdByPackageId(packageId);
		}

		/// <summary>
		/// Gets the subscription caption.
		/// </summary>
		/// <param name="userId">The user's id.</param>
		/// <param name="id">Id of Subscription.</param>
		/// <returns>Subscription caption</returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public string GetEcSubscriptionCaption([UserId] int userId, int id)
		{
			return _ecommerceController.GetEcSubscriptionCaption(userId, id);
		}

		/// <summary>
		/// Gets packages without subscriptions.
		/// </summary>
		/// <param name="userId">User's id.</param>
		/// <param name="planid">Id of package's plan</param>
		/// <returns>packages without any subscriptions</returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public PackageInfo[] GetPackagesWithoutSubscriptions([UserId] int userId, int planid)
		{
			return _ecommerceController.GetPackagesWithoutSubscriptions(userId, planid);
		}

		/// <summary>
		/// Gets the package addons without subscriptions.
		/// </summary>
		/// <param name="packageId">The package id.</param>
		/// <param name="planId">The plan id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions([PackageId(false)] int packageId, int planId)
		{
			return _ecommerceController.GetPackageAddonsWithoutSubscriptions(packageId, planId);
		}

		/// <summary>
		/// Gets the package addons with subscriptions.
		/// </summary>
		/// <param name="packageId">The package id.</param>
		/// <param name="planId">The plan id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public PackageAddonInfo[] GetPackageAddonsWithSubscriptions([PackageId(false)] int packageId, int planId)
		{
			return _ecommerceController.GetPackageAddonsWithSubscriptions(packageId, planId);
		}

		/// <summary>
		/// Deletes the ec subscription.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void DeleteEcSubscription([UserId] int userId, int id)
		{
			_ecommerceController.DeleteEcSubscription(userId, id);
		}

		/// <summary>
		/// Updates the ec subscription.
		/// </summary>
		/// <param name="subscription">The subscription.</param>
		/// <param name="quantity">The quantity.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void UpdateEcSubscription(Subscription subscription, int? quantity)
		{
			_ecommerceController.UpdateEcSubscription(subscription, quantity);
		}

		/// <summary>
		/// Gets the balance of subscription among all its invoices.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public decimal GetSubscriptionBalance([UserId] int userId, int id)
		{
			return _ecommerceController.GetSubscriptionBalance(userId, id);
		}

		/// <summary>
		/// Gets the subscription revenue.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		/// <param name="whole">if set to <c>true</c> [whole].</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public decimal GetSubscriptionRevenue([UserId] int userId, int id, bool whole)
		{
			return _ecommerceController.GetSubscriptionRevenue(userId, id, whole);
		}

		/// <summary>
		/// Gets the subscription reactivation surcharge price using EC Price ID.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <param name="priceId">The price id.</param>
		/// <param name="nextBillingAt">The next billing at.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public decimal GetReactivationSurcharge([UserId] int userId, int subscriptionId, int priceId, DateTime nextBillingAt)
		{
			return _ecommerceController.GetReactivationSurcharge(userId, subscriptionId, priceId, nextBillingAt);
		}

		/// <summary>
		/// Gets the подписки surcharge.
		/// </summary>
		/// <param name="subscription">The subscription.</param>
		/// <param name="quantity">The quantity.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public decimal GetSubscriptionSurcharge(Subscription subscription, int? quantity)
		{
			return _ecommerceController.GetSubscriptionSurcharge(subscription, quantity);
		}

		/// <summary>
		/// Cancels the ec subscription.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		/// <param name="atEndOfPeriod">if set to <c>true</c> at end of period.</param>
		/// <param name="immediatly">if set to <c>true</c> cancel immediatly.</param>
		[HttpPost]
		[Access(PeerPerm.CancelSubscription, PeerRoles.RoleAccessType.Create)]
		public void CancelEcSubscription([UserId] int userId, int id, bool atEndOfPeriod, bool immediatly)
		{
			_ecommerceController.CancelEcSubscription(userId, id, atEndOfPeriod, immediatly);
		}

		/// <summary>
		/// Determines whether there are active Azure entitlements on the Subscription.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public bool HasActiveAzureForSubscription([UserId] int userId, int id)
		{
			return _ecommerceController.HasActiveAzureForSubscription(userId, id);
		}

		/// <summary>
		/// Gets live Azure entitlements for a subscription.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The subscription id.</param>
		/// <returns>Live Azure entitlement details.</returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public LiveAzureEntitlement[] GetLiveAzureForSubscription([UserId] int userId, int id)
		{
			return _ecommerceController.GetLiveAzureForSubscription(userId, id);
		}

		/// <summary>
		/// Cancels an EC subscription with Azure (remove Azure first).
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		/// <param name="atEndOfPeriod">if set to <c>true</c> [at end of period].</param>
		/// <param name="immediatly">if set to <c>true</c> cancel immediatly.</param>
		[HttpPost]
		[Access(PeerPerm.CancelSubscriptionWithAzureRemoval, PeerRoles.RoleAccessType.Create)]
		public void CancelEcSubscriptionWithAzureRemoval([UserId] int userId, int id, bool atEndOfPeriod, bool immediatly)
		{
			_ecommerceController.CancelEcSubscriptionWithAzureRemoval(userId, id, atEndOfPeriod, immediatly);
		}

		/// <summary>
		/// Reactivates the ec subscription.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		/// <param name="priceId">The price id.</param>
		/// <param name="paymentProfileId">The payment profile id.</param>
		/// <param name="quantity">Subscription quantity.</param>
		/// <param name="nextBillingAt">The next billing at.</param>
		[HttpPost]
		[Access(PeerPerm.AddSubscription, PeerRoles.RoleAccessType.Create)]
		public void ReactivateEcSubscription([UserId] int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt)
		{
			_ecommerceController.ReactivateEcSubscription(userId, id, priceId, paymentProfileId, quantity, nextBillingAt);
		}

		/// <summary>
		/// Processes a refund against existing transactions of a subscription, and adds a refund transaction and a setoff.
		/// </summary>
		/// <param name="userId">User id</param>
		/// <param name="id">Subscription id</param>
		/// <param name="paymentProfileId">Payment profile id</param>
		/// <param name="amount">Amount to refund</param>
		/// <param name="comment">A comment for the refund</param>
		[HttpPost]
		[Access(PeerPerm.RefundSubscription, PeerRoles.RoleAccessType.Create)]
		public void ProcessEcSubscriptionRefund([UserId] int userId, int id, int? paymentProfileId, decimal amount, string comment)
		{
			_ecommerceController.ProcessEcSubscriptionRefund(userId, id, paymentProfileId, amount, comment);
		}

		/// <summary>
		/// Processes the payment profile offline payment for subscription.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id (id of subscription.</param>
		/// <param name="paymentProfileId">Payment profile id.</param>
		/// <param name="amount">The amount for payment profile.</param>
		/// <param name="invoiceAmount">The amount by id (id of invoice, amount) for invoice\s.</param>
		/// <param name="comment">The comment.</param>
		/// <param name="attachmentId">The attachment id array.</param>
		/// <param name="transactionType">The transaction type (TransactionType).</param>
		/// <param name="checkNumber">The check id.</param>
		/// <param name="offlineMode">Should this transaction be processed using WF Credit Card devices</param>
		[HttpPost]
		[Access(PeerPerm.ProcessOfflinePayment, PeerRoles.RoleAccessType.Create)]
		public void ProcessEcSubscriptionOfflinePayment([UserId] int userId, int id, int? paymentProfileId, decimal amount,
			List<EcInvoicePayments> invoiceAmount, string comment, int[] attachmentId, EsTransactionType transactionType, string checkNumber, bool offlineMode)
		{
			_ecommerceController.ProcessEcSubscriptionOfflinePayment(userId, id, paymentProfileId, amount, invoiceAmount, comment, attachmentId,
				transactionType, checkNumber, offlineMode);
		}

		/// <summary>
		/// Adjusts the subscription balance.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		/// <param name="amount">The amount.</param>
		/// <param name="comment">The comment.</param>
		/// <param name="attachmentId">The attachment id array.</param>
		[HttpPost]
		[Access(PeerPerm.AdjustCustomerPaymentProfile, PeerRoles.RoleAccessType.Create)]
		public void AdjustSubscriptionBalance([UserId] int userId, int id, decimal amount, string comment, int[] attachmentId)
		{
			_ecommerceController.AdjustSubscriptionBalance(userId, id, amount, comment, attachmentId);
		}

		/// <summary>
		/// Writes off or clears user balance using all non-closed invoices in reverse order (from the latest to the earliest).
		/// </summary>
		/// <param name="userId"></param>
		/// <param name="comment"></param>
		[HttpPost]
		[Access(PeerPerm.AdjustCustomerPaymentProfile, PeerRoles.RoleAccessType.Create)]
		public void WriteOffUserBalance([UserId] int userId, string comment)
		{
			_ecommerceController.WriteOffUserBalance(userId, comment);
		}

		/// <summary>
		/// Gets Azure billing start dates for the specified account and service.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="packageId">The space id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public EcAzureBillingStartDate[] GetAzureBillingStartDates([UserId] int userId, [PackageId(false)] int packageId)
		{
			return _ecommerceController.GetAzureBillingStartDates(userId, packageId);
		}

		/// <summary>
		/// Sets Azure billing start date for specified OrganizationId.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="itemId">The service item id.</param>
		/// <param name="startDate">Start date.</param>
		/// <param name="reason">Reason.</param>
		[HttpPost]
		[Access(PeerPerm.AdjustCustomerPaymentProfile, PeerRoles.RoleAccessType.Create)]
		public void SetAzureBillingStartDate([UserId]int userId, [OrgItemId]int itemId, DateTime startDate, string reason)
		{
			_ecommerceController.SetAzureBillingStartDate(userId, itemId, startDate, reason);
		}

		/// <summary>
		/// Gets the подписки price.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="planId">The plan id.</param>
		/// <param name="priceId">The price id.</param>
		/// <param name="overridenPrice">The overriden price.</param>
		/// <param name="addons">The addons.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <param name="address">The billing address.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public TaxJarOrderPrice GetNewSubscriptionPrice([UserId] int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons,
			int? subscriptionId, TaxJarAddress address)
		{
			return _ecommerceController.GetNewSubscriptionPrice(userId, planId, priceId, overridenPrice, addons, subscriptionId, address);
		}

		/// <summary>
		/// Gets the new subscription surcharge.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="planId">The plan id.</param>
		/// <param name="priceId">The price id.</param>
		/// <param name="overridenPrice">The overriden price.</param>
		/// <param name="nextBillingAt">The next billing at.</param>
		/// <param name="addons">The addons.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <param name="packageId">The package id.</param>
		/// <param name="address">The address.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public TaxJarOrderPrice GetNewSubscriptionSurcharge([UserId] int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice,
			DateTime nextBillingAt, [PackageId(false)] int packageId, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress address)
		{
			return _ecommerceController.GetNewSubscriptionSurcharge(userId, planId, priceId, overridenPrice, nextBillingAt,
				packageId, addons, subscriptionId, address);
		}

		/// <summary>
		/// Adds the ec subscription.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="planId">The plan id.</param>
		/// <param name="priceId">The price id.</param>
		/// <param name="overriddenPrice">The overridden price.</param>
		/// <param name="paymentProfileId">The payment profile id.</param>
		/// <param name="nextBillingAt">The next billing at.</param>
		/// <param name="packageId">The package id.</param>
		/// <param name="addons">The addons.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <param name="address">The address.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void NewSubscription([UserId] int userId, int planId, int priceId, ProductOverriddenPrice overriddenPrice, int? paymentProfileId, DateTime nextBillingAt,
			[PackageId(false)] int packageId, EcAddonInfo[] addons, int? subscriptionId, EcSubscriptionBillingAddress address)
		{
			_ecommerceController.NewSubscription(userId, planId, priceId, overriddenPrice, paymentProfileId, nextBillingAt, packageId, addons, subscriptionId, address);
		}

		/// <summary>
		/// Gets the ec subscription notpaid invoices.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public EcInvoiceExtended[] GetSubscriptionNotPaidInvoices([UserId] int userId, int subscriptionId)
		{
			return _ecommerceController.GetSubscriptionNotPaidInvoices(userId, subscriptionId);
		}

		/// <summary>
		/// Gets the EC subscription brief info.
		/// </summary>
		/// <param name="userid">The userid.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public SubscriptionsBriefInfo GetSubscriptionBriefInfo([UserId] int userid, int subscriptionId)
		{
			return _ecommerceController.GetSubscriptionBriefInfo(userid, subscriptionId);
		}

		/// <summary>
		/// Gets the EC subscription brief info.
		/// </summary>
		/// <param name="userid">The userid.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public SubscriptionsBriefInfo GetSubscriptionsBriefInfo([UserId] int userid)
		{
			return _ecommerceController.GetSubscriptionsBriefInfo(userid);
		}

		/// <summary>
		/// True if user's subscription is linked with only one service.
		/// </summary>
		/// <param name="userId">User id</param>
		/// <param name="subscriptionId">Subscription id</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public bool AllowChangeQuantity([UserId] int userId, int subscriptionId)
		{
			return _ecommerceController.AllowChangeQuantity(userId, subscriptionId);
		}

		#endregion

		#region Transactions management

		/// <summary>
		/// Gets the transactions MS SQL data source.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <param name="sortColumn">The sort column.</param>
		/// <param name="startRow">The start row.</param>
		/// <param name="maximumRows">The maximum rows.</param>
		/// <param name="openInvoices">if set to <c>true</c> [open invoices].</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public DataTable GetTransactionsDataSource([UserId] int userId, int? subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices)
		{
			return _ecommerceController.GetTransactionsDataSource(userId, subscriptionId, sortColumn, startRow, maximumRows, openInvoices);
		}

		/// <summary>
		/// Gets the ec transactions.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <param name="openInvoices">if set to <c>true</c> [open invoices].</param>
		/// <param name="fromDate">The from date.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public List<EcTransactionItem> GetEcTransactions([UserId] int userId, int? subscriptionId, bool openInvoices, DateTime? fromDate)
		{
			return _ecommerceController.GetEcTransactions(userId, subscriptionId, openInvoices, fromDate);
		}

		/// <summary>
		/// Gets the transactions MS SQL data source count.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <param name="openInvoices">if set to <c>true</c> [open invoices].</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public int GetTransactionsDataSourceCount([UserId] int userId, int? subscriptionId, bool openInvoices)
		{
			return _ecommerceController.GetTransactionsDataSourceCount(userId, subscriptionId, openInvoices);
		}

		/// <summary>
		/// Gets the transactions MS SQL data set row.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="transactionId">The transaction id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public DataTable GetTransactionsRow([UserId] int userId, int transactionId)
		{
			return _ecommerceController.GetTransactionsRow(userId, transactionId);
		}

		/// <summary>
		/// Gets the ec transaction details.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public TransactionDetails GetEcTransactionDetails([UserId] int userId, string id)
		{
			return _ecommerceController.GetEcTransactionDetails(userId, id);
		}

		#endregion

		#region File management

		/// <summary>
		/// Add new file in the DB
		/// </summary>
		/// <param name="file">the file to add</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public int AddFile(BrilalinFileInfo file)
		{
			return _ecommerceController.AddFile(file);
		}

		/// <summary>
		/// Gets the file.
		/// </summary>
		/// <param name="id">Id of the file</param>
		/// <returns>File</returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public BrilalinFileInfo GetFile(int id)
		{
			// Access is checked before the file is loaded; a denied id returns null, the same as a
			// missing file.
			if (!_ecommerceController.CanAccessFile(id))
				return null;
			return _ecommerceController.GetFile(id);
		}

		/// <summary>
		/// Gets the file name.
		/// </summary>
		/// <param name="id">Id of the file</param>
		/// <returns>File name</returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public string GetFileName(int id)
		{
			// Uses the same access check as GetFile, so a file name is never returned for a file
			// the caller may not read.
			if (!_ecommerceController.CanAccessFile(id))
				return null;
			return _ecommerceController.GetFileName(id);
		}

		/// <summary>
		/// Gets the file name and size.
		/// </summary>
		/// <param name="id">Id of the file</param>
		/// <returns>File</returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public BrilalinFileInfo GetFileNameSize(int id)
		{
			// Uses the same access check as GetFile.
			if (!_ecommerceController.CanAccessFile(id))
				return null;
			return _ecommerceController.GetFileNameSize(id);
		}

		#endregion

		#region Reports

		/// <summary>
		/// Gets the current balance for user.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public decimal GetCurrentBalanceForUser([UserId] int userId)
		{
			return _ecommerceController.GetCurrentBalanceForUser(userId);
		}

		/// <summary>
		/// Gets the balance report.
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read, AccountTypes = PeerPermContext.Admin)]
		[Access(PeerPerm.BalanceReports, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public List<BalanceReportItem> GetBalanceReport()
		{
			return _ecommerceController.GetBalanceReport();
		}

		/// <summary>
		/// Gets the not paid invoices for target period.
		/// </summary>
		/// <param name="daysPastDue">The days past due.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read, AccountTypes = PeerPermContext.Admin)]
		[Access(PeerPerm.BalanceReports, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public List<EcInvoice> GetPastDueInvoices(int daysPastDue)
		{
			return _ecommerceController.GetPastDueInvoices(daysPastDue);
		}

		/// <summary>
		/// Gets the invoice PDF.
		/// </summary>
		/// <param name="invoiceId">The invoice id.</param>
		/// <param name="userId">Current User id</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public byte[] GetInvoicePdf(int invoiceId, [UserId] int userId)
		{
			return _ecommerceController.GetInvoicePdf(invoiceId, userId);
		}

		/// <summary>
		/// Gets the subscription account statement PDF.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public byte[] GetAccountStatementPdf([UserId] int userId, int subscriptionId)
		{
			return _ecommerceController.GetAccountStatementPdf(userId, subscriptionId);
		}

		/// <summary>
		/// Gets the payment receipt PDF.
		/// </summary>
		/// <param name="transactionId">The transaction id.</param>
		/// <param name="userId">Current User id</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public byte[] GetPaymentReceiptPdf(int transactionId, [UserId] int userId)
		{
			return _ecommerceController.GetPaymentReceiptPdf(transactionId, userId);
		}

		#endregion

		#region Taxjar

		/// <summary>
		/// Is TaxJar enabled for current organization and user.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public bool IsTaxJarEnabled()
		{
			return _ecommerceController.IsTaxJarEnabled();
		}

		/// <summary>
		/// Does the ecommerce service exists for packages.
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public bool EcommerceServiceExists()
		{
			return _ecommerceController.EcommerceServiceExists();
		}

		/// <summary>
		/// Verifies the tax jar settings.
		/// </summary>
		/// <param name="apiToken">The api token.</param>
		/// <param name="address">The address.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address)
		{
			return _ecommerceController.VerifyTaxJarSettings(apiToken, address);
		}

		/// <summary>
		/// Verifies that Address is valid and can be processed by TaxJar API
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public TaxJarAddress VerifyTaxJarAddress([UserId] int userId, TaxJarAddress address)
		{
			return _ecommerceController.VerifyTaxJarAddress(userId, address);
		}

		/// <summary>
		/// Gets the TaxJar categories.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public TaxJarCategory[] GetTaxJarCategories([UserId] int userId)
		{
			return _ecommerceController.GetTaxJarCategories(userId);
		}

		/// <summary>
		/// Gets the Package addon private domains quantity (multiplies product quantity by virtual field).
		/// </summary>
		/// <param name="packageAddonId">Package addon id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public int GetPackageAddonPrivateDomainsQuantity(int packageAddonId)
		{
			return _ecommerceController.GetPackageAddonPrivateDomainsQuantity(packageAddonId);
		}

		/// <summary>
		/// Creates the ec nexus address.
		/// </summary>
		/// <param name="address">The address.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.Admin)]
		public void CreateEcNexusAddress(TaxJarAddress address)
		{
			_ecommerceController.CreateEcNexusAddress(address);
		}

		/// <summary>
		/// Updates the ec nexus address.
		/// </summary>
		/// <param name="address">The address.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.Admin)]
		public void UpdateEcNexusAddress(TaxJarAddress address)
		{
			_ecommerceController.UpdateEcNexusAddress(address);
		}

		/// <summary>
		/// Deletes the ec nexus address.
		/// </summary>
		/// <param name="id">The id.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create, AccountTypes = PeerPermContext.Admin)]
		public void DeleteEcNexusAddress(int id)
		{
			_ecommerceController.DeleteEcNexusAddress(id);
		}

		/// <summary>
		/// Gets the ec nexus addresses.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public TaxJarAddress[] GetEcNexusAddresses()
		{
			return _ecommerceController.GetEcNexusAddresses();
		}

		/// <summary>
		/// Gets the ec nexus address.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public TaxJarAddress GetEcNexusAddress(int id)
		{
			return _ecommerceController.GetEcNexusAddress(id);
		}

		/// <summary>
		/// Gets the overridden price value.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <param name="valueType">The value type.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public decimal? GetOverriddenPriceValue([UserId] int userId, int subscriptionId, ProductPriceValueType valueType)
		{
			return _ecommerceController.GetOverriddenPriceValue(userId, subscriptionId, valueType);
		}

		/// <summary>
		/// Gets the overridden price.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <returns></returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		[AiExposed]
		public ProductOverriddenPrice GetOverriddenPrice([UserId] int userId, int subscriptionId)
		{
			return _ecommerceController.GetOverriddenPrice(userId, subscriptionId);
		}

		/// <summary>
		/// Sets the overridden price value.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="subscriptionId">The subscription id.</param>
		/// <param name="price">The price.</param>
		/// <param name="valueType">The value type.</param>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public void SetOverriddenPriceValue([UserId] int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType)
		{
			_ecommerceController.SetOverriddenPriceValue(userId, subscriptionId, price, valueType);
		}

		/// <summary>
		/// Mix-Or-Sync Adjust permission
		/// </summary>
		/// <returns>True if Ecommerce.Adjust permission is present</returns>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Create)]
		public bool AllowChangeOverriddenPrice()
		{
			return _ecommerceController.AllowChangeOverriddenPrice();
		}
		#endregion

		/// <summary>
		/// The PDF is fetched asynchronously, so the request thread is not blocked while waiting
		/// for it.
		/// </summary>
		[HttpPost]
		[Access(PeerPerm.Ecommerce, PeerRoles.RoleAccessType.Read)]
		public async Task<byte[]> GetConnectWiseInvoicePdf(string invoiceId)
		{
			var ret = await _ecommerceController.GetConnectWiseInvoicePdf(invoiceId);

			return ret;
		}

		#endregion
	}
}
