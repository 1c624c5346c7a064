// SkillsetDefinitionsController's parts name the assignment source and the user status under these names.
global using SkillAssignmentSource = TalleRex.EnterpriseServer.Base.SkillsetDefinitions.SkillSource;
global using BusinessLogicUserStatus = TalleRex.EnterpriseServer.Base.Users.UserStatus;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.SkillsetDefinitions
{
    public partial class SkillsetDefinitionsController
    {
        // The skills matrix export (esSkillsetDefinitions/ExportSkillsMatrix) is the report .SkillsMatrixReport builds.
        public Task<byte[]> ExportSkillsMatrix(int userId) => GenerateSkillsMatrixReport(userId);

        /// <summary>
        /// The time of each peer's latest skillset update request (a self-assessment is submitted as
        /// one); peers without a request are absent.
        /// </summary>
        private async Task<Dictionary<int, DateTime>> GetLastSelfAssessmentDatesAsync(List<int> peerIds)
        {
            using var db = _dbContextFactory.Create();
            return await db.SkillsetUpdateRequests.AsNoTracking()
                .Where(request => peerIds.Contains(request.PeerId))
                .GroupBy(request => request.PeerId)
                .Select(group => new { PeerId = group.Key, LastDateUtc = group.Max(request => request.CreatedDateUtc) })
                .ToDictionaryAsync(row => row.PeerId, row => row.LastDateUtc);
        }
    }
}
