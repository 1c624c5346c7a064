using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.Providers.Base.ResultObjects;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.EmptyDistributionListsReport
{
    /// <summary>
    /// Builds reports on mailing groups that have no members, and can add their managers as
    /// members.
    /// </summary>
    public interface IEmptyDistributionListsService
    {
        /// <summary>
        /// Generates the empty-distribution-list report below
        /// <paramref name="parentPackageId"/>.
        /// </summary>
        Task GenerateEmptyDistributionListsReport(
            ScheduleType scheduleType,
            int parentPackageId,
            string emailToNotify,
            int singleOrgItemId,
            bool assingManagerAsMember);

        /// <summary>
        /// Makes managers members of distribution lists that have no members.
        /// <paramref name="testMode"/> reports what would be done without changing anything.
        /// </summary>
        ResultObject AddManagersAsMembersOfEmptyGroups(int parentPackageId, bool testMode);
    }
}
