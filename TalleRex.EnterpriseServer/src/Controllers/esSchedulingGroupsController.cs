/*
 * Exposes scheduling-group operations as HTTP POST actions, each passing its arguments unchanged
 * to the injected ISchedulingGroupsController and returning that service's result. Every action
 * sits behind the class-level [Authorize] and also carries an Access attribute that names the
 * Scheduling permission and the access type it needs: Create, Delete, Read or Write. The only
 * state is the injected service, so the actions can be called in any order.
 */
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.SchedulingGroups;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// [Authorize] applies to every action here. Routes are built from the class name without its
    /// Controller suffix plus the method name, for example esSchedulingGroups/AddSchedulingGroup.
    /// </summary>
    [Authorize]
    [Route("[controller]/[action]")]
    public class esSchedulingGroupsController : ControllerBase
    {
        /// <summary>
        /// This is the only dependency; the constructor sets it once and every action reads it.
        /// </summary>
        private readonly ISchedulingGroupsController _schedulingGroupsController;

        public esSchedulingGroupsController(ISchedulingGroupsController schedulingGroupsController)
        {
            _schedulingGroupsController = schedulingGroupsController;
        }

        [HttpPost]
        [Access(PeerPerm.Scheduling, Base.Users.PeerRoles.RoleAccessType.Create)]
        [AiExposed]
        public async Task<SchedulingGroupLite> AddSchedulingGroup([UserId] int userId, [FromBody] SchedulingGroupExt schedulingGroup)
        {
            // The group arrives as the JSON request body, but the action returns a
            // SchedulingGroupLite rather than the full SchedulingGroupExt that was posted.
            return await _schedulingGroupsController.AddSchedulingGroup(userId, schedulingGroup);
        }

        [HttpPost]
        [Access(PeerPerm.Scheduling, Base.Users.PeerRoles.RoleAccessType.Delete)]
        public async Task DeleteSchedulingGroup([UserId] int userId, int schedulingGroupId)
        {
            // schedulingGroupId has no source attribute, so it binds from route, query string or
            // form values rather than from the body.
            await _schedulingGroupsController.DeleteSchedulingGroup(userId, schedulingGroupId);
        }

        [HttpPost]
        [Access(PeerPerm.Scheduling, Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed]
        public async Task<SchedulingGroupExt> GetSchedulingGroup([UserId] int userId, int schedulingGroupId)
        {
            return await _schedulingGroupsController.GetSchedulingGroup(userId, schedulingGroupId);
        }

        [HttpPost]
        [Access(PeerPerm.Scheduling, Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed]
        public List<SchedulingGroupLite> GetSchedulingGroups([UserId] int userId)
        {
            // Unlike most actions here, this one is synchronous and returns the service's list as
            // it comes back.
            return _schedulingGroupsController.GetSchedulingGroups(userId);
        }

        [HttpPost]
        [Access(PeerPerm.Scheduling, Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed]
        public List<SchedulingGroupLite> GetSubgroups([UserId] int userId)
        {
            return _schedulingGroupsController.GetSubgroups(userId);
        }

        [HttpPost]
        [Access(PeerPerm.Scheduling, Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed]
        public async Task<List<SchedulingGroupExt>> GetSchedulingGroupsExt([UserId] int userId, int boardId, SchedulingGroupSettingsType? schedulingGroupSettingsType)
        {
            // This calls the service's Filtered variant, and a null schedulingGroupSettingsType is
            // passed through unchanged.
            return await _schedulingGroupsController.GetSchedulingGroupsExtFiltered(userId, boardId, schedulingGroupSettingsType);
        }

        [HttpPost]
        [Access(PeerPerm.Scheduling, Base.Users.PeerRoles.RoleAccessType.Write)]
        [AiExposed]
        public async Task UpdateSchedulingGroup([UserId] int userId, [FromBody] SchedulingGroupExt schedulingGroup)
        {
            await _schedulingGroupsController.UpdateSchedulingGroup(userId, schedulingGroup);
        }

        [HttpPost]
        [Access(PeerPerm.Scheduling, Base.Users.PeerRoles.RoleAccessType.Read)]
        [AiExposed]
        public async Task<Dictionary<string, double>> GetAverageSkillScores([FromBody] string[] memberIdentifiers, int days = 30)
        {
            // memberIdentifiers comes from the JSON body, while days comes from the query or form
            // and defaults to 30 when it is absent.
            return await _schedulingGroupsController.GetAverageSkillScoresAsync(memberIdentifiers, days);
        }
    }
}
