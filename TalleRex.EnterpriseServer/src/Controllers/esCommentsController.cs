/*
 * Exposes reading, adding and deleting comments as POST actions routed by controller and action
 * name. Each action passes its arguments straight to the injected ICommentsController and returns
 * that result unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Code.Comments;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// [Authorize] applies to all three actions, and each one also pairs PeerPerm.CommentsView with its
/// own level: View to read, Execute to add and Full to delete.
/// </summary>
[Authorize]
[Route("[controller]/[action]")]
public class esCommentsController : ControllerBase
{
	private readonly ICommentsController _commentsController;

	public esCommentsController(ICommentsController commentsController)
	{
		_commentsController = commentsController;
	}

	[HttpPost]
	[Access(PeerPerm.CommentsView, RoleAccessType.View)]
	[AiExposed("Get PSA ticket comments. Params: userId (int, required, auto-injected inside tooling), itemTypeId (string, required: 'c2m' for connection > org → managed service, 'c2me' for connection → environment, 'c2mt' for connection → tenancy), itemId (int, required).")]
	public System.Data.DataSet GetComments([UserId] int userId, string itemTypeId, int itemId)
	{
		// Only this action takes a [UserId] parameter. itemTypeId is forwarded as given, and the
		// AiExposed text lists three accepted codes.
		return _commentsController.GetComments(userId, itemTypeId, itemId);
	}

	[HttpPost]
	[Access(PeerPerm.CommentsView, RoleAccessType.Execute)]
	public int AddComment(string itemTypeId, int itemId, string commentText, int severityId)
	{
		return _commentsController.AddComment(itemTypeId, itemId, commentText, severityId);
	}

	[HttpPost]
	[Access(PeerPerm.CommentsView, RoleAccessType.Full)]
	public int DeleteComment(int commentId)
	{
		return _commentsController.DeleteComment(commentId);
	}
}
