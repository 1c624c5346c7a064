using System.Data;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer.Code.Comments
{
    /// <summary>
    /// Comments through the data provider's comment procedures, on behalf of the signed-in user
    /// (the actor). Add and delete return 0.
    /// </summary>
    public class CommentsController : ICommentsController
    {
        private readonly IDataProvider _dataProvider;
        private readonly SecurityContext _securityContext;

        public CommentsController(IDataProvider dataProvider, SecurityContext securityContext)
        {
            _dataProvider = dataProvider;
            _securityContext = securityContext;
        }

        public DataSet GetComments(int userId, string itemTypeId, int itemId)
            => _dataProvider.GetComments(_securityContext.User.UserId, userId, itemTypeId, itemId);

        public int AddComment(string itemTypeId, int itemId, string commentText, int severityId)
        {
            _dataProvider.AddComment(_securityContext.User.UserId, itemTypeId, itemId, commentText, severityId);
            return 0;
        }

        public int DeleteComment(int commentId)
        {
            _dataProvider.DeleteComment(_securityContext.User.UserId, commentId);
            return 0;
        }
    }
}
