/*
 * Holds two result sets for a list of schedules. ResultSet1 rows combine schedule settings with
 * task and user details, and ResultSet2 rows hold parameter values for each schedule. The two
 * lists are linked only by ScheduleID, which both row types carry. The schedule row here adds
 * TaskType, RoleID, LastResult and user fields and drops HistoriesNumber compared with
 * GetScheduleReturnModel. Its shared members also sit at different Order numbers.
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
	#region GetSchedulesReturnModel
	/// <summary>
	/// There are no comments for GetSchedulesReturnModel in the schema.
	/// </summary>
    [DataContract]
    [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetSchedulesReturnModel
    {
		/// <summary>
		/// The constructor creates neither list, so both fields are null until a caller assigns
		/// them.
		/// </summary>
		[DataMember(Order=1, IsRequired=true)]
        public List<ResultSetModel1> ResultSet1;
		[DataMember(Order=2, IsRequired=true)]
        public List<ResultSetModel2> ResultSet2;

        #region Constructors

        public GetSchedulesReturnModel() { }
        #endregion
        #region Result Set classes

        [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel1
        {
			[DataMember(Order=1, IsRequired=true)]
            public int ScheduleID { get; set; }
			[DataMember(Order=2, IsRequired=true)]
            public string TaskID { get; set; }
			[DataMember(Order=3, IsRequired=true)]
            public string TaskType { get; set; }
			/// <summary>
			/// RoleID and RoleID1, at Order 24, are separate required ints. Both start at 0, and
			/// nothing in this class keeps them equal.
			/// </summary>
			[DataMember(Order=4, IsRequired=true)]
            public int RoleID { get; set; }
			[DataMember(Order=5, IsRequired=false)]
            public int? PackageID { get; set; }
			[DataMember(Order=6, IsRequired=true)]
            public string ScheduleName { get; set; }
			[DataMember(Order=7, IsRequired=true)]
            public string ScheduleTypeID { get; set; }
			[DataMember(Order=8, IsRequired=false)]
            public int? Interval { get; set; }
			[DataMember(Order=9, IsRequired=false)]
            public DateTime? FromTime { get; set; }
			[DataMember(Order=10, IsRequired=false)]
            public DateTime? ToTime { get; set; }
			[DataMember(Order=11, IsRequired=false)]
            public DateTime? StartTime { get; set; }
			[DataMember(Order=12, IsRequired=false)]
            public DateTime? LastRun { get; set; }
			[DataMember(Order=13, IsRequired=false)]
            public DateTime? NextRun { get; set; }
			[DataMember(Order=14, IsRequired=true)]
            public bool Enabled { get; set; }
			/// <summary>
			/// StatusID is Order 15 here but Order 17 in GetScheduleReturnModel.ResultSetModel1.
			/// Code that copies between the two row types must match members by name, not by
			/// position.
			/// </summary>
			[DataMember(Order=15, IsRequired=false)]
            public int? StatusID { get; set; }
			[DataMember(Order=16, IsRequired=true)]
            public string PriorityID { get; set; }
			[DataMember(Order=17, IsRequired=false)]
            public int? MaxExecutionTime { get; set; }
			[DataMember(Order=18, IsRequired=false)]
            public int? WeekMonthDay { get; set; }
			/// <summary>
			/// LastResult is nullable, so a row with no stored result can hold null instead of 0.
			/// </summary>
			[DataMember(Order=19, IsRequired=false)]
            public int? LastResult { get; set; }
			/// <summary>
			/// The user columns from Username to Email are all required strings, so incoming data
			/// that lacks any of them fails to deserialize.
			/// </summary>
			[DataMember(Order=20, IsRequired=true)]
            public string Username { get; set; }
			[DataMember(Order=21, IsRequired=true)]
            public string FirstName { get; set; }
			[DataMember(Order=22, IsRequired=true)]
            public string LastName { get; set; }
			[DataMember(Order=23, IsRequired=true)]
            public string FullName { get; set; }
			[DataMember(Order=24, IsRequired=true)]
            public int RoleID1 { get; set; }
			[DataMember(Order=25, IsRequired=true)]
            public string Email { get; set; }
        }

        [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel2
        {
			/// <summary>
			/// Has the same members and Order numbers as GetScheduleReturnModel.ResultSetModel3.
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
