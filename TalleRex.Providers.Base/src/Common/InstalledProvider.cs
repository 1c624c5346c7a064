namespace TalleRex.Providers
{
    /// <summary>
    /// A provider library installed on a managed server, by its assembly's name and version: what the server agent's
    /// ServiceProvider/AllInstalled answers (TalleRex.Server's ServiceProviderController) and TalleRex.CoreEsToServerProxy's ServiceProvider proxy reads.
    /// </summary>
    public class InstalledProvider
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }
}
