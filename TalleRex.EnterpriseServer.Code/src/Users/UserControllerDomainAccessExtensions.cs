namespace TalleRex.EnterpriseServer.Code.Users;

// CheckInApprovalService.HeadRequestsAndDailyMails's "domain access users (OTP enabled)".
public static class UserControllerDomainAccessExtensions
{
    /// <summary>
    /// The ids of users marked as domain access users. No TalleRex.EnterpriseServer.DataBase column or setting marks a user so, hence none: the
    /// daily approval mail goes to the check-in policy's authorizers only.
    /// </summary>
    public static int[] GetDomainAccessUsers(this IUserController userController) => [];
}
