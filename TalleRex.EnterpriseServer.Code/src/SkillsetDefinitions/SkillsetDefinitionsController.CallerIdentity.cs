/*
 * Provides two private lookups for the skillset controller, each returning a string or null. One
 * reads a user's document team settings and gives the folder id only when a team id is also set.
 * The other finds the signed-in user's email, looks up the matching ConnectWise member, and
 * returns its identifier. Any failure in that second lookup is logged and turned into null.
 */
using System;
using TalleRex.Core.Server.Client;
using System.Xml.Serialization;
using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Documents;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Base.Serialization;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.SkillsetDefinitions
{
    public partial class SkillsetDefinitionsController : ISkillsetDefinitionsController
    {

        // Resolves the user's proof-storage folder from the team and folder document settings.
        // Returns null unless both are configured.
        private string GetProofFolderId(int userId)
        {
            // The settings object may be null, and both reads check for that instead of throwing.
            var settings = _documentsController.Value.GetTeamSettings(userId);
            string teamId = settings == null ? null : settings[UserSettings.DOCUMENTS_USER_TEAM_ID];
            string folderId = settings == null ? null : settings[UserSettings.DOCUMENTS_USER_FOLDER_ID];

            // Whitespace-only values count as unset, so team "  " with folder "F1" yields null
            // even though teamId itself is never returned.
            if (!(String.IsNullOrWhiteSpace(teamId) || String.IsNullOrWhiteSpace(folderId)))
            {
                return folderId;
            }

            return null;
        }

        // The calling member's ConnectWise identifier, resolved from the signed-in user's email.
        // Null when either the email or the ConnectWise member is unavailable.
        private string ResolveCallerMemberIdentifier()
        {
            try
            {
                // The user comes from the security context, so the result depends on who is signed
                // in rather than on a parameter.
                var user = _userController.GetUser(_securityContext.User.UserId);
                string email = user == null ? null : user.Email;
                if (String.IsNullOrWhiteSpace(email))
                {
                    return null;
                }

                var member = _connectWiseController.GetSystemMemberByEmail(email);
                string identifier = member == null ? null : member.Identifier;
                // Only null or empty is rejected here, so a whitespace-only identifier is passed
                // through unchanged.
                return String.IsNullOrEmpty(identifier) ? null : identifier;
            }
            catch (Exception ex)
            {
                // Callers cannot tell a lookup failure from a missing member, because both give
                // null.
                _taskManager.WriteError(ex, "Failed to resolve the ConnectWise member for the skillset self-assessment; the form opens empty.");
                return null;
            }
        }
    }
}
