/*
 * Describes one partition as a data contract whose identifier joins the owning disk's ID and the
 * partition number.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.RootServers
{
    using System.Runtime.Serialization;

    [DataContract]
    [AutoDataContract]
    public class Partition : ServerObject
    {
        /// <summary>
        /// Joins Disk.DiskID and PartitionID with a slash, e.g. DiskID "d1" and PartitionID 2 give
        /// "d1/2". Disk must be set before this is read, since a null Disk throws
        /// NullReferenceException.
        /// </summary>
        public override string PrivateID
        {
            get { return string.Format("{0}/{1}", Disk.DiskID, PartitionID); }
        }

        [DataMember]
        public Disk Disk { get; set; }

        [DataMember]
        public int PartitionID { get; set; }
        
        [DataMember]
        public long Size { get; set; }

        [DataMember]
        public long Position { get; set; }

        [DataMember]
        public FileSystems Format { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string Device { get; set; }
    }
}
