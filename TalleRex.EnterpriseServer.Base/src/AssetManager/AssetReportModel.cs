/*
 * Holds an asset name and four string links, one for each action: reassign, collect, unrecoverable
 * and decommissioned.
 */
namespace TalleRex.EnterpriseServer.Base.AssetManager
{
    public class AssetReportModel
    {
        public string AssetName { get; set; }
        public string ReassignLink { get; set; }
        public string CollectLink { get; set; }
        public string UnrecoverableLink { get; set; }
        public string DecommissionedLink { get; set; }
    }
}
