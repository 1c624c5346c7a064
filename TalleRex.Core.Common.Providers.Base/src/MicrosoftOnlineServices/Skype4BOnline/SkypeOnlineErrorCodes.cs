/*
 * Error code strings for Skype Online operations; each value equals its member name.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Skype4BOnline
{
    public class SkypeOnlineErrorCodes
    {
        public const string CANNOT_SET_USERS_PLAN = "CANNOT_SET_USERS_PLAN";
        public const string CANNOT_ADD_SKYPE_ONLINE_USER_TO_DATABASE = "CANNOT_ADD_SKYPE_ONLINE_USER_TO_DATABASE";
        public const string GET_SKYPE_ONLINE_USERS = "GET_SKYPE_ONLINE_USERS";
    }
}
