using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EnterpriseServerBase;
using EnterpriseServerBase.ORM;

namespace TalleRex.EnterpriseServer.Data
{
    [System.Runtime.Serialization.DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetScheduleParametersReturnModel
    {
        [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = false)]
		public int? ScheduleID { get; set; } // ScheduleID

        [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
		public string ParameterID { get; set; } // ParameterID

        [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
		public string DataTypeID { get; set; } // DataTypeID

        [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
		public string ParameterValue { get; set; } // ParameterValue

        [System.Runtime.Serialization.DataMember(Order = 5, IsRequired = true)]
		public string DefaultValue { get; set; } // DefaultValue

	}

}
