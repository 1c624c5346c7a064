namespace TalleRex.Portal.ExchangeServer
{
    public partial class OrganizationUserDelete
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.Localize locDeleteWarningUser;
        protected global::System.Web.UI.UpdatePanel updDeleteOptions;
        protected CollapsiblePanel secDeleteOptions;
        protected global::System.Web.UI.WebControls.Panel panelDeleteOptions;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox cbArchiveUser;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl rowDeleteFromRemoteAd;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox cbDeleteFromRemoteAd;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox cbArchiveMailbox;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox cbEmailForwarding;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox cbDeletePersonalFolder;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDdl;
        protected global::System.Web.UI.WebControls.Localize lblUsersPermissions;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlUsersPermissions;
        protected global::System.Web.UI.WebControls.Localize locDriveLetter;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.DriveLetterSelector driveLetter;
        protected CollapsiblePanel secEmailAliases;
        protected global::System.Web.UI.WebControls.Panel panelEmailAliases;
        protected global::System.Web.UI.WebControls.Repeater repAliases;
        protected global::System.Web.UI.WebControls.Repeater repExchangeOnlineEmailAddresses;
        protected CollapsiblePanel secOffice365Info;
        protected global::System.Web.UI.WebControls.Panel panelO356Info;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox cbLeaveO365User;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl OneDrivaUsagePanel;
        protected Gauge OneDriveGauge;
        protected global::System.Web.UI.WebControls.Label OneDriveUsageText;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox cbArchiveExchangeOnlineMailbox;
        protected global::System.Web.UI.WebControls.Label lblMailboxNotExists;
        protected global::System.Web.UI.WebControls.Localize locDeletedUsersQuota;
        protected QuotaViewer deletedUsersQuota;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnDeleteUser;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnCancel;
    }
}
