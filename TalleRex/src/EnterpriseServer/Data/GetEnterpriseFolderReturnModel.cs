namespace TalleRex.EnterpriseServer.Data
{
    using Microsoft.EntityFrameworkCore;
    using System.Runtime.Serialization;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetEnterpriseFolderReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int EnterpriseFolderID { get; set; } // int (not null)

        [DataMember(Order = 2, IsRequired = true)]
        public int ItemID { get; set; } // int (not null)

        [DataMember(Order = 3, IsRequired = true)]
        public string FolderName { get; set; } // nvarchar(400) (not null)

        [DataMember(Order = 4, IsRequired = true)]
        public int FolderQuota { get; set; } // int (not null)

        [DataMember(Order = 5, IsRequired = true)]
        public string LocationDrive { get; set; } // varchar(50) (not null)

        [DataMember(Order = 6, IsRequired = true)]
        public string HomeFolder { get; set; } // varchar(128) (not null)

        [DataMember(Order = 7, IsRequired = true)]
        public string Domain { get; set; } // nvarchar(200) (not null)

        [DataMember(Order = 8, IsRequired = false)]
        public int? StorageSpaceFolderId { get; set; } // int

        [DataMember(Order = 9, IsRequired = true)]
        public string Name { get; set; } // varchar(50) (not null)

        [DataMember(Order = 10, IsRequired = false)]
        public int? StorageSpaceId { get; set; } // int

        [DataMember(Order = 11, IsRequired = true)]
        public string Path { get; set; } // varchar(850) (not null)

        [DataMember(Order = 12, IsRequired = true)]
        public string UncPath { get; set; } // varchar max (not null)

        [DataMember(Order = 13, IsRequired = false)]
        public bool? IsShared { get; set; } // bit

        [DataMember(Order = 14, IsRequired = false)]
        public int? FsrmQuotaType { get; set; } // int

        [DataMember(Order = 15, IsRequired = false)]
        public long? FsrmQuotaSizeBytes { get; set; } // bigint

    }
}
