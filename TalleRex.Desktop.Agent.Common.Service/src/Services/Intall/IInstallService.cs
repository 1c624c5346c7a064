using System.Linq;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    /// <summary>
    /// Interface for a service that manages the installation or removal of TalleRex on a machine.
    /// </summary>
    public interface IInstallService
    {
        /// <summary>
        /// Performs the installation or removes TalleRex from the machine if needed.
        /// </summary>
        /// <param name="force">If true, forces the installation or removal even if it is not needed.</param>
        void InstallOrRemoveIfNeed(bool force = false);
    }
}
