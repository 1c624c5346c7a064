/*
 * Server record with the same members and Order numbers as GetServerReturnModel, including the
 * nullable ADEnabled flag. Only PrimaryGroupID and ADEnabled may be missing from incoming data,
 * and every other member is required.
 */
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.Data
{
	#region GetServerInternalReturnModel
	/// <summary>
	/// There are no comments for GetServerInternalReturnModel in the schema.
	/// </summary>
    [DataContract]
    [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetServerInternalReturnModel
    {
		[DataMember(Order=1, IsRequired=true)]
        public int ServerID { get; set; }
		[DataMember(Order=2, IsRequired=true)]
        public string ServerName { get; set; }
		[DataMember(Order=3, IsRequired=true)]
        public string ServerUrl { get; set; }
		/// <summary>
		/// Password is serialized as an ordinary string member, like ADPassword further down.
		/// </summary>
		[DataMember(Order=4, IsRequired=true)]
        public string Password { get; set; }
		[DataMember(Order=5, IsRequired=true)]
        public string Comments { get; set; }
		[DataMember(Order=6, IsRequired=true)]
        public bool VirtualServer { get; set; }
		[DataMember(Order=7, IsRequired=true)]
        public string InstantDomainAlias { get; set; }
		[DataMember(Order=8, IsRequired=false)]
        public int? PrimaryGroupID { get; set; }
		/// <summary>
		/// ADEnabled is a nullable bool with three states: true, false, or null when the value is
		/// not supplied.
		/// </summary>
		[DataMember(Order=9, IsRequired=false)]
        public bool? ADEnabled { get; set; }
		[DataMember(Order=10, IsRequired=true)]
        public string ADRootDomain { get; set; }
		[DataMember(Order=11, IsRequired=true)]
        public string ADUsername { get; set; }
		[DataMember(Order=12, IsRequired=true)]
        public string ADPassword { get; set; }
		[DataMember(Order=13, IsRequired=true)]
        public string ADAuthenticationType { get; set; }

        #region Constructors

        public GetServerInternalReturnModel() { }
        #endregion
        #region Result Set classes
        #endregion
    }
    #endregion
}
