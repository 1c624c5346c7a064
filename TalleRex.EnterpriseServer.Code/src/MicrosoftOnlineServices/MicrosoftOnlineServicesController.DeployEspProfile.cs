/*
 * Pushes a stored Enrollment Status Page (ESP) template to an organization's Intune tenant through
 * the Graph service and records the resulting Graph id against that organization. The template is
 * loaded, access-checked and mapped to a Graph status page, then the code looks for an existing
 * organization record, falling back for administrators to an unassigned platform record. A record
 * with a Graph id leads to an update, and anything else leads to a create plus a new database row.
 * Failures are logged as a task and rethrown.
 */
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Base.Intune;
using System;
using System.Linq;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.EnterpriseServer.Base.Tasks;
using System.Text.Json.Nodes;
using System.Linq.Expressions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using Microsoft.EntityFrameworkCore;
using System.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.SqlClient;
using ConnectWiseProxy;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        // ESP profiles

        // Deploys an ESP profile to an organization (create or update depending on whether it already exists)
        public async Task<IntuneEspOrganizationProfile> DeployEspProfileToOrganization(int espProfileId, int orgItemId) {
            try {
                // The context is disposed when the method exits, after both save paths and the
                // return.
                await using var context = _dbContextFactory.Create();

                IntuneEspOrganizationProfile result = null;

                // The template is only read, so no tracking is needed and later saves never touch
                // it.
                var template = await context.IntuneEspProfile.AsNoTracking().FirstOrDefaultAsync(p => p.Id == espProfileId);
                if (template == null)
                    throw new Exception($"ESP profile template {espProfileId} not found");

                // Runs before any Graph call, so a template owned by another organization is
                // rejected without side effects.
                _securityContext.CheckTemplateBelongsToOrganization(template.OrgItemId, orgItemId);

                // Also returns the tenant settings through the out parameter, which both Graph
                // calls below take.
                var graphService = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, orgItemId);
                var statusPage = MapToEnrollmentStatusPage(template);

                // Tracked query: changes to this record are written by the later SaveChangesAsync.
                var existing = await context.IntuneEspOrganizationProfile
                    .FirstOrDefaultAsync(op => op.EspProfileId == espProfileId && op.OrgItemId == orgItemId);

                // Administrators can also update platform profiles that are not yet assigned to an organization
                if (existing == null && _securityContext.IsAdministrator) {
                    // Example: an administrator has no row for organization 7 but has a row with
                    // OrgItemId null and GraphId "g1". That row is updated in Graph and then
                    // claimed for organization 7.
                    existing = await context.IntuneEspOrganizationProfile
                        .FirstOrDefaultAsync(op => op.EspProfileId == espProfileId && op.OrgItemId == null);
                }

                // A matching record with an empty Graph id goes to the create branch instead.
                if (existing != null && !string.IsNullOrEmpty(existing.GraphId)) {
                    // Update existing Graph resource
                    statusPage.Id = existing.GraphId;
                    // The Graph id tells the service which existing page to overwrite.
                    await graphService.UpdateEnrollmentStatusPageAsync(settings, statusPage);

                    if (existing.OrgItemId == null) {
                        // Sync the platform profile to this organization
                        existing.OrgItemId = orgItemId;
                        // Only persists the reassignment, because the Graph update has already
                        // happened.
                        await context.SaveChangesAsync();
                    }

                    result = EsMapper.ToIntuneEspOrganizationProfile(existing);
                } else {
                    // Create in Graph
                    var created = await graphService.CreateEnrollmentStatusPageAsync(settings, statusPage);

                    // The Graph id stays null if the create call returns null.
                    var entity = new IntuneEspOrganizationProfileEntity {
                        EspProfileId = espProfileId,
                        GraphId = created?.Id,
                        OrgItemId = orgItemId
                    };

                    await context.IntuneEspOrganizationProfile.AddAsync(entity);
                    await context.SaveChangesAsync();

                    result = EsMapper.ToIntuneEspOrganizationProfile(entity);
                }

                return result;
            } catch (Exception ex) {
                // The task scope exists only to log the failure.
                using (var _ = _taskManager.StartTask(MicrosoftOnlineServices, "DeployEspProfile", espProfileId)) {
                    _taskManager.Write($"Error deploying ESP profile {espProfileId} to org {orgItemId}");
                    // Throws whatever WriteError returns.
                    throw _taskManager.WriteError(ex);
                }
            }
        }
    }
}
