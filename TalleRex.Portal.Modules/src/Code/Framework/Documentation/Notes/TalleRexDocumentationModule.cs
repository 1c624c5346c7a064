/*
 * Base for documentation pages such as notes, passwords and certificates. It reads record ids and
 * the tag type from the request, builds page titles and label markup per tag type, checks the
 * notes policy, and redirects to list pages for a user. Display names come from enterprise server
 * services using the TagTypeId query value, so the title helpers depend on that parameter being
 * present.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.Portal.Code.Framework.Documentation.Notes
{
    public class TalleRexDocumentationModule : TalleRexModuleBase
    {
        #region properties

        protected int NoteId
        {
            // Convert.ToInt32 gives 0 when the parameter is absent and throws FormatException on
            // non-numeric text. The same holds for the other id properties.
            get { return Convert.ToInt32(Request.QueryString["noteid"]); }
        }

        protected int TagTypeId
        {
            get { return Convert.ToInt32(Request.QueryString["tagTypeId"]); }
        }

        protected int ItemId
        {
            get { return Convert.ToInt32(Request.QueryString["itemId"]); }
        }

        protected int LinkedItemId
        {
            get { return Convert.ToInt32(Request.QueryString["linkedItemId"]); }
        }

        protected string CurrentUrl
        {
            get { return Request.RawUrl; }
        }

        protected bool IsSelectedUserServerAdmin
        {
            get { return PanelSecurity.SelectedUser.Role == UserRole.Administrator; }
        }

        /// <summary>
        /// Text that does not parse leaves the enum's zero value; numeric strings also parse.
        /// </summary>
        protected TagType TagType
        {
            get
            {
                TagType tagType;
                Enum.TryParse(Request.QueryString["tagType"], out tagType);

                return tagType;
            }
        }
        #endregion

        protected void RedirectToNotesPage(int userid)
        {
            Response.Redirect(PortalUtils.NavigatePageURL("DocumentationNotes", string.Empty, string.Empty, "UserID=" + userid));
        }

        /// <summary>
        /// All and Unknown give no title, and any value not listed throws.
        /// </summary>
        protected string GetNotesTitlePage(TagType tagType)
        {
            switch (tagType)
            {
                case TagType.All:
                case TagType.Unknown:
                    return string.Empty;
                case TagType.Location:
                    return "Edit Location";
                case TagType.Device:
                    return "System Profile";
                case TagType.User:
                    return "Edit User";
                case TagType.Note:
                    return "Edit Note";
                default:
                    throw new ArgumentOutOfRangeException("tagType", tagType, null);
            }
        }

        /// <summary>
        /// The record is looked up by TagTypeId from the query string, not by a parameter. A
        /// missing record yields null rather than an exception.
        /// </summary>
        protected string GetNotesTitleDisplayName(TagType tType)
        {
            switch (tType)
            {
                case TagType.Location:
                    var location = ES.Services.Organizations.GetOrganizationLocationFast(TagTypeId);
                    return location?.LocationName;

                case TagType.Device:
                    var device = ES.Services.WindowsAgent.GetDeviceById(TagTypeId, false);
                    return device?.Name;

                case TagType.Note:
                    var note = ES.Services.Notes.GetNoteById(TagTypeId);
                    return note?.NoteText;

                case TagType.User:
                    var user = ES.Services.Users.GetUserById(TagTypeId);
                    return user?.FirstName;

                default:
                    throw new ArgumentOutOfRangeException("tType", tType, null);
                case TagType.All:
                case TagType.Unknown:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps each tag type to a CSS label class; TagType.All has no entry.
        /// </summary>
        readonly Dictionary<TagType, string> _labelsColors = new Dictionary<TagType, string> 
        {
            { TagType.Location, "label-primary" },
            { TagType.Device, "label-success" },
            { TagType.User, "label-warning" },
            { TagType.Unknown, "label-warning" },
            { TagType.Note, "label-info" }
        };

        /// <summary>
        /// Only the value is HTML-encoded. A tag type missing from _labelsColors, such as All,
        /// throws KeyNotFoundException.
        /// </summary>
        protected string GetHtmlLabelTag(TagType label, string value)
        {
            return "<span class = 'label " + _labelsColors[label] + "' " +
                "style='display: inline-block; padding-left:3px; padding-right:3px; color: white; margin-right:5px;'>" +
                HttpUtility.HtmlEncode(value) + "</span>";
        }

        /// <summary>
        /// Returns an empty string when notes are enabled in the effective user's NotesPolicy
        /// settings, otherwise a message to display.
        /// </summary>
        protected string CheckAvailableAccess()
        {
            var selectedId = PanelSecurity.EffectiveUserId;
           var  settings = ES.Services.Users.GetUserSettings(selectedId, "NotesPolicy");
            if (settings == null)
            {
                return "AzureBlobConnectionPolicy setting not found.";
            }
            if (!Convert.ToBoolean(settings["DocumentationEnableNotes"]))
            {
                return "This page is not available. Please enable it on Notes Policy";
            }

            return string.Empty;            
        }

        #region

        /// <summary>
        /// Request.Params searches the query string, form, cookies and server variables, unlike the
        /// QueryString-based ids above.
        /// </summary>
        protected int PasswordId
        {
            get { return Convert.ToInt32(Request.Params["passwordid"]); }
        }

        /// <summary>
        /// Sends the browser to the passwords list, passing the user through the UserID parameter.
        /// </summary>
        protected void RedirectToPasswordsPage(int userid)
        {
            Response.Redirect(PortalUtils.NavigatePageURL("DocumentationPasswords", string.Empty, string.Empty, "UserID=" + userid));
        }

        #endregion

        #region

        protected int CertificateId
        {
            get { return Convert.ToInt32(Request.Params["certificateid"]); }
        }

        /// <summary>
        /// Sends the browser to the certificates list, passing the user through the UserID
        /// parameter.
        /// </summary>
        protected void RedirectToCertificatesPage(int userid)
        {
            Response.Redirect(PortalUtils.NavigatePageURL("DocumentationCertificates", string.Empty, string.Empty, "UserID=" + userid));
        }

        #endregion
    }
}
