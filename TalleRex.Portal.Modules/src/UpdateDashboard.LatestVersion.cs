namespace TalleRex.Portal
{
    public partial class UpdateDashboard
    {
        // Set when the server cannot tell the latest version (-3400).
        private bool latestVersionUnavailable;
    }
}
