using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
[System.Runtime.Serialization.DataContract]
[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
public class GetServiceItemsReturnModel
{

  

    
	[System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
    public System.Collections.Generic.List<ResultSetModel1> ResultSet1; // GetServiceItems

	[System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
    public System.Collections.Generic.List<ResultSetModel2> ResultSet2; // GetServiceItems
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
		public string TypeName { get; set; } // TypeName
			
		[System.Runtime.Serialization.DataMember(Order = 5, IsRequired = false)]
		public int? ServiceID { get; set; } // ServiceID
			
		[System.Runtime.Serialization.DataMember(Order = 6, IsRequired = false)]
		public int? PackageID { get; set; } // PackageID
			
		[System.Runtime.Serialization.DataMember(Order = 7, IsRequired = true)]
		public string PackageName { get; set; } // PackageName
			
		[System.Runtime.Serialization.DataMember(Order = 8, IsRequired = true)]
		public int ServiceID1 { get; set; } // ServiceID
			
		[System.Runtime.Serialization.DataMember(Order = 9, IsRequired = true)]
		public string ServiceName { get; set; } // ServiceName
			
		[System.Runtime.Serialization.DataMember(Order = 10, IsRequired = true)]
		public int ServerID { get; set; } // ServerID
			
		[System.Runtime.Serialization.DataMember(Order = 11, IsRequired = true)]
		public string ServerName { get; set; } // ServerName
			
		[System.Runtime.Serialization.DataMember(Order = 12, IsRequired = true)]
		public string GroupName { get; set; } // GroupName
			
		[System.Runtime.Serialization.DataMember(Order = 13, IsRequired = true)]
		public int UserID { get; set; } // UserID
			
		[System.Runtime.Serialization.DataMember(Order = 14, IsRequired = true)]
		public string Username { get; set; } // Username
			
		[System.Runtime.Serialization.DataMember(Order = 15, IsRequired = true)]
		public string UserFullName { get; set; } // UserFullName
			
		[System.Runtime.Serialization.DataMember(Order = 16, IsRequired = false)]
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
