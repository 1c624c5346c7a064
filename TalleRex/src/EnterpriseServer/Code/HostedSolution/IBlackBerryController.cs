/*
 * Declares BlackBerry user operations: creating and removing users, listing them page by page,
 * statistics, activation passwords and wiping device data. Every member except
 * CheckBlackBerryUserExists takes an itemId. GetBlackBerryUsersCount takes the same name and email
 * filters as GetBlackBerryUsers, so a total can be matched to the filtered pages.
 */
using TalleRex.Core.Common.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    public interface IBlackBerryController : IController
    {
        ResultObject CreateBlackBerryUser(int itemId, int accountId);

        OrganizationUsersPagedResult GetBlackBerryUsers(int itemId, string sortColumn, string sortDirection, string name, string email, int startRow, int count);

        IntResult GetBlackBerryUsersCount(int itemId, string name, string email);

        ResultObject DeleteBlackBerryUser(int itemId, int accountId);

        BlackBerryUserStatsResult GetBlackBerryUserStats(int itemId, int accountId);

        ResultObject SetActivationPasswordWithExpirationTime(int itemId, int accountId, string password, int time);

        ResultObject SetEmailActivationPassword(int itemId, int accountId);

        ResultObject DeleteDataFromBlackBerryDevice(int itemId, int accountId);

        bool CheckBlackBerryUserExists(int accountId);
    }
}
