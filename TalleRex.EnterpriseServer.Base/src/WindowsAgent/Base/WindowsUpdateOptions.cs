/*
 * Update behaviour options, each carrying a Description attribute with display text; numbering
 * starts at 1, so default(WindowsUpdateOptions), which is 0, matches no named member.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public enum WindowsUpdateOptions
    {
        /// <summary>
        /// The Description text is read only through reflection; ToString still returns the member
        /// name.
        /// </summary>
        [Description("Keep my computer up to date is disabled in Automatic Updates.")]
        KeepMyComputerUpToDateIsDisabledInAutomaticUpdates = 1,

        [Description("Notify before download")]
        NotifyBeforeDownload = 2,

        [Description("Automatically download and notify of installation")]
        AutomaticallyDownloadAndNotify = 3,

        [Description("Automatically download and schedule installation")]
        AutomaticallyDownloadAndInstall = 4,

        [Description("Automatic Updates is required and users can configure it")]
        RequiredAndUserControlled = 5
    }
}
