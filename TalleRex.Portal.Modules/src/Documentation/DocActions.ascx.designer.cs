namespace TalleRex.Portal.Documentation
{
    public partial class DocActions
    {
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlActions;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnApply;
        protected global::System.Web.UI.WebControls.Localize locSetRequiresAuthorization;
        protected global::System.Web.UI.WebControls.Literal litSetRequiresAuthorization;
        protected global::TalleRex.Portal.SkinControls.SimpleCheckBox chkSetRequiresAuthorization;
        protected global::System.Web.UI.WebControls.Localize locAddPeersWithAccess;
        protected global::System.Web.UI.WebControls.Localize locDeletePeersWithAccess;
        protected global::System.Web.UI.WebControls.Literal lblPeersWithAccess;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector tagPeersWithAccess;
        protected global::System.Web.UI.WebControls.Literal lblPeriod;
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlPeriod;
        protected global::System.Web.UI.WebControls.Localize locAddUsersTags;
        protected global::System.Web.UI.WebControls.Localize locDeleteUsersTags;
        protected global::System.Web.UI.WebControls.Literal lblUserTags;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector tagUsersTags;
        protected global::System.Web.UI.WebControls.Localize locAddDevicesTags;
        protected global::System.Web.UI.WebControls.Localize locDeleteDevicesTags;
        protected global::System.Web.UI.WebControls.Literal lblDevicesTags;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector tagDevicesTag;
        protected global::System.Web.UI.WebControls.Localize locAddLocationsTags;
        protected global::System.Web.UI.WebControls.Localize locDeleteLocationsTags;
        protected global::System.Web.UI.WebControls.Literal lblLocationsTags;
        protected global::TalleRex.Portal.Documentation.Tags.TagSelector tagLocationsTag;
    }
}
