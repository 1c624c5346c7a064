using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.EmailSecurity;

namespace TalleRex.EnterpriseServer.Code.EmailSecurity
{
    public sealed partial class SpamExpertsTriageService
    {
        /// <summary>
        /// Whether a block or allow of these tools put the entry on the list: a succeeded run, not yet undone,
        /// whose stored before-state names this domain, list and entry and shows the entry was not there before.
        /// </summary>
        private bool AddedByThisTool(int orgItemId, string domain, EmailSecurityListType listType, string entry)
        {
            using EnterpriseServerContext db = _dbContextFactory.Create();
            var states = db.GuardedActionExecution
                .Where(e => e.ItemId == orgItemId && (e.Action == BlockAction || e.Action == AllowAction)
                    && e.Status == GuardedActionExecutionEntity.Succeeded)
                .Select(e => e.BeforeState)
                .ToList();

            string list = listType.ToString();
            return states.Select(TryParse).Any(s => s != null && !s.WasPresent && s.Domain == domain && s.List == list && s.Address == entry);
        }
    }
}
