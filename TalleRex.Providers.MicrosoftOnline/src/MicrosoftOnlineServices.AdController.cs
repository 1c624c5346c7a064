namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices
    {
        private TalleRex.Providers.HostedSolution.ADController _adController;

        /// <summary>
        /// The on-premises directory of this server's AD settings, which the license and
        /// synchronisation jobs read users from; built on first use, after ServerSettings is set.
        /// </summary>
        private TalleRex.Providers.HostedSolution.ADController AdController
        {
            get { return _adController ?? (_adController = new TalleRex.Providers.HostedSolution.ADController(ServerSettings)); }
        }
    }
}
