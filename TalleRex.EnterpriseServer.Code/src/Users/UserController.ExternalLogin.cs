using System.Linq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Users;

// Identities of external sign-in (Microsoft) bound to users and organization accounts.
public partial class UserController
{
    public bool IsExternalLoginMfaEnabled(int userId)
    {
        // The second factor of the external directory counts only where the policy lets it
        // replace the panel's own.
        if (!GetOverideSMSTwoFormIfUserHasMicrosoftMFA(userId))
            return false;

        string identity = GetExternalLoginIdentity(ExternalLoginType.Microsoft, userId);
        return identity != null && _microsoftOnlineServicesController.Value.IsMfaEnabled(identity);
    }

    public bool IsExchangeAccountExternalLoginMfaEnabled(int accountId)
    {
        string identity = _dataProvider.GetExchangeAccountExternalLoginIdentity(ExternalLoginType.Microsoft, accountId);
        return identity != null && _microsoftOnlineServicesController.Value.IsMfaEnabled(identity);
    }

    public int? GetUserIdByExternalLoginIdentity(ExternalLoginType type, string identity)
    {
        return _dataProvider.GetUserIdByByExternalIdentity(type, identity);
    }

    public int[] GetExternalLoginUserIds(int userId)
    {
        // The account and its peers that have an external identity bound.
        return new[] { userId }
            .Concat(GetUserPeers(userId).Select(p => p.UserId))
            .Where(AnyExternalLoginIdentity)
            .ToArray();
    }

    public string GetExternalLoginIdentity(ExternalLoginType type, int userId)
    {
        return _dataProvider.GetUserExternalLoginIdentity(type, userId);
    }

    public string GetCurrentUserExternalLoginIdentity(ExternalLoginType type)
    {
        return GetExternalLoginIdentity(type, _securityContext.User.UserId);
    }

    public bool AnyExternalLoginIdentity(int userId)
    {
        return _dataProvider.AnyExternalLoginIdentity(userId);
    }

    public void AssociateExternalLogin(ExternalLoginType type, int userId, string identity)
    {
        // Users bind identities only to themselves.
        if (userId != _securityContext.User.UserId)
            throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_CANT_CHANGE_EXTERNALLOGINASSOCIATION);

        AssociateExternalLoginForced(type, userId, identity);
    }

    public void AssociateExternalLoginForced(ExternalLoginType type, int userId, string identity)
    {
        _dataProvider.AssociateUserExternalLogin(type, userId, identity);
    }

    public void DissociateExternalLogin(ExternalLoginType type, int userId)
    {
        if (userId != _securityContext.User.UserId)
            throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_CANT_CHANGE_EXTERNALLOGINASSOCIATION);

        DissociateExternalLoginForced(type, userId);
    }

    public void DissociateExternalLoginForced(ExternalLoginType type, int userId)
    {
        _dataProvider.DissociateUserExternalLogin(type, userId);
    }
}
