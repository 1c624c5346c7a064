using System.Web;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.Portal
{
    /// <summary>
    /// Who acts and on whom: the signed-in user (LoggedUser), the account a peer works for (EffectiveUser:
    /// a peer acts with its owner's rights), the account the page is about (SelectedUser: UserID of the
    /// request, else the effective user) and the hosting space (SpaceID of the request).
    /// </summary>
    public static class PanelSecurity
    {
        private const string SelectedUserItemKey = "TalleRex.Portal.SelectedUser";
        private const string EffectiveUserItemKey = "TalleRex.Portal.EffectiveUser";

        public static UserInfo LoggedUser => PortalUtils.GetCurrentUser();

        public static int LoggedUserId => LoggedUser?.UserId ?? 0;

        public static int EffectiveUserId
        {
            get
            {
                var user = LoggedUser;
                return user == null ? 0 : user.IsPeer ? user.OwnerId : user.UserId;
            }
        }

        public static UserInfo EffectiveUser
        {
            get
            {
                var user = LoggedUser;
                if (user == null || !user.IsPeer) return user;
                return GetUser(EffectiveUserItemKey, user.OwnerId);
            }
        }

        public static int SelectedUserId
        {
            get
            {
                var userId = PanelRequest.UserID;
                return userId > 0 ? userId : EffectiveUserId;
            }
        }

        public static UserInfo SelectedUser
        {
            get
            {
                var userId = SelectedUserId;
                if (userId == LoggedUserId) return LoggedUser;
                if (userId == EffectiveUserId) return EffectiveUser;
                return GetUser(SelectedUserItemKey, userId);
            }
        }

        public static int PackageId => PanelRequest.SpaceID;

        public static string ClientIp
        {
            get
            {
                var request = HttpContext.Current?.Request;
                if (request == null) return null;
                var forwarded = request.Headers["X-Forwarded-For"];
                return string.IsNullOrEmpty(forwarded) ? request.UserHostAddress : forwarded.Split(',')[0].Trim();
            }
        }

        private static UserInfo GetUser(string itemKey, int userId)
        {
            var items = HttpContext.Current?.Items;
            var user = items?[itemKey] as UserInfo;
            if (user == null || user.UserId != userId)
            {
                user = ES.Services.Users.GetUserById(userId);
                if (items != null) items[itemKey] = user;
            }
            return user;
        }
    }
}
