/*
 * Reads an Exchange policy flag from the UserSettings it is given.
 */
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class ExchangePolicy
    {
        private readonly UserSettings _userSetting;

        public ExchangePolicy(UserSettings userSetting)
        {
            _userSetting = userSetting;
        }

        /// <summary>
        /// Looked up on every read, not cached, with false as the default.
        /// </summary>
        public bool AddManagerAsMemberForEmptyDistributionGroup => _userSetting.GetBoolOrDefault(
            UserSettings.Exchange_Policy_AddManagerAsMember, false);
    }
}
