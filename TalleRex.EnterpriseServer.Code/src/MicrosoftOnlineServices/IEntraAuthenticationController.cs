using TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

/// <summary>
/// Contract for managing a tenant user's sign-in methods; every call is scoped by the organization
/// item id plus the user principal name or account id.
/// </summary>
public interface IEntraAuthenticationController
{
    #region AuthMethod

    /// <summary>
    /// Lists the methods registered for the user; the returned ids are what the Delete and SMS
    /// sign-in calls expect.
    /// </summary>
    Task<AuthMethod[]> GetUserAuthMethods(int orgItemId, string userPrincipalName);

    /// <summary>
    /// Checks if authenticator methods are visible for the given user
    /// </summary>
    Task<bool> CheckGetUserAuthenticatorMethod(int orgItemId, int accountId);

    #region EmailAuthMethod

    Task<EmailAuthMethod> CreateEmailAuthMethod(int orgItemId, string userPrincipalName, string emailAddress);
    Task DeleteEmailAuthMethod(int orgItemId, string userPrincipalName, string emailMethodId);

    #endregion

    #region PhoneAuthMethod

    /// <summary>
    /// The returned method carries the id later passed to the SMS sign-in enable and disable calls.
    /// </summary>
    Task<PhoneAuthMethod> CreatePhoneAuthMethod(int orgItemId, string userPrincipalName, string phoneNumber, AuthPhoneType phoneType);
    Task DeletePhoneAuthMethod(int orgItemId, string userPrincipalName, string phoneMethodId);
    /// <summary>
    /// Acts on an existing phone method, identified by the id returned when it was created or
    /// listed.
    /// </summary>
    Task PhoneAuthMethodEnableSmsSignIn(int orgItemId, string userPrincipalName, string phoneMethodId);
    Task PhoneAuthMethodDisableSmsSignIn(int orgItemId, string userPrincipalName, string phoneMethodId);

    #endregion

    #region TemporaryAccessPassAuthMethod

    /// <summary>
    /// All three options are nullable, so callers may leave lifetime, one-time use and start time
    /// unset.
    /// </summary>
    Task<TemporaryAccessPassAuthMethod> CreateTemporaryAccessPassAuthMethod(int orgItemId, string userPrincipalName,
        int? lifeTimeMinutes, bool? isUsableOnce, DateTimeOffset? startDateTime);
    Task DeleteTemporaryAccessPassAuthMethod(int orgItemId, string userPrincipalName, string temporaryAccessPassMethodId);

    #endregion

    #region Fido2AuthenticationMethod

    /// <summary>
    /// Only deletion is offered for FIDO2, Authenticator, software OATH and Windows Hello methods;
    /// this contract has no create call for them.
    /// </summary>
    Task DeleteFido2AuthMethod(int orgItemId, string userPrincipalName, string methodId);

    #endregion

    #region MicrosoftAuthenticator

    Task DeleteMicrosoftAuthenticatorMethod(int orgItemId, string userPrincipalName, string methodId);

    #endregion

    #region SoftwareOath

    Task DeleteSoftwareOathMethod(int orgItemId, string userPrincipalName, string methodId);

    #endregion

    #region WindowsHelloForBusiness

    Task DeleteWindowsHelloForBusinessMethod(int orgItemId, string userPrincipalName, string methodId);

    #endregion

    #endregion

    /// <summary>
    /// Start two-way authentication from the Manage Authentication Methods page (Method "Authenticator App")
    /// </summary>
    /// <returns>true, if the authorization was successful</returns>
    Task<bool> BeginTwoWayAuthentication(int orgItemId, int accountId);

    /// <summary>
    /// Retrieves the time (in seconds) since the user has last verified with Microsoft Authenticator
    /// </summary>
    /// <returns>LastSeconds - time (in seconds) since the user has last verified with Microsoft Authenticator</returns>
    Task<TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.UserVerificationInfo> LastVerificationSecondsAgo(int orgItemId, int accountId);

    /// <summary>
    /// Retrieves the time (in seconds) since multiple users have last verified with Microsoft Authenticator
    /// </summary>
    /// <returns>Dictionary mapping accountId to verification info</returns>
    Task<global::System.Collections.Generic.Dictionary<int, TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.UserVerificationInfo>> LastVerificationSecondsAgoBatch(int orgItemId, int[] accountIds);
}
