namespace TalleRex.Providers.Base.Core
{
    /// <summary>
    /// The installation log of a server (esSystem/GetInstallationLog). Servers and agents answer the log as text
    /// (ServiceProviderProxy.GetInstallationLog), and the update dashboard downloads it as text: the entry converts
    /// from and to that text.
    /// </summary>
    public class InstallerLogEntry
    {
        /// <summary>The log's text; empty when there was no installation.</summary>
        public string Text { get; set; }

        public static implicit operator InstallerLogEntry(string text) => text == null ? null : new InstallerLogEntry { Text = text };

        public static implicit operator string(InstallerLogEntry entry) => entry?.Text;
    }
}
