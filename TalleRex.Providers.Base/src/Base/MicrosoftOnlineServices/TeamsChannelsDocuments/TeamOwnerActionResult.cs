/*
 * Outcome of a team owner action for one user: a success flag and a message.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments
{
    public class TeamOwnerActionResult
    {
        public string UserPrincipalName { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
