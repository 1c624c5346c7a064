/*
 * Declares a comment read as a DataSet by user and item, plus adding and deleting comments, each
 * returning an int.
 */
using System.Data;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Code.Comments
{
    public interface ICommentsController : IController
	{
		DataSet GetComments(int userId, string itemTypeId, int itemId);

		int AddComment(string itemTypeId, int itemId, string commentText, int severityId);
		
		int DeleteComment(int commentId);
	}
}
