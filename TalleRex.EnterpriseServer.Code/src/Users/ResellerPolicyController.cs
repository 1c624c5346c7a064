/*
 * Answers three reseller policy questions (editing templates, creating custom plans, creating
 * customers). Each reads the reseller account profile policy settings on behalf of user ID 1 and
 * returns one boolean flag from them.
 */
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Users;

public class ResellerPolicyController : IResellerPolicyController
{
    private readonly IUserController _userController;

    public ResellerPolicyController(IUserController userController)
    {
        _userController = userController;
    }

    [HttpPost]
    public bool GetIsAllowResellerToEditTemplates()
    {
        // The settings are read on behalf of user ID 1 rather than the caller, so every caller
        // gets the same answer.
        var userSettingsTalleRexler = _userController.GetUserSettingsBehalfOfUser(1, UserSettings.TALLEREX_RESELLER_ACCOUNT_PROFILE_POLICY);
        // `true` is passed as the default, so the call falls back to allowing the action. The
        // other two methods follow the same pattern.
        return userSettingsTalleRexler.GetBoolOrDefault(UserSettings.TALLEREX_RESELLER_POLICY_ALLOW_RESELLER_TO_EDIT_TEMPLATE, defaultValue: true);
    }

    [HttpPost]
    public bool GetIsAllowResellerToCreateCustomPlans()
    {
        var userSettingsTalleRexler = _userController.GetUserSettingsBehalfOfUser(1, UserSettings.TALLEREX_RESELLER_ACCOUNT_PROFILE_POLICY);
        return userSettingsTalleRexler.GetBoolOrDefault(UserSettings.TALLEREX_RESELLER_POLICY_ALLOW_RESELLER_TO_CREATE_CUSTOM_PLANS, defaultValue: true);
    }

    [HttpPost]
    public bool GetIsAllowCustomerCreation()
    {
        var userSettingsTalleRexler = _userController.GetUserSettingsBehalfOfUser(1, UserSettings.TALLEREX_RESELLER_ACCOUNT_PROFILE_POLICY);
        return userSettingsTalleRexler.GetBoolOrDefault(UserSettings.TALLEREX_RESELLER_POLICY_ALLOW_CUSTOMER_CREATION, defaultValue: true);
    }
}
