namespace TalleRex.Desktop.Agent.Common.Branding
{
    /// <summary>
    /// Picks the branding (service name, texts) of the installed agent.
    /// </summary>
    public static class BrandingHelper
    {
        public static IBrandingProvider GetBrandingProvider(bool isSytera)
        {
            return isSytera ? (IBrandingProvider)new SyteraBrandingProvider() : new TalleRexBrandingProvider();
        }
    }
}
