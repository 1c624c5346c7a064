/*
 * Declares engine management for a server: a global engine list and on/off switch, per-site
 * enabled engine names keyed by siteId, and a web console toggle.
 */
namespace TalleRex.Providers.HeliconZoo
{
    public interface IHeliconZooServer
    {
        // Engines
        HeliconZooEngine[] GetEngines();
        void SetEngines(HeliconZooEngine[] userEngines);
        bool IsEnginesEnabled();
        void SwithEnginesEnabled(bool enabled);
        string[] GetEnabledEnginesForSite(string siteId);
        void SetEnabledEnginesForSite(string siteId, string[] engineNames);

        // Web Console
        bool IsWebCosoleEnabled();
        void SetWebCosoleEnabled(bool enabled);
    }
}
