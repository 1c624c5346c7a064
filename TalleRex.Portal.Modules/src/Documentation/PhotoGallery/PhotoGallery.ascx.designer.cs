namespace TalleRex.Portal.Documentation.PhotoGallery
{
    public partial class PhotoGallery
    {
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.HiddenField LoggedIserId;
        protected global::System.Web.UI.WebControls.HiddenField LoggedIserRole;
        protected global::System.Web.UI.WebControls.HiddenField CurrentTagType;
        protected global::System.Web.UI.WebControls.HiddenField CurrentTagTypeId;
        protected global::System.Web.UI.WebControls.HiddenField IsCurrentSelectedUserServerAdmin;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnAddAlbum;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector peersAvailable;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector ManagePeerAccess;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnAlbumDelete;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tagsPeerAccess;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector peerWithAccessAdmin;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tagsUsers;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector usersTag;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tagsLocations;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector locationsTag;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tagsDevices;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector devicesTag;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnImageDelete;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList userAlbums;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tagsPeerAccessMain;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector peerAccessMain;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tagsUsersMain;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector usersTagsMain;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tagsLocationsMain;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector locationTagsMain;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl tagsDevicesMain;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector deviceTagsMain;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnAddImage;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnEditManageAlbum;
    }
}
