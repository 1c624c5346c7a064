/*
 * Picks the acceptance row that counts for one organization: rows with the higher Accepted value
 * come first, and ties go to the latest DateAgreedUtc. It returns null when the organization has
 * no rows.
 */
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    internal static class CloudAgreementAcceptanceSelection
    {
        public static CloudAgreementAcceptancesEntity Current(
            IQueryable<CloudAgreementAcceptancesEntity> acceptances,
            int organizationId)
        {
            return acceptances
                .Where(a => a.OrganizationId == organizationId)
                .OrderByDescending(a => a.Accepted)
                .ThenByDescending(a => a.DateAgreedUtc)
                .FirstOrDefault();
        }
    }
}
