/*
 * One row of three required integer identifiers: the row's own Id, a DomainId and a RouteId. All
 * three are value types, so a new instance holds 0 in each, and that cannot be told apart from a
 * real 0 read from data.
 */
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.Data
{
	#region GetSenderBasedRoutingForDomainReturnModel
	/// <summary>
	/// There are no comments for GetSenderBasedRoutingForDomainReturnModel in the schema.
	/// </summary>
    [DataContract]
    [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetSenderBasedRoutingForDomainReturnModel
    {
		[DataMember(Order=1, IsRequired=true)]
        public int Id { get; set; }
		[DataMember(Order=2, IsRequired=true)]
        public int DomainId { get; set; }
		[DataMember(Order=3, IsRequired=true)]
        public int RouteId { get; set; }

        #region Constructors

        public GetSenderBasedRoutingForDomainReturnModel() { }
        #endregion
        #region Result Set classes
        #endregion
    }
    #endregion
}
