using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer.WebServices
{
[DesignerCategory("")]
[TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
[ToolboxItem(false)]
[RoutePrefix("esComments")]
[DebuggerStepThrough]
[GeneratedCode("TalleRex", "2.0.0.2586")]
public class esCommentsController : ApiController
{
    private TalleRex.EnterpriseServer.esComments _service = new TalleRex.EnterpriseServer.esComments();

    [Route("GetComments/{userId}/{itemTypeId}/{itemId}")]
    [HttpGet]
    [MethodAccess("Note", RoleAccessType.User)]
	public DataSet GetComments(int userId, string itemTypeId, int itemId)
	{
        return _service.GetComments(userId, itemTypeId, itemId);
	}

    [FromBody]
    public class AddCommentArgs
    {
        public string itemTypeId { get; set; }
        public int itemId;
        public string commentText { get; set; }
        public int severityId;
    }

    [Route("AddComment")]
    [HttpPost]
    [MethodAccess("Note", RoleAccessType.Reseller)]
	public int AddComment([FromBody]AddCommentArgs body)
	{
        return _service.AddComment(body.itemTypeId, body.itemId, body.commentText, body.severityId);
	}

    [Route("DeleteComment/{commentId}")]
    [HttpDelete]
    [MethodAccess("Note", RoleAccessType.Admin)]
	public int DeleteComment(int commentId)
	{
        return _service.DeleteComment(commentId);
	}}
}
