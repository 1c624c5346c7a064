/*
 * Represents a watchlist item as an Id plus a list of key/value string pairs; ItemsKeyValue has no
 * initializer and starts null.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class SentinelWatchlistItem
    {
        public string Id { get; set; }

        public List<SentinelWatchlistItemPairKeyValue> ItemsKeyValue { get; set; }
    }

    public class SentinelWatchlistItemPairKeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
