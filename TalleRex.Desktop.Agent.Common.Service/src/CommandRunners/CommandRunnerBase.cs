using NLog;
using System;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    /// <summary>
    /// Shared base for command runners, providing logging, a completion event and error reply
    /// behaviour.
    /// </summary>
    public abstract class CommandRunnerBase {
        protected ILogger Log => LogManager.GetLogger(GetType().Name);

        public event EventHandler Completed;

        /// <summary>
        /// Runners override this to send the command message back when execution fails.
        /// </summary>
        public virtual bool ReturnMessageBackOnError => false;

        protected void OnCompleted() {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }
}
