using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;

public sealed partial class EmailRemediationService
{
    /// <summary>
    /// The before-state recorded by the newest successful RemediateEmail of the organization whose
    /// message ids are exactly ids (ids as NormalizeIds gives them); null when none is recorded.
    /// Records whose before-state cannot be read count as no record.
    /// </summary>
    private RemediationBeforeState? FindRemediation(int orgItemId, List<string> ids)
    {
        List<string> states;
        using (EnterpriseServerContext db = _dbContextFactory.Create())
        {
            states = db.GuardedActionExecution
                .Where(e => e.ItemId == orgItemId && e.Action == RemediateAction && e.Status == GuardedActionExecutionEntity.Succeeded)
                .OrderByDescending(e => e.CreatedDateUtc)
                .Select(e => e.BeforeState)
                .ToList();
        }

        return states
            .Select(TryParse)
            .FirstOrDefault(state => state?.MessageIds != null
                && state.MessageIds.OrderBy(id => id, StringComparer.OrdinalIgnoreCase).SequenceEqual(ids, StringComparer.OrdinalIgnoreCase));
    }
}
