/*
 * Describes one configuration entry for a task as four strings: the owning TaskID, a
 * ConfigurationID, an Environment and a Description. Each member is IsRequired, so incoming data
 * that leaves out any of them fails to deserialize.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.Data
{
	#region GetScheduleTaskViewConfigurationsReturnModel
	/// <summary>
	/// There are no comments for GetScheduleTaskViewConfigurationsReturnModel in the schema.
	/// </summary>
    [DataContract]
    [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetScheduleTaskViewConfigurationsReturnModel
    {
		[DataMember(Order=1, IsRequired=true)]
        public string TaskID { get; set; }
		[DataMember(Order=2, IsRequired=true)]
        public string ConfigurationID { get; set; }
		[DataMember(Order=3, IsRequired=true)]
        public string Environment { get; set; }
		[DataMember(Order=4, IsRequired=true)]
        public string Description { get; set; }

        #region Constructors

        /// <summary>
        /// Sets nothing, so every string stays null until it is assigned or read.
        /// </summary>
        public GetScheduleTaskViewConfigurationsReturnModel() { }
        #endregion
        #region Result Set classes
        #endregion
    }
    #endregion
}
