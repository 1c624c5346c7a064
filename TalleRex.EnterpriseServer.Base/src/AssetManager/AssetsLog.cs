/*
 * Log entry for a change to an asset, plus a paged wrapper that pairs one page of entries with a
 * count.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.AssetManager
{
    public class AssetsLog
    {
        public int Id { get; set; }
        public int AssetId { get; set; }
        public string UserName { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string Comment { get; set; }
    }

    public class AssetsLogPaged
    {
        public AssetsLog[] Items { get; set; }
        public int Count { get; set; }
    }
}
