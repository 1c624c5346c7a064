namespace TalleRex.Providers.Base.Core
{
    /// <summary>
    /// The installation log of a server (esSystem/GetInstallationLog); no compiled line reads a member of it yet.
    /// </summary>
    public class InstallerLogEntry
    {
    }
}
