using System;

// Its fields are the columns that TalleRex.EnterpriseServer.Code's IDataProvider.UpdateRDSCollection
// takes one by one beside the overload that takes the whole collection.
namespace TalleRex.Providers.Base.RemoteDesktopServices
{
    /// <summary>
    /// A Remote Desktop session collection of an organization (ItemId).
    /// </summary>
    [Serializable]
    public class RdsCollection
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string DisplayName { get; set; }
        /// <summary>The session hosts of the collection (esRemoteDesktopServices checks each is assignable).</summary>
        public System.Collections.Generic.List<RdsServer> Servers { get; set; }
        public System.Collections.Generic.List<RdsCollectionCustomSetting> CustomSettings { get; set; }
    }
}
