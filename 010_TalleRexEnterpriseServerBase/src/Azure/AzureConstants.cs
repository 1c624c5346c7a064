// Copied from 042 (the older copy of this library), in the namespace its callers name.
namespace TalleRex.EnterpriseServer.Base.Azure
{
    public static class AzureConstants
    {
        /// <summary>
        /// Textual form of an all-zero GUID, used to compare against subscription IDs.
        /// </summary>
        public const string EmptySubscriptionId = "00000000-0000-0000-0000-000000000000";
    }

}
