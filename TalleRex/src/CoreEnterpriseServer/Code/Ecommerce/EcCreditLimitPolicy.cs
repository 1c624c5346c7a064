/*
 * Loads one user's credit-limit settings group once, in the constructor, and exposes typed values
 * from it with defaults for missing keys.
 */
using System;

namespace TalleRex.CoreEnterpriseServer.Code.Ecommerce
{
    public class EcCreditLimitPolicy
    {
        private readonly UserSettings _userSettings;
        private readonly Lazy<IUserController> _userController;

        #region Constructors
        public EcCreditLimitPolicy(int userId, Lazy<IUserController> userController)
        {
            _userController = userController;
            // Reading .Value here creates the lazily supplied user controller at construction. The
            // settings are fetched once and are not refreshed afterwards.
            _userSettings = _userController.Value.GetUserSettings(userId, "SettingsEcCreditLimitPolicy");
        }
        #endregion

        #region Properties
        public bool CreditLimitEnabled
        {
            get
            {
                // A missing "Enabled" key gives false rather than being passed to GetBool.
                return ((_userSettings["Enabled"] != null) && (_userSettings.GetBool("Enabled")));
            }
        }

        public decimal CreditLimit
        {
            get
            {
                // A missing or empty value gives a limit of zero.
                if (!String.IsNullOrEmpty(_userSettings["SubscriptionsCreditLimit"]))
                    return _userSettings.GetDecimal("SubscriptionsCreditLimit");
                return decimal.Zero;
            }
        }

        public bool UseTestEnvironmentForAuthorize
        {
            get
            {
                return ((_userSettings["UseTestEnvironmentForAuthorize"] != null) && (_userSettings.GetBool("UseTestEnvironmentForAuthorize")));
            }
        }
        #endregion
    }
}
