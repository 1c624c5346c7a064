/*
 * Minimal row that pairs an ItemTypeID with its DisplayName, and both must be present when the
 * data is read. A new instance holds 0 and null until the members are set.
 */
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.Data
{
	#region GetSearchableServiceItemTypesReturnModel
	/// <summary>
	/// There are no comments for GetSearchableServiceItemTypesReturnModel in the schema.
	/// </summary>
    [DataContract]
    [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetSearchableServiceItemTypesReturnModel
    {
		[DataMember(Order=1, IsRequired=true)]
        public int ItemTypeID { get; set; }
		[DataMember(Order=2, IsRequired=true)]
        public string DisplayName { get; set; }

        #region Constructors

        public GetSearchableServiceItemTypesReturnModel() { }
        #endregion
        #region Result Set classes
        #endregion
    }
    #endregion
}
