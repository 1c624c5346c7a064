/*
 * Declares operations on scheduling groups scoped by user id: add, get, update and delete groups,
 * list groups and subgroups, and look up, remove and reweight a member across all groups by a
 * string identifier.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;

namespace TalleRex.EnterpriseServer.Code.SchedulingGroups
{
    public interface ISchedulingGroupsController
    {
        Task<SchedulingGroupLite> AddSchedulingGroup(int userId, SchedulingGroupExt schedulingGroup);
        Task DeleteSchedulingGroup(int userId, int schedulingGroupId);
        Task<SchedulingGroupExt> GetSchedulingGroup(int userId, int schedulingGroupId);
        List<SchedulingGroupLite> GetSchedulingGroups(int userId);
        List<SchedulingGroupLite> GetSubgroups(int userId);
        Task<List<SchedulingGroupExt>> GetSchedulingGroupsExtFiltered(int userId, int boardId, SchedulingGroupSettingsType? schedulingGroupSettingsType);
        Task<List<SchedulingGroupExt>> GetSchedulingGroupsByMember(string memberIdentifier, SchedulingGroupSettingsType? type);
        Task UpdateSchedulingGroup(int userId, SchedulingGroupExt schedulingGroup);
        Task<int> RemoveMemberFromAllSchedulingGroups(string memberIdentifier);
        /// <summary>
        /// Takes one distribution factor as a double, applied across all groups.
        /// </summary>
        Task<int> SetMemberDistributionFactorInAllSchedulingGroups(string memberIdentifier, double distributionFactor);
        /// <summary>
        /// days defaults to 30 when the caller omits it.
        /// </summary>
        Task<Dictionary<string, double>> GetAverageSkillScoresAsync(string[] memberIdentifiers, int days = 30);
    }
}
