    /*
     * Two flags that report whether the standard archive and the auto-expanding archive were
     * already enabled.
     */
    namespace TalleRex.Providers.Base.ExchangeOnlineServices;

    [Serializable]
    public class ExchangeOnlineArchiveEnableResult
    {
        public bool ArchiveWasAlreadyEnabled { get; set; }

        public bool AutoExpandingArchiveWasAlreadyEnabled { get; set; }
    }
