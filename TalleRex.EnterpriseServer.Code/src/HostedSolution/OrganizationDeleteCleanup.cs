using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// Removes the rows that still reference an organization in the platform's own database before
    /// the organization is deleted, so that the delete does not leave them behind.
    /// </summary>
    internal static class OrganizationDeleteCleanup
    {
        /// <summary>
        /// Every removal is only marked here and sent by the one SaveChanges at the end, so a
        /// failure there leaves all of these rows in place together.
        /// </summary>
        public static void DeleteRowsBlockingOrganizationDelete(EnterpriseServerContext db, int itemId)
        {
            // One-drive shortcuts belong to an organization. The user rows and the overrides hang off
            // the shortcut rather than the organization, so they have to go first.
            var shortcutIds = db.SharepointOnlineOneDriveShortcuts
                .Where(s => s.OrgItemId == itemId)
                .Select(s => s.Id)
                .ToList();
            // With no shortcuts the id list is empty, so the dependent queries are skipped rather
            // than run with an empty Contains.
            if (shortcutIds.Count > 0)
            {
                // The ids were read into a list first so these filters can match by shortcut id
                // after the shortcut rows themselves are marked for removal.
                db.SharepointOnlineOneDriveShortcutOverride.RemoveRange(
                    db.SharepointOnlineOneDriveShortcutOverride.Where(o => shortcutIds.Contains(o.ShortcutId)));
                db.SharepointOnlineOneDriveShortcutUsers.RemoveRange(
                    db.SharepointOnlineOneDriveShortcutUsers.Where(u => shortcutIds.Contains(u.ShortcutId)));
                db.SharepointOnlineOneDriveShortcuts.RemoveRange(
                    db.SharepointOnlineOneDriveShortcuts.Where(s => s.OrgItemId == itemId));
            }

            // The Skype for Business plans of the organization. The users reference the plan rather
            // than the organization, so they have to go first.
            var planIds = db.SkypeForBusinessUserPlans.Where(p => p.ItemID == itemId).Select(p => p.SkypeForBusinessUserPlanID).ToList();
            if (planIds.Count > 0)
            {
                // Users are matched by plan id, not organization, so they are found only through
                // the plan ids read above.
                db.SkypeForBusinessUsers.RemoveRange(db.SkypeForBusinessUsers.Where(u => planIds.Contains(u.SkypeForBusinessUserPlanID)));
                db.SkypeForBusinessUserPlans.RemoveRange(db.SkypeForBusinessUserPlans.Where(p => p.ItemID == itemId));
            }

            // These tables carry the organization id directly and need no ordering among
            // themselves.
            db.AzureDefenderMachineRecommendation.RemoveRange(
                db.AzureDefenderMachineRecommendation.Where(r => r.OrgItemId == itemId));
            db.AzureDefenderMachineVulnerability.RemoveRange(
                db.AzureDefenderMachineVulnerability.Where(v => v.OrgItemId == itemId));
            db.PendingActiveUserRequests.RemoveRange(
                db.PendingActiveUserRequests.Where(r => r.OrganizationId == itemId));

            db.AzureLogAnalyticsWorkspaces.RemoveRange(
                db.AzureLogAnalyticsWorkspaces.Where(w => w.ItemId == itemId));
            db.AzureBackupsProtectedItemsSettings.RemoveRange(
                db.AzureBackupsProtectedItemsSettings.Where(s => s.ItemId == itemId));
            db.AzureBackupsProtectedItems.RemoveRange(
                db.AzureBackupsProtectedItems.Where(p => p.ItemId == itemId));

            // Nothing is written until this call; a caller that never reaches it leaves the
            // database unchanged.
            db.SaveChanges();
        }
    }
}
