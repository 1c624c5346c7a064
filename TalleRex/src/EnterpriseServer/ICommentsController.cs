/*
 * Declares comment storage for items keyed by an item type id and item id, with reads returned as
 * a DataSet.
 */
using System.Data;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// Summary description for CommentsController.
	/// </summary>
	public interface ICommentsController : IController
	{
        DataSet GetComments(int userId, string itemTypeId, int itemId);
		int AddComment(string itemTypeId, int itemId, string commentText, int severityId);
		int DeleteComment(int commentId);
	}
}
