/*
 * Wraps a user principal with ecommerce policy lookups and factories for Authorize, TaxJar and
 * Wells Fargo clients. Each factory builds a fresh client per call and passes it to a caller
 * delegate. Owner and Settings load lazily and are cached in the instance; Owner builds another
 * EcommerceUser from OwnerId, one level at a time. The enabled checks read the policy store on
 * every call instead of using the cached Settings.
 */
using System;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
	public class EcommerceUser
	{
		public static readonly string SettingsEcommercePolicy = UserSettings.ECOMMERCE_POLICY;

		private readonly ApiEnviromentHelper _apiEnviromentHelper;
		private readonly int _customerId;
		private readonly IDataProvider _dataProvider;
		private readonly SecurityContext _securityContext;
		private readonly Defer<IServerController> _serverController;
		private readonly EnterpriseServerPrincipal _user;
		private readonly Defer<IUserController> _userController;
		private EcommerceUser _owner;
		private UserSettings _settings;

		/// <summary>
		/// Loads the user by id through the user controller and turns it into a principal. The
		/// deferred controller's value is therefore created during construction.
		/// </summary>
		public EcommerceUser(SecurityContext securityContext, Defer<IUserController> userController, IDataProvider dataProvider, ApiEnviromentHelper apiEnviromentHelper, Defer<IServerController> serverController, int userid) : this(securityContext, userController, dataProvider, apiEnviromentHelper, serverController, securityContext.GetPrincipal(userController.Value.GetUserInternally(userid),
			true, null))
		{
		}

		public EcommerceUser(SecurityContext securityContext, Defer<IUserController> userController, IDataProvider dataProvider, ApiEnviromentHelper apiEnviromentHelper, Defer<IServerController> serverController, EnterpriseServerPrincipal user)
		{
			_user = user;
			_securityContext = securityContext;
			_userController = userController;
			_apiEnviromentHelper = apiEnviromentHelper;
			_dataProvider = dataProvider;
			_serverController = serverController;
			// Only set here and readonly, so GetECommerceUserSettings always keys the credit-limit
			// policy by UserId.
			_customerId = 0;
		}

		public int UserId => _user.UserId;

		/// <summary>
		/// With OwnerId 0 the cache stays null and the check repeats on each access. With OwnerId
		/// 5, user 5 is loaded once and reused.
		/// </summary>
		public EcommerceUser Owner => _owner ?? (_owner = _user.OwnerId == 0 ? null : new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, _user.OwnerId));

		/// <summary>
		/// Cached on first access, so later changes in the store are not seen by this instance.
		/// </summary>
		public UserSettings Settings => _settings ?? (_settings = GetECommerceUserSettings());

		private bool CanOwn => _user.IsInRole("Reseller") || _user.IsInRole("Administrator");

		public T GetAuthorizeClient<T>(Func<IAuthorize, T> func)
		{
			var client = new AuthorizeClient(_userController, _user.UserId, _securityContext);
			return func(client);
		}

		/// <summary>
		/// Adapts the action to the Func overload by returning null, so both overloads share one
		/// client construction.
		/// </summary>
		public void GetAuthorizeClient(Action<IAuthorize> action)
		{
			this.GetAuthorizeClient(o =>
			{
				action(o);
				return default(object);
			});
		}

		public T GetTaxJarClient<T>(Func<ITaxJar, T> func)
		{
			// The client is given only the user controller and security context, not this user's
			// id.
			var client = new TaxJarClient(_userController, _securityContext);
			return func(client);
		}

		public void GetTaxJarClient(Action<ITaxJar> action)
		{
			this.GetTaxJarClient(o =>
			{
				action(o);
				return default(object);
			});
		}

		public T GetWellsFargoGateway<T>(Func<IWellsFargoGateway, T> func)
		{
			var client = new WellsFargoGateway(_user.UserId, _userController);
			return func(client);
		}

		private UserSettings GetECommerceUserSettings()
		{
			var settings = _userController.Value.GetUserSettingsBehalfOfUser(this.UserId, SettingsEcommercePolicy);
			// Overwrites any stored UseTestEnvironment with the credit-limit policy's flag as
			// "True" or "False", so the stored value never reaches callers.
			var creditLimitPolicy = new EcCreditLimitPolicy(_customerId == 0 ? this.UserId : _customerId, _userController);
			settings["UseTestEnvironment"] = creditLimitPolicy.UseTestEnvironmentForAuthorize.ToString();

			return settings;
		}

		public bool IsEcommerceOwner()
		{
			// The role check runs first, so users without either role skip the settings lookup.
			return CanOwn && EcommerceEnabled();
		}

		public bool EcommerceEnabled()
		{
			// A missing key counts as "False". The comparison is an exact string match, so a
			// stored "true" in lowercase reads as disabled.
			return (_userController.Value.GetUserSettingsBehalfOfUser(this.UserId, SettingsEcommercePolicy)[UserSettings.ECOMMERCE_POLICY_Enabled] ?? bool.FalseString) == bool.TrueString;
		}

		public bool TaxJarEnabled()
		{
			// Uses the same rule as EcommerceEnabled but reads the TaxJar key; it does not require
			// ecommerce itself to be enabled.
			return (_userController.Value.GetUserSettingsBehalfOfUser(this.UserId, SettingsEcommercePolicy)[UserSettings.ECOMMERCE_POLICY_TAXJAR_Enabled] ?? bool.FalseString) == bool.TrueString;
		}
	}
}
