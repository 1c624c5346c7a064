using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EnterpriseServerBase;
using EnterpriseServerBase.ORM;

namespace TalleRex.EnterpriseServer.Data
{
    [System.Runtime.Serialization.DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetRdsServersByServerIdReturnModel
    {
        [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
		public int ID { get; set; } // ID

        [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = false)]
		public int? ItemID { get; set; } // ItemID

        [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
		public string Name { get; set; } // Name

        [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
		public string FqdName { get; set; } // FqdName

        [System.Runtime.Serialization.DataMember(Order = 5, IsRequired = true)]
		public string Description { get; set; } // Description

        [System.Runtime.Serialization.DataMember(Order = 6, IsRequired = false)]
		public int? RdsCollectionID { get; set; } // RdsCollectionID

        [System.Runtime.Serialization.DataMember(Order = 7, IsRequired = true)]
		public string NetBiosName { get; set; } // NetBiosName

        [System.Runtime.Serialization.DataMember(Order = 8, IsRequired = false)]
		public int? ServerId { get; set; } // ServerId

        [System.Runtime.Serialization.DataMember(Order = 9, IsRequired = true)]
		public string ItemName { get; set; } // ItemName

	}

}
