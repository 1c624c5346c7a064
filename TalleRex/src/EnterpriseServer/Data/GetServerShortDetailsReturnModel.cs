/*
 * Reduced server row without the URL, password or directory members. It keeps the ID, name,
 * comments, VirtualServer flag and InstantDomainAlias, all required on read. Its Order numbers run
 * from 1 to 5, so Comments is Order 3 here but Order 5 in the fuller server models.
 */
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.Data
{
	#region GetServerShortDetailsReturnModel
	/// <summary>
	/// There are no comments for GetServerShortDetailsReturnModel in the schema.
	/// </summary>
    [DataContract]
    [ GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetServerShortDetailsReturnModel
    {
		[DataMember(Order=1, IsRequired=true)]
        public int ServerID { get; set; }
		[DataMember(Order=2, IsRequired=true)]
        public string ServerName { get; set; }
		[DataMember(Order=3, IsRequired=true)]
        public string Comments { get; set; }
		[DataMember(Order=4, IsRequired=true)]
        public bool VirtualServer { get; set; }
		[DataMember(Order=5, IsRequired=true)]
        public string InstantDomainAlias { get; set; }

        #region Constructors

        public GetServerShortDetailsReturnModel() { }
        #endregion
        #region Result Set classes
        #endregion
    }
    #endregion
}
