using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
[System.Runtime.Serialization.DataContract]
[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
public class GetServiceItemsForStatisticsReturnModel
{

  

    
	[System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
    public System.Collections.Generic.List<ResultSetModel1> ResultSet1; // GetServiceItemsForStatistics

	[System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
    public System.Collections.Generic.List<ResultSetModel2> ResultSet2; // GetServiceItemsForStatistics
    #region POCO classes

    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]	
	public class ResultSetModel1
	{
			
		[System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
		public int ItemID { get; set; } // ItemID
			
		[System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
		public string ItemName { get; set; } // ItemName
			
		[System.Runtime.Serialization.DataMember(Order = 3, IsRequired = false)]
		public int? ItemTypeID { get; set; } // ItemTypeID
			
		[System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
		public string GroupName { get; set; } // GroupName
			
		[System.Runtime.Serialization.DataMember(Order = 5, IsRequired = true)]
		public string TypeName { get; set; } // TypeName
			
		[System.Runtime.Serialization.DataMember(Order = 6, IsRequired = false)]
		public int? ServiceID { get; set; } // ServiceID
			
		[System.Runtime.Serialization.DataMember(Order = 7, IsRequired = false)]
		public int? PackageID { get; set; } // PackageID
			
		[System.Runtime.Serialization.DataMember(Order = 8, IsRequired = false)]
		public System.DateTime? CreatedDate { get; set; } // CreatedDate
			
		
	}

    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]	
	public class ResultSetModel2
	{
			
		[System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
		public int ItemID { get; set; } // ItemID
			
		[System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
		public string PropertyName { get; set; } // PropertyName
			
		[System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
		public string PropertyValue { get; set; } // PropertyValue
			
		
	}

    #endregion
}
}
