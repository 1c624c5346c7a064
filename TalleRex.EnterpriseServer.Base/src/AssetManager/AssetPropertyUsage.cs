/*
 * Plain data pairing a customer name with an asset name.
 */
namespace TalleRex.EnterpriseServer.Base.AssetManager
{
    public class AssetPropertyUsage
    {
        /// <summary>
        /// Both properties are unchecked strings that stay null until assigned.
        /// </summary>
        public string CustomerName { get; set; }
        public string AssetName { get; set; }
    }
}
