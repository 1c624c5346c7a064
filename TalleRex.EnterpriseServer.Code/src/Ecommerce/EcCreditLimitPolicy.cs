/*
 * Reads a user's credit-limit policy settings once and exposes them as typed properties. Each
 * property falls back to false or zero when its setting is absent.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;


namespace TalleRex.EnterpriseServer.Code.Ecommerce
{


  public class EcCreditLimitPolicy
  {

    private readonly Defer<IUserController> _userController;
    
    private readonly UserSettings _userSettings;
    
    public EcCreditLimitPolicy(int userId, Defer<IUserController> userController)
    {
      _userController = userController;
      // Value is read in the constructor, so the settings are fetched once and every property
      // reads this snapshot.
      _userSettings = _userController.Value.GetUserSettings(userId, UserSettings.EC_CREDIT_LIMIT_POLICY);
    }

    public bool CreditLimitEnabled
    {
      get
      {
        // A missing setting gives false before GetBool is ever called.
        return _userSettings[UserSettings.EC_CREDIT_LIMIT_POLICY_Enabled] != null && _userSettings.GetBool(UserSettings.EC_CREDIT_LIMIT_POLICY_Enabled);
      }
    }

    public decimal CreditLimit
    {
      get
      {
        // Both null and empty text give zero, so GetDecimal only sees non-empty text; an unset
        // limit reads as 0.
        return _userSettings[UserSettings.EC_CREDIT_LIMIT_POLICY_SubscriptionsCreditLimit] != null
               && !string.IsNullOrEmpty(_userSettings[UserSettings.EC_CREDIT_LIMIT_POLICY_SubscriptionsCreditLimit])
          ? _userSettings.GetDecimal(UserSettings.EC_CREDIT_LIMIT_POLICY_SubscriptionsCreditLimit)
          : decimal.Zero;
      }
    }

    public bool UseTestEnvironmentForAuthorize
    {
      get 
      {
        return _userSettings[UserSettings.EC_CREDIT_LIMIT_POLICY_UseTestEnvironment] != null &&
               _userSettings.GetBool(UserSettings.EC_CREDIT_LIMIT_POLICY_UseTestEnvironment);
      }
    }


  }
}
