using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Auth
{
    public partial class AuthController
    {
        /// <summary>
        /// The users whose email is the external identity and who have no external login bound yet,
        /// the same set GetUserCountByEmailWithoutExternalBinding counts; lowest id first.
        /// </summary>
        private List<UserInfoInternal> GetPeersByEmailWithoutExternalLogins(string email)
        {
            List<int> userIds;
            using (var ctx = _dbContextFactory.Create())
            {
                userIds = ctx.OpenCryptoKey(db => db.UsersDecrypted
                    .Where(u => u.Email == email && !db.UsersExternalLogins.Any(l => l.UserId == u.UserID))
                    .OrderBy(u => u.UserID)
                    .Select(u => u.UserID)
                    .ToList());
            }

            return userIds.Select(id => _userController.GetUserInternally(id)).Where(u => u != null).ToList();
        }
    }
}
