/*
 * Builds the tab strip shown above a documentation item. On load, CheckParams fills any item
 * parameter that is still unset from the query string, and BindTabs then binds a list of Tab
 * entries to the dlTabs repeater. Any failure in either step is shown in messageBox instead of the
 * tabs.
 */
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.Portal.Code.Documentation;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.UserControls;
using System;
using System.Collections.Generic;
using TalleRex.Portal.Code.UserControls;
using TalleRex.Portal.Code.Helpers;
using System.Web;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Documentation.Notes
{
    public class DocumentationTabs : TalleRexControlBase
    {
        protected SimpleMessageBox messageBox;
        protected Repeater dlTabs;

        #region Public properties
        public string SelectedTab { get; set; }

        public TagType TagType { get; set; }
        public int TagTypeId { get; set; }
        public int UserId { get; set; }
        public int ItemId { get; set; }
        public bool IsNew { get; set; }
        public string ReturnTabUrl { get; set; }
        #endregion

        /// <summary>
        /// Encodes the raw URL of the request passed in (path plus query), not the ReturnTabUrl
        /// property, so it can be carried as a query-string value.
        /// </summary>
        public string GetEncodedReturnTabUrl(HttpRequest request)
        {
            return HttpUtility.UrlEncode(request.RawUrl);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                CheckParams();
                BindTabs();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("Error occurred while loading notes tabs. Please, try again later.", ex);
            }
        }

        private void CheckParams()
        {
            // Only values still at -1 or 0 are replaced, so properties set on the control win over
            // the query string. Enum.TryParse leaves tType at 0 when tagType is missing or
            // unparsable.
            if ((int)TagType == -1 || TagType == 0)
            {
                TagType tType;
                Enum.TryParse<TagType>(Request.QueryString["tagType"], out tType);
                TagType = tType;
            }
            if (UserId == 0)
            {
                // Convert.ToInt32 gives 0 for a missing parameter but throws on a non-numeric one;
                // that exception reaches Page_Load's catch.
                UserId = Convert.ToInt32(Request.QueryString["userId"]);
            }
            if (ItemId == 0)
            {
                ItemId = Convert.ToInt32(Request.QueryString["itemId"]);
            }
            if (TagTypeId == 0)
            {
                TagTypeId = Convert.ToInt32(Request.QueryString["tagTypeId"]);
            }
        }

        private void BindTabs()
        {
            var tabs = new List<Tab>();

            // Only locations and devices get a General tab. Its GetBackEditUrl call also copies
            // returnTabUrl from the query into ReturnTabUrl when unset, so the tabs built after it
            // encode that value.
            if(TagType == TagType.Location)
            {
                tabs.Add(new Tab("locations_details", "General", GetBackEditUrl()));
            }
            if (TagType == TagType.Device)
            {
                tabs.Add(new Tab("device_details", "General", GetBackEditUrl()));
            }
            if(IsNew == false)
            {

                tabs.Add(new Tab("view_notes", "Notes", DocumentationHelper.GetViewNotesControlUrl(TagType, PanelSecurity.SelectedUserId, TagTypeId, ItemId, HttpUtility.UrlEncode(ReturnTabUrl), PanelRequest.SpaceID)));
                tabs.Add(new Tab("view_photo_gallery", "Photos", DocumentationHelper.GetViewPhotoGalleryControlUrl(TagType, PanelSecurity.SelectedUserId, TagTypeId, ItemId, HttpUtility.UrlEncode(ReturnTabUrl), PanelRequest.SpaceID)));
                tabs.Add(new Tab("view_passwords", "Passwords", DocumentationHelper.GetViewPasswordsControlUrl(TagType, PanelSecurity.SelectedUserId, TagTypeId, ItemId, HttpUtility.UrlEncode(ReturnTabUrl), PanelRequest.SpaceID)));
                tabs.Add(new Tab("view_certificates", "Certificates", DocumentationHelper.GetViewCertificateControlUrl(TagType, PanelSecurity.SelectedUserId, TagTypeId, ItemId, HttpUtility.UrlEncode(ReturnTabUrl), PanelRequest.SpaceID)));
                // Example: a Location with TagTypeId 5 and IsNew false gets six tabs, ending with
                // IP Addresses; a Device gets five; a new item gets only General.
                if(TagType == TagType.Location && TagTypeId > 0)
                {
                    tabs.Add(new Tab("locations_ip_addresses", "IP Addresses", DocumentationHelper.GetViewExternalIpControlUrl(TagType, TagTypeId, ItemId, HttpUtility.UrlEncode(ReturnTabUrl), PanelRequest.SpaceID)));
                }
            }


            dlTabs.DataSource = tabs;
            dlTabs.DataBind();
        }

        private string GetBackEditUrl()
        {
            // Returns null, leaving the General tab without a link, when neither the property nor
            // the query holds a return URL. The stored value is URL-encoded, so it is decoded
            // before being made absolute.
            if (string.IsNullOrEmpty(ReturnTabUrl))
            {
                ReturnTabUrl = Request.QueryString["returnTabUrl"];
            }
            if (string.IsNullOrEmpty(ReturnTabUrl))
            {
                return null;
            }
            return System.Web.VirtualPathUtility.ToAbsolute(HttpUtility.UrlDecode(ReturnTabUrl));
        }
    }
}
