using System;

namespace TalleRex.Portal
{
    public partial class TalleRexModuleBase
    {
        /// <summary>Set by a screen whose data source failed (DevicesRemoteUsers' device list), after the error is shown.</summary>
        protected bool ErrorOccurred { get; set; }

        /// <summary>Shows an exception a screen caught (a data source's failure) in the screen's message box, as a general error.</summary>
        protected void ProcessException(Exception ex)
        {
            ShowErrorMessage("GENERAL", ex);
        }
    }
}
