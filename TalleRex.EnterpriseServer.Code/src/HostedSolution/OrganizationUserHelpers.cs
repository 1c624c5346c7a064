using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// The address a notification or a restore code for an organization user goes to: the external
    /// email that the user's general settings supply, else the mailbox's primary address.
    /// </summary>
    public static class OrganizationUserHelpers
    {
        public static string GetEmailForNotifications(this OrganizationUser user)
        {
            if (user == null)
                return null;
            return string.IsNullOrWhiteSpace(user.ExternalEmail) ? user.PrimaryEmailAddress : user.ExternalEmail;
        }
    }
}
