/*
 * Wraps an enterprise-server user principal to give it ecommerce access. The int constructor loads
 * the user through the lazy controllers and builds a principal before chaining to the principal
 * constructor. `GetEcommerceService` builds an `Ecommerce` proxy from the first installed service
 * id and the user's ecommerce policy settings, then hands it to a callback. Settings and the owner
 * wrapper are cached on first read. The enabled checks re-read the policy settings on every call
 * instead of using that cache.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TalleRex.Core.Common.Providers.Base.Ecommerce.Authorize;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Code.Ecommerce;
using TalleRex.CoreEsToServerProxy;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer
{
    public class EcommerceUser
    {
        private int _customerId;

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public const string SettingsEcommercePolicy = "SettingsEcommercePolicy";

        private readonly EnterpriseServerPrincipal _user;
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly Lazy<IServerController> _serverController;
        private readonly ApiEnviromentHelper _apiEnviromentHelper;

        private EcommerceUser _owner;
        private UserSettings _settings;

        /// <summary>
        /// Unlike the other constructor, this one forces `securityContext.Value` and
        /// `userController.Value` at once, because it needs them to load the user and build the
        /// principal.
        /// </summary>
        public EcommerceUser(
            Lazy<SecurityContext> securityContext,
            Lazy<IUserController> userController,
            Lazy<IDataProvider> dataProvider,
            ApiEnviromentHelper apiEnviromentHelper,
            Lazy<IServerController> serverController,
            int userid) : this(securityContext, 

                userController, 
                
                dataProvider,
                
                apiEnviromentHelper,
                serverController,
                
                securityContext.Value.GetPrincipal(userController.Value.GetUserInternally(userid), true))
        { }

        /// <summary>
        /// Only stores the dependencies; no lazy value is resolved here, so each one is created on
        /// first use.
        /// </summary>
        public EcommerceUser(Lazy<SecurityContext> securityContext, Lazy<IUserController> userController, Lazy<IDataProvider> dataProvider, ApiEnviromentHelper apiEnviromentHelper, Lazy<IServerController> serverController, EnterpriseServerPrincipal user)
        {
            _user = user;
            _securityContext = securityContext;
            _userController = userController;
            _apiEnviromentHelper = apiEnviromentHelper;
            _dataProvider = dataProvider;
            _serverController = serverController;
            _customerId = 0;
        }

        /// <summary>
        /// Быстрый доступ к id, не обращаемся к базе, все уже загружен
        /// </summary>
        public int UserId => _user.UserId;

        /// <summary>
        /// Ленивачка, загружаем только по надобности, как правило, добавление кастомера мерчанту
        /// </summary>
        public EcommerceUser Owner => _owner ?? (_owner = _user.OwnerId == 0 ? null : new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, _user.OwnerId));

        public void GetEcommerceService(Action<Ecommerce> act)
        {
            GetEcommerceService(o =>
            {
                act(o);

                // Returning null lets this void overload reuse the generic overload's service
                // setup.
                return (object) null;
            });
        }

        public T GetEcommerceService<T>(Func<Ecommerce, T> func)
        {
            var serviceId = GetFirstServiceId();

            // A null id means no ecommerce service is installed; the callback is never run in that
            // case.
            if (!serviceId.HasValue)
            {
                throw new Exception("Service is not installed");
            }

            var service = new Ecommerce();
            // The first read loads the settings and caches them in `_settings`; later calls reuse
            // that copy.
            var settings = Settings;
            // The proxy is initialised with the user's settings as a string dictionary, so the
            // service sees the policy values, including the test-environment flag.
            ServiceProviderProxy.Init(_apiEnviromentHelper, _serverController.Value, service, serviceId.Value, settings.ToStringDictionary());
           
            return func(service);
        }
        
        public UserSettings Settings => _settings ?? (_settings = GetECommerceUserSettings());

        private UserSettings GetECommerceUserSettings()
        {
            var us = _userController.Value.GetUserSettingsBehalfOfUser(UserId, SettingsEcommercePolicy);
            // With `_customerId` at 0, the policy is built for this user's own id.
            var ecPolicy = new EcCreditLimitPolicy(_customerId == 0 ? UserId : _customerId, _userController);
            // Overwrites any stored value for this key with the policy's flag, written as `True`
            // or `False`.
            us[AuthorizeConstants.UseTestEnvironment] = ecPolicy.UseTestEnvironmentForAuthorize.ToString();
            return us;
        }

        /// <summary>
        /// может вернуть null
        /// </summary>
        public int? GetFirstServiceId() => Singleton<EcommerceDataProvider>.Inst.GetFirstServiceId(_dataProvider);


        #region Helpers

        /// <summary>
        /// Может ли пользователь иметь ecommerce
        /// </summary>
        private bool CanOwn => (_user.IsInRole("Reseller") || _user.IsInRole("Administrator"));

        /// <summary>
        /// Может ли пользователь выступать ecommerce(смотрев что он reseller)
        /// </summary>
        public bool IsEcommerceOwner() => CanOwn && EcommerceEnabled();

        /// <summary>
        /// Включен ли у пользователя хоть сервис ecommerce(смотрим что rule per user enabled = 1)
        /// </summary>
        public bool EcommerceEnabled()
        {
            // The service-id lookup goes only through the data provider, so it does not depend on
            // this user.
            if (!GetFirstServiceId().HasValue)
            {
                return false;
            }
            // A missing key counts as `False`, and the match is an exact, case-sensitive string
            // compare: a stored `True` enables ecommerce, but `true` or `1` does not.
            return (_userController.Value.GetUserSettingsBehalfOfUser(UserId, SettingsEcommercePolicy)["Enabled"] ?? bool.FalseString) == bool.TrueString;
        }

        public bool TaxJarEnabled()
        {
            if (!GetFirstServiceId().HasValue)
            {
                return false;
            }

            // Follows the same rules as `EcommerceEnabled`, but reads the `TaxJarEnabled` key; a
            // missing key or any value other than exactly `True` returns false.
            return (_userController.Value.GetUserSettingsBehalfOfUser(UserId, SettingsEcommercePolicy)["TaxJarEnabled"] ?? bool.FalseString) == bool.TrueString;
        }
        #endregion
    }
}
