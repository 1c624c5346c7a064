/*
 * Holds the output of a schedule lookup as three lists of row objects, one list per result set, in
 * a form the DataContractSerializer can write and read. ResultSet1 rows carry schedule settings
 * and run times. ResultSet2 rows pair a TaskID with a type and a role. ResultSet3 rows hold named
 * parameter values for a ScheduleID. The classes only carry data, and nothing here fills the lists
 * or checks that rows in one list match rows in another.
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
	#region GetScheduleReturnModel
	/// <summary>
	/// There are no comments for GetScheduleReturnModel in the schema.
	/// </summary>
    [DataContract]
    [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetScheduleReturnModel
    {
		/// <summary>
		/// ResultSet1 through ResultSet3 are public fields, not properties. The constructor does
		/// not create them, so each stays null until a caller assigns a list.
		/// </summary>
		[DataMember(Order=1, IsRequired=true)]
        public List<ResultSetModel1> ResultSet1;
		[DataMember(Order=2, IsRequired=true)]
        public List<ResultSetModel2> ResultSet2;
		/// <summary>
		/// Rows here link back to ResultSet1 only through ScheduleID, the one member both row types
		/// share.
		/// </summary>
		[DataMember(Order=3, IsRequired=true)]
        public List<ResultSetModel3> ResultSet3;

        #region Constructors

        public GetScheduleReturnModel() { }
        #endregion
        #region Result Set classes

        [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel1
        {
			/// <summary>
			/// The serializer writes members in ascending Order, so changing a number here changes
			/// the serialized layout that any reader expects.
			/// </summary>
			[DataMember(Order=1, IsRequired=true)]
            public int ScheduleID { get; set; }
			[DataMember(Order=2, IsRequired=true)]
            public string TaskID { get; set; }
			/// <summary>
			/// IsRequired=false goes with the nullable types, so these members may be missing from
			/// incoming data. A member marked IsRequired=true must be present, or deserialization
			/// fails.
			/// </summary>
			[DataMember(Order=3, IsRequired=false)]
            public int? PackageID { get; set; }
			[DataMember(Order=4, IsRequired=true)]
            public string ScheduleName { get; set; }
			[DataMember(Order=5, IsRequired=true)]
            public string ScheduleTypeID { get; set; }
			[DataMember(Order=6, IsRequired=false)]
            public int? Interval { get; set; }
			[DataMember(Order=7, IsRequired=false)]
            public DateTime? FromTime { get; set; }
			[DataMember(Order=8, IsRequired=false)]
            public DateTime? ToTime { get; set; }
			[DataMember(Order=9, IsRequired=false)]
            public DateTime? StartTime { get; set; }
			[DataMember(Order=10, IsRequired=false)]
            public DateTime? LastRun { get; set; }
			[DataMember(Order=11, IsRequired=false)]
            public DateTime? NextRun { get; set; }
			/// <summary>
			/// Enabled is a plain bool, so it is false on a new instance until it is set or read.
			/// </summary>
			[DataMember(Order=12, IsRequired=true)]
            public bool Enabled { get; set; }
			[DataMember(Order=13, IsRequired=false)]
            public int? HistoriesNumber { get; set; }
			[DataMember(Order=14, IsRequired=true)]
            public string PriorityID { get; set; }
			[DataMember(Order=15, IsRequired=false)]
            public int? MaxExecutionTime { get; set; }
			[DataMember(Order=16, IsRequired=false)]
            public int? WeekMonthDay { get; set; }
			[DataMember(Order=17, IsRequired=false)]
            public int? StatusID { get; set; }
        }

        /// <summary>
        /// Has the same three members and Order numbers as GetScheduleTaskReturnModel, but it is a
        /// separate nested type.
        /// </summary>
        [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel2
        {
			[DataMember(Order=1, IsRequired=true)]
            public string TaskID { get; set; }
			[DataMember(Order=2, IsRequired=true)]
            public string TaskType { get; set; }
			[DataMember(Order=3, IsRequired=true)]
            public int RoleID { get; set; }
        }

        [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel3
        {
			/// <summary>
			/// Several parameter rows may carry the same ScheduleID. ParameterValue is a string
			/// whatever DataTypeID names.
			/// </summary>
			[DataMember(Order=1, IsRequired=true)]
            public int ScheduleID { get; set; }
			[DataMember(Order=2, IsRequired=true)]
            public string ParameterID { get; set; }
			[DataMember(Order=3, IsRequired=true)]
            public string DataTypeID { get; set; }
			[DataMember(Order=4, IsRequired=true)]
            public string ParameterValue { get; set; }
        }
        #endregion
    }
    #endregion
}
