using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EnterpriseServerBase;
using EnterpriseServerBase.ORM;

namespace TalleRex.EnterpriseServer.Data
{
    [System.Runtime.Serialization.DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetResourceGroupReturnModel
    {
        [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
		public int GroupID { get; set; } // GroupID

        [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
		public int GroupOrder { get; set; } // GroupOrder

        [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
		public string GroupName { get; set; } // GroupName

        [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
		public string GroupController { get; set; } // GroupController

	}

}
