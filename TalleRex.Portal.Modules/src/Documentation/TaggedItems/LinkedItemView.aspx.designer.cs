namespace TalleRex.Portal.Documentation.TaggedItems
{
    public partial class LinkedItemView
    {
        protected TalleRex.Portal.Documentation.Notes.NotesLogTabs tabsNotes;
        protected TalleRex.Portal.Documentation.Passwords.PasswordsLogTabs tabsPasswords;
        protected TalleRex.Portal.Documentation.Certificates.CertificatesLogTabs tabCertificates;
        protected EnableAsyncTasksSupport asyncTasks;
        protected System.Web.UI.WebControls.Localize titlePage;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected System.Web.UI.WebControls.Label lblLinkedItemTypeLabel;
        protected System.Web.UI.WebControls.Label lblLinkedItemTypeText;
        protected System.Web.UI.WebControls.Label lblItemValueLabel;
        protected System.Web.UI.WebControls.Label lblItemValue;
        protected System.Web.UI.HtmlControls.HtmlGenericControl rowCertSubject;
        protected System.Web.UI.WebControls.Label lblSubject;
        protected System.Web.UI.WebControls.Label lblSubjectValue;
        protected System.Web.UI.HtmlControls.HtmlGenericControl rowCertSubjectAlternativeName;
        protected System.Web.UI.WebControls.Label lblSubjectAlternativeNames;
        protected System.Web.UI.WebControls.Label lblSubjectAlternativeNamesValue;
        protected System.Web.UI.HtmlControls.HtmlGenericControl rowCertificate;
        protected System.Web.UI.WebControls.Label lblCertificate;
        protected System.Web.UI.WebControls.LinkButton lbShowCertificate;
        protected System.Web.UI.HtmlControls.HtmlGenericControl rowPassword;
        protected System.Web.UI.WebControls.Label lblPassword;
        protected System.Web.UI.WebControls.Label lblPasswordValue;
        protected System.Web.UI.WebControls.LinkButton lbShowPassword;
        protected System.Web.UI.WebControls.Label lblCreatedBy;
        protected System.Web.UI.WebControls.Label lblCreatedByValue;
        protected System.Web.UI.WebControls.Label lblCreatedOn;
        protected System.Web.UI.WebControls.Label lblCreatedOnValue;
        protected System.Web.UI.WebControls.Label lblLastModified;
        protected System.Web.UI.WebControls.Label lblLastModifiedValue;
        protected System.Web.UI.WebControls.Label lblUsersTag;
        protected System.Web.UI.WebControls.Label lblUsersTagValue;
        protected System.Web.UI.HtmlControls.HtmlGenericControl rowLocations;
        protected System.Web.UI.WebControls.Label lblLocationsTag;
        protected System.Web.UI.WebControls.Label lblLocationsTagValue;
        protected System.Web.UI.HtmlControls.HtmlGenericControl rowDevices;
        protected System.Web.UI.WebControls.Label lblDevicesTag;
        protected System.Web.UI.WebControls.Label lblDevicesTagValue;
        protected System.Web.UI.HtmlControls.HtmlGenericControl rowCertExpires;
        protected System.Web.UI.WebControls.Label lblCertExpires;
        protected System.Web.UI.WebControls.Label lblCertExpiresValue;
        protected System.Web.UI.WebControls.Label lblReqAuthorization;
        protected System.Web.UI.WebControls.Label lblReqAuthorizationValue;
        protected System.Web.UI.HtmlControls.HtmlGenericControl rowPeerWithAccess;
        protected System.Web.UI.WebControls.Label lblPeersWithAccess;
        protected AccessItemsEditor peerWithAccess1;
        protected TalleRex.Portal.SkinControls.SimpleButton btnEdit;
        protected TalleRex.Portal.SkinControls.SimpleButton btnCancel;
    }
}
