/*
 * A page of TeamsUser records plus a separate record count.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class TeamsUsersPaged
    {
        public int RecordsCount { get; set; }
        public TeamsUser[] PageUsers { get; set; }
    }
}
