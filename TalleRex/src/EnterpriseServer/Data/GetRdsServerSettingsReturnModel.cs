using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EnterpriseServerBase;
using EnterpriseServerBase.ORM;

namespace TalleRex.EnterpriseServer.Data
{
    [System.Runtime.Serialization.DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetRdsServerSettingsReturnModel
    {
        [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
		public int RDSServerID { get; set; } // RDSServerID

        [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
		public string PropertyName { get; set; } // PropertyName

        [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
		public string PropertyValue { get; set; } // PropertyValue

        [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
		public bool ApplyUsers { get; set; } // ApplyUsers

        [System.Runtime.Serialization.DataMember(Order = 5, IsRequired = true)]
		public bool ApplyAdministrators { get; set; } // ApplyAdministrators

	}
}
