using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EnterpriseServerBase;
using EnterpriseServerBase.ORM;

namespace TalleRex.EnterpriseServer.Data
{
    [System.Runtime.Serialization.DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetRdsMessagesByCollectionIdReturnModel
    {
        [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
		public int ID { get; set; } // ID

        [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
		public int RdsCollectionID { get; set; } // RdsCollectionID

        [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
		public string MessageText { get; set; } // MessageText

        [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
		public string Username { get; set; } // Username

        [System.Runtime.Serialization.DataMember(Order = 5, IsRequired = true)]
		public DateTime Date { get; set; } // Date

	}

}
