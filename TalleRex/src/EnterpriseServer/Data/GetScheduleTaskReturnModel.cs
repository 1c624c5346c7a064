/*
 * Carries one row with a TaskID, a TaskType and a RoleID as a data contract. All three members
 * must be present when the data is read, and RoleID is 0 on a new instance until it is set.
 */
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.Data
{
	#region GetScheduleTaskReturnModel
	/// <summary>
	/// There are no comments for GetScheduleTaskReturnModel in the schema.
	/// </summary>
    [DataContract]
    [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetScheduleTaskReturnModel
    {
		[DataMember(Order=1, IsRequired=true)]
        public string TaskID { get; set; }
		[DataMember(Order=2, IsRequired=true)]
        public string TaskType { get; set; }
		[DataMember(Order=3, IsRequired=true)]
        public int RoleID { get; set; }

        #region Constructors

        public GetScheduleTaskReturnModel() { }
        #endregion
        #region Result Set classes
        #endregion
    }
    #endregion
}
