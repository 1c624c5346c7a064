using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// The branding policy values a report prints for a user: read from the user's BrandingPolicy settings (its own or the
/// nearest reseller's, as GetUserSettingsBehalfOfUser resolves them).
/// </summary>
public class BrandingPolicyParameters
{
    public BrandingPolicyParameters(int userId, IUserController userController)
    {
        var settings = userController.GetUserSettingsBehalfOfUser(userId, UserSettings.BRANDING_POLICY);
        CompanyName = settings?[UserSettings.BRANDING_POLICY_COMPANY_NAME];
    }

    public string CompanyName { get; }
}
