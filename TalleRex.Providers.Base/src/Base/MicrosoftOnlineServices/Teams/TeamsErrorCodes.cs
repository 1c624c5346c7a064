/*
 * String error codes. nameof makes the first three equal to their own names, but
 * CREATE_TEAMS_POLICIES holds "CANNOT_CREATE_TEAMS_POLICIES", so match on the value, not the name.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public class TeamsErrorCodes
    {
        public const string CANNOT_SET_USERS_PLAN = nameof(CANNOT_SET_USERS_PLAN);
        public const string CANNOT_ADD_TEAMS_USER_TO_DATABASE = nameof(CANNOT_ADD_TEAMS_USER_TO_DATABASE);
        public const string GET_TEAMS_USERS = nameof(GET_TEAMS_USERS);
        public const string CREATE_TEAMS_POLICIES = "CANNOT_CREATE_TEAMS_POLICIES";
    }
}
