/*
 * Loads one user's Azure Key Vault policy settings through the user controller when the object is
 * constructed, and keeps that settings object. The tenant, client, secret and base URL properties
 * are each a keyed lookup into it, and `Inst` is a static shortcut for the constructor.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords;

public class AzureVaultPolicyParameters
{
    private readonly UserSettings _userSetting;

    public AzureVaultPolicyParameters(int userId, IUserController userController)
    {
        // The controller is checked before the settings fetch. The user id is passed on unchecked.
        if (userController == null)
        {
            throw new ArgumentNullException(nameof(userController));
        }

        _userSetting =
            userController.GetUserSettingsBehalfOfUser(userId, UserSettings.AZURE_KEY_VAULT_POLICY);
    }

    public string TenantId
        => _userSetting[UserSettings.AZURE_KEY_VAULT_TENANT_ID];

    public string ClientId
        => _userSetting[UserSettings.AZURE_KEY_VAULT_CLIENT_ID];

    public string ClientSecret
        => _userSetting[UserSettings.AZURE_KEY_VAULT_CLIENT_SECRET];

    public string BaseUrl
        => _userSetting[UserSettings.AZURE_KEY_VAULT_BASE_URL];

    public static AzureVaultPolicyParameters Inst(int userId, IUserController userController)
        => new AzureVaultPolicyParameters(userId, userController);
}
