/*
 * Returns servers and their services as two lists. ResultSet1 holds one summary row per server,
 * and ResultSet2 holds service rows that name a server through ServerID. The constructor creates
 * neither list, so both stay null until assigned.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.Data
{
	#region GetServersReturnModel
	/// <summary>
	/// There are no comments for GetServersReturnModel in the schema.
	/// </summary>
    [DataContract]
    [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetServersReturnModel
    {
		[DataMember(Order=1, IsRequired=true)]
        public List<ResultSetModel1> ResultSet1;
		[DataMember(Order=2, IsRequired=true)]
        public List<ResultSetModel2> ResultSet2;

        #region Constructors

        public GetServersReturnModel() { }
        #endregion
        #region Result Set classes

        [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel1
        {
			[DataMember(Order=1, IsRequired=true)]
            public int ServerID { get; set; }
			[DataMember(Order=2, IsRequired=true)]
            public string ServerName { get; set; }
			[DataMember(Order=3, IsRequired=true)]
            public string ServerUrl { get; set; }
			/// <summary>
			/// ServicesNumber is nullable and may be missing on read. It is stored apart from
			/// ResultSet2, and nothing here checks that it equals the number of service rows with
			/// the same ServerID.
			/// </summary>
			[DataMember(Order=4, IsRequired=false)]
            public int? ServicesNumber { get; set; }
			[DataMember(Order=5, IsRequired=true)]
            public string Comments { get; set; }
			[DataMember(Order=6, IsRequired=false)]
            public int? PrimaryGroupID { get; set; }
			/// <summary>
			/// ADEnabled is a nullable bool, so a summary row can hold true, false, or null when
			/// the value is not supplied.
			/// </summary>
			[DataMember(Order=7, IsRequired=false)]
            public bool? ADEnabled { get; set; }
        }

        [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel2
        {
			/// <summary>
			/// ServerID is the member this row shares with ResultSetModel1. ServiceID and
			/// ProviderID are required ints that are 0 on a new instance.
			/// </summary>
			[DataMember(Order=1, IsRequired=true)]
            public int ServiceID { get; set; }
			[DataMember(Order=2, IsRequired=true)]
            public int ServerID { get; set; }
			[DataMember(Order=3, IsRequired=true)]
            public int ProviderID { get; set; }
			[DataMember(Order=4, IsRequired=true)]
            public string ServiceName { get; set; }
			[DataMember(Order=5, IsRequired=true)]
            public string Comments { get; set; }
        }
        #endregion
    }
    #endregion
}
