using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esUsers
    {
        /// <summary>
        /// The users an owner holds (its child customers' users left out), in the form the portal's cloud folders
        /// dashboard asks for them.
        /// </summary>
        public UserInfo[] GetUsers(int ownerId, bool recursive)
        {
            return GetUsers(ownerId, recursive, false);
        }
    }
}
