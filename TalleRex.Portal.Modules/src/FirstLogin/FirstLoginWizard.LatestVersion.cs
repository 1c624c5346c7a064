namespace TalleRex.Portal.FirstLogin
{
    public partial class FirstLoginWizard
    {
        // Set when the server cannot tell the latest version (-3400).
        private bool latestVersionUnknown;
    }
}
