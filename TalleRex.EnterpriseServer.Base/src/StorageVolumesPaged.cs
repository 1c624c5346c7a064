/*
 * A serializable data contract that pairs a StorageVolume array with a separately set
 * RecordsCount, not tied to the array's length.
 */
using System.Runtime.Serialization;
using TalleRex.Providers;
using TalleRex.Providers.StorageSpaces.S2D;

namespace TalleRex.EnterpriseServer.Base
{
    [DataContract]
    [AutoDataContract]
    public class StorageVolumesPaged
    {
        [DataMember]
        public int RecordsCount { get; set; }

        [DataMember]
        public StorageVolume[] Volumes { get; set; }
    }
}
