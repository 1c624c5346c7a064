/*
 * Has the same members and Order numbers as GetScheduleTaskReturnModel. The two are separate
 * types, so one cannot be used where the other is expected without copying the members across.
 */
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.Data
{
	#region GetScheduleTasksReturnModel
	/// <summary>
	/// There are no comments for GetScheduleTasksReturnModel in the schema.
	/// </summary>
    [DataContract]
    [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetScheduleTasksReturnModel
    {
		[DataMember(Order=1, IsRequired=true)]
        public string TaskID { get; set; }
		[DataMember(Order=2, IsRequired=true)]
        public string TaskType { get; set; }
		[DataMember(Order=3, IsRequired=true)]
        public int RoleID { get; set; }

        #region Constructors

        public GetScheduleTasksReturnModel() { }
        #endregion
        #region Result Set classes
        #endregion
    }
    #endregion
}
