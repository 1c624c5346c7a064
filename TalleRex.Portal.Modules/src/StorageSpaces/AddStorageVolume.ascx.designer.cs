namespace TalleRex.Portal.StorageSpaces
{
    public partial class AddStorageVolume
    {
        protected EnableAsyncTasksSupport asyncTasks;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected global::System.Web.UI.WebControls.Panel panelStorageSpaceGeneralSettings;

        protected global::System.Web.UI.WebControls.Localize locName;

        protected global::System.Web.UI.WebControls.TextBox txtName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valReqTxtName;

        protected global::System.Web.UI.WebControls.Localize lblStorageService;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlStorageService;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valReqStorageService;

        protected global::System.Web.UI.WebControls.Localize lblFileSystem;

        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlFileSystem;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valReqFileSy;

        protected global::System.Web.UI.WebControls.Localize locStorageType;

        protected global::System.Web.UI.WebControls.RadioButtonList radGroup;

        protected global::System.Web.UI.WebControls.Localize locStorageTypeInfo;

        protected global::System.Web.UI.WebControls.Localize locStoragTypeVariantsInfo;

        protected global::System.Web.UI.WebControls.Panel panCapacity;

        protected global::System.Web.UI.WebControls.Localize locCapacitySize;

        protected global::System.Web.UI.WebControls.TextBox txtCapacitySize;

        protected global::System.Web.UI.WebControls.Label labCapacityFreeSize;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequireCapacitySize;

        protected global::System.Web.UI.WebControls.RangeValidator rangeCapacitySize;

        protected global::System.Web.UI.WebControls.Panel panPerformance;

        protected global::System.Web.UI.WebControls.Localize locPerformanceSize;

        protected global::System.Web.UI.WebControls.TextBox txtPerformanceSize;

        protected global::System.Web.UI.WebControls.Label labPerformanceFreeSize;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequirePerformanceSize;

        protected global::System.Web.UI.WebControls.RangeValidator rangePerformanceSize;

        protected global::System.Web.UI.WebControls.Localize locTotalSize;

        protected Gauge gauTotalSize;

        protected global::System.Web.UI.WebControls.Localize locTotalText;

        protected ItemButtonPanel buttonPanel;
    }
}
