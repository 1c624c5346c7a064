/*
 * Holds a service item as a list of item rows plus a list of property rows, serialized as a data
 * contract. The row shapes repeat GetServiceItemByNameReturnModel member for member. A change to
 * one leaves the two contracts different unless the other is changed the same way.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.Data
{
	#region GetServiceItemReturnModel
	/// <summary>
	/// There are no comments for GetServiceItemReturnModel in the schema.
	/// </summary>
    [DataContract]
    [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetServiceItemReturnModel
    {
		/// <summary>
		/// The constructor creates neither list, so both are null until a caller assigns them.
		/// </summary>
		[DataMember(Order=1, IsRequired=true)]
        public List<ResultSetModel1> ResultSet1;
		[DataMember(Order=2, IsRequired=true)]
        public List<ResultSetModel2> ResultSet2;

        #region Constructors

        public GetServiceItemReturnModel() { }
        #endregion
        #region Result Set classes

        [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel1
        {
			[DataMember(Order=1, IsRequired=true)]
            public int ItemID { get; set; }
			[DataMember(Order=2, IsRequired=true)]
            public string ItemName { get; set; }
			/// <summary>
			/// Only ItemTypeID, ServiceID, PackageID and CreatedDate are nullable and optional.
			/// Every other member must be present, or reading fails.
			/// </summary>
			[DataMember(Order=3, IsRequired=false)]
            public int? ItemTypeID { get; set; }
			[DataMember(Order=4, IsRequired=true)]
            public string TypeName { get; set; }
			[DataMember(Order=5, IsRequired=false)]
            public int? ServiceID { get; set; }
			[DataMember(Order=6, IsRequired=false)]
            public int? PackageID { get; set; }
			[DataMember(Order=7, IsRequired=true)]
            public string PackageName { get; set; }
			/// <summary>
			/// ServiceID1 is a required int at Order 8, separate from the nullable ServiceID at
			/// Order 5. Nothing here keeps the two equal.
			/// </summary>
			[DataMember(Order=8, IsRequired=true)]
            public int ServiceID1 { get; set; }
			[DataMember(Order=9, IsRequired=true)]
            public string ServiceName { get; set; }
			[DataMember(Order=10, IsRequired=true)]
            public int ServerID { get; set; }
			[DataMember(Order=11, IsRequired=true)]
            public string ServerName { get; set; }
			[DataMember(Order=12, IsRequired=true)]
            public string GroupName { get; set; }
			/// <summary>
			/// UserID is a plain int, so it is 0 on a new instance rather than null.
			/// </summary>
			[DataMember(Order=13, IsRequired=true)]
            public int UserID { get; set; }
			[DataMember(Order=14, IsRequired=true)]
            public string Username { get; set; }
			[DataMember(Order=15, IsRequired=true)]
            public string UserFullName { get; set; }
			[DataMember(Order=16, IsRequired=false)]
            public DateTime? CreatedDate { get; set; }
        }

        [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel2
        {
			/// <summary>
			/// Property rows name their item only by ItemID and store every value as a string, so a
			/// caller must convert each value to the type it needs.
			/// </summary>
			[DataMember(Order=1, IsRequired=true)]
            public int ItemID { get; set; }
			[DataMember(Order=2, IsRequired=true)]
            public string PropertyName { get; set; }
			[DataMember(Order=3, IsRequired=true)]
            public string PropertyValue { get; set; }
        }
        #endregion
    }
    #endregion
}
