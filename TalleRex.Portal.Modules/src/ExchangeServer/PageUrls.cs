namespace TalleRex.Portal.ExchangeServer
{
    /// <summary>Module keys (App_Data/ModulesDefinitions.config) the Exchange screens redirect to.</summary>
    public static class PageUrls
    {
        public const string TransportRules = "transport_rules";
    }
}
