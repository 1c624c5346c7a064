using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// The portal's open pages before sign-in: the public sign-up form's new account, which waits for approval as a
/// pending reseller account, and the approval link of its letter.
/// </summary>
[AllowAnonymous]
[Route("[controller]/[action]")]
public class esUsersOpenController(IUserController userController) : ControllerBase
{
    private readonly IUserController _userController = userController;

    [HttpPost]
    [AnonymousAccess]
    public int AddSelfCreatedUser(UserInfo user, bool sendLetter, string baseApproveUrl)
    {
        user.Role = UserRole.Reseller;
        user.IsPeer = false;
        user.Status = UserStatus.Pending;
        return _userController.AddUser(user, sendLetter, null, true, baseApproveUrl);
    }

    /// <summary>Approves the account the key of its approval letter names.</summary>
    [HttpPost]
    [AnonymousAccess]
    public void InviteUser(string inviteKey)
    {
        _userController.InviteUser(inviteKey);
    }
}
