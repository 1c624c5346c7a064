namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class PersonalFolderActions
    {
        protected global::TalleRex.Portal.SkinControls.BootstrapDropDownList ddlFolderActions;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.DriveLetterSelector driveLetter;
        protected global::TalleRex.Portal.SkinControls.SimpleButton btnApply;
    }
}
