using TalleRex.Base.Access;
using TalleRex.Providers.Base.HostedSolution;
using System;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// Decides what changing an organization's General settings is allowed to do to its folder
    /// migration ("T2T") mode.
    /// </summary>
    public static class OrganizationMigrationSettingsPolicy
    {
        /// <param name="hasAzureAdMigration">
        /// Whether the organization's AzureAD migration is running.
        /// </param>
        public static bool MayChange(PeerPermContext accountType, bool hasAzureAdMigration)
        {
            // Both must hold: a provider admin alone, or a running AzureAD migration alone, may
            // not change the settings.
            return accountType == PeerPermContext.ProviderAdmin
                && hasAzureAdMigration;
        }

        /// <param name="submitted">
        /// The general settings the caller submitted. It is changed in place: where changing the
        /// migration settings is not allowed, those fields are put back to what the organization
        /// already has, so that the rest of the save cannot change them either.
        /// </param>
        /// <param name="organizationExists">
        /// Whether an organization with the given item id exists.
        /// </param>
        /// <returns>An error code; 0 when the save may proceed.</returns>
        public static int Apply(OrganizationGeneralSettings submitted, OrganizationGeneralSettings stored,
            bool mayChange, Func<int, bool> organizationExists)
        {
            if (submitted == null) throw new ArgumentNullException(nameof(submitted));
            if (organizationExists == null) throw new ArgumentNullException(nameof(organizationExists));

            if (!mayChange)
            {
                // With no stored settings, migration mode falls back to off and the other two
                // fields to null.
                submitted.OrgMigrationModeEnabled = stored?.OrgMigrationModeEnabled ?? false;
                submitted.OrgMigrationModeDestinationOrgItemId = stored?.OrgMigrationModeDestinationOrgItemId;
                submitted.OrgMigrationT2TExcludedAntiviruses = stored?.OrgMigrationT2TExcludedAntiviruses;
                // Refusal is silent: the save still goes on, with these fields reset rather than
                // an error returned.
                return 0;
            }

            // An id that is unchanged from what the organization already has is accepted even when
            // that organization has since gone, so an organization saved earlier can still be saved.
            var destination = submitted.OrgMigrationModeDestinationOrgItemId;
            // A null or non-positive id skips the existence check and is accepted as given.
            if (destination != null && destination.Value > 0
                && destination != stored?.OrgMigrationModeDestinationOrgItemId
                && !organizationExists(destination.Value))
            {
                // Returned only when a new, positive destination id names no existing
                // organization.
                return -5370;
            }
            return 0;
        }
    }
}
