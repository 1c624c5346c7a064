namespace TalleRex.Portal.ExchangeServer
{
    public partial class EnterpriseStoragePersonalFolders
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected global::System.Web.UI.WebControls.HiddenField hdnGridState;
        protected global::System.Web.UI.WebControls.HiddenField hdnItemId;
        protected global::System.Web.UI.WebControls.HiddenField DefalutPageData;
        protected global::TalleRex.Portal.SkinControls.CynedexDataTable EnterpriseStorageFoldersTable;
        protected global::System.Web.UI.WebControls.Localize Localize1;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.PersonalFolderActions personalFolderActions;
        protected EnterpriseStorageCloudFoldersTotalInfo enterpriseStorageCloudFoldersTotalInfo;
    }
}
