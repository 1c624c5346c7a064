using System.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>
        /// The notes of a customer (user) marked for use in AI decisions, as the actor may see them
        /// (procedure GetAIFlaggedNotesByUserId, Migration 4958).
        /// </summary>
        IDataReader GetAIFlaggedNotesByUserId(int actorId, int userId);
    }
}
