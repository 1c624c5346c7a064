/*
 * Wraps an enterprise-server principal to reach an ecommerce back-end service and the user's
 * ecommerce policy settings. GetEcommerceService records the customer id, builds an Ecommerce
 * proxy from the first installed service id and the settings, runs the caller's delegate on it,
 * and turns SOAP faults into business errors. Settings and Owner are computed lazily and cached
 * per instance, and cached settings belong to the last customer id.
 */
using System;
using TalleRex.Providers.Ecommerce;
using System.Web.Services.Protocols;

namespace TalleRex.EnterpriseServer
{
	public class EcommerceUser
	{
		public const string SettingsEcommercePolicy = "SettingsEcommercePolicy";

		public EcommerceUser(int userid) :
			this(SecurityContext.GetPrincipal(UserController.GetUserInternally(userid)))
		{
		}

		public EcommerceUser(EnterpriseServerPrincipal user)
		{
			this._user = user;
			// Zero means no customer, so the test-environment policy is then built for the user's
			// own id.
			this._customerId = 0;
		}

		private int _customerId;
		private readonly EnterpriseServerPrincipal _user;
		public int UserId {
			get { return _user.UserId; }
		}

		private EcommerceUser _owner;
		public EcommerceUser Owner
		{
			get
			{
				// When OwnerId is 0 the cache stays null, so this check runs again on every read.
				return _owner ?? (_owner = _user.OwnerId == 0 ? null : new EcommerceUser(_user.OwnerId));
			}
		}

		public void GetEcommerceService(Action<Ecommerce> act, int customerId)
		{
			// Adapts the action to the generic overload, returning a null result that is
			// discarded.
			GetEcommerceService<object>(o => { act(o); return null; }, customerId);
		}

		public T GetEcommerceService<T>(Func<Ecommerce, T> func, int customerId)
		{
			// Must be set before Settings is first read, since the test-environment flag uses it;
			// settings cached for another customer are dropped.
			if (_customerId != customerId)
				_settings = null;
			_customerId = customerId;
			int? serviceId = GetFirstServiceId();
			if (serviceId == null)
				throw new Exception("Service is not installed");
			Ecommerce backServer = new Ecommerce();
			var svcSettings = Settings;
			// The proxy receives the settings as a string dictionary, including the
			// UseTestEnvironment entry.
			ServiceProviderProxy.Init(backServer, serviceId.Value, svcSettings.ToStringDictionary());
			try
			{
				var result = func(backServer);
				return result;
			}
			catch (SoapException ex)
			{
				// Only SOAP faults are translated; other exceptions propagate unchanged.
				string message = BusinessErrorCodes.GetMessage(ex);
				throw BusinessErrorCodes.Throw(message);
			}
		}

		private UserSettings _settings;
		public UserSettings Settings
		{
			get
			{
				return _settings ?? (_settings = GetECommerceUserSettings());
			}
		}

		private UserSettings GetECommerceUserSettings()
		{
			UserSettings settings = UserController.GetUserSettingsBehalfOfUser(UserId, SettingsEcommercePolicy);

			// For example, with customer id 0 and UserId 5, the policy is read for id 5.
			var customerPolicy = new Code.Ecommerce.EcCreditLimitPolicy(_customerId == 0 ? UserId : _customerId);
			// Overwrites any stored UseTestEnvironment value with the customer's policy flag.
			settings["UseTestEnvironment"] = customerPolicy.UseTestEnvironmentForAuthorize.ToString();

			return settings;
		}
		public int? GetFirstServiceId()
		{
			return Code.Common.Singleton<EcommerceDataProvider>.Inst.GetFirstServiceId();
		}

		private bool CanOwn
		{
			get
			{
				return _user.IsInRole("Reseller") || _user.IsInRole("Administrator");
			}
		}

		/// <summary>
		/// Indicates whether the user is allowed to own Ecommerce accounts (configured by the Admin)
		/// </summary>
		public bool IsEcommerceOwner()
		{
			return CanOwn && EcommerceEnabled();
		}

		/// <summary>
		/// Indicates whether the user has properly configured credentials
		/// </summary>
		public bool EcommerceEnabled()
		{
			// A missing Enabled setting counts as false, and only the exact string "True" enables.
			// Settings are re-read here, not taken from the cache.
			return GetFirstServiceId() != null && (UserController.GetUserSettingsBehalfOfUser(UserId, SettingsEcommercePolicy)["Enabled"] ?? bool.FalseString) == bool.TrueString;
		}

        /// <summary>
		/// Determines whether [TaxJar] is enabled.
		/// </summary>
		/// <returns>whether it's enabled</returns>
        public bool TaxJarEnabled()
        {
            // Same rule as EcommerceEnabled, applied to the TaxJarEnabled setting.
            return GetFirstServiceId() != null && (UserController.GetUserSettingsBehalfOfUser(UserId, SettingsEcommercePolicy)["TaxJarEnabled"] ?? bool.FalseString) == bool.TrueString;
        }
    }
}
