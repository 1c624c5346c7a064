using System;

namespace TalleRex.Desktop.Agent.Common.Service.Model {
    /// <summary>
    /// Holds the handle of the interactive user's token; a zero handle stands for no logged-in
    /// user.
    /// </summary>
    public class WinUserContext {
        public IntPtr UserTokenHandle { get; set; }

        public bool IsUserLoggedIn => UserTokenHandle != IntPtr.Zero;
    }
}
