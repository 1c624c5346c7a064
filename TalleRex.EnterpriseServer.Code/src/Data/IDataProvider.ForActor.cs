using System.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>The organizations (service items of type 29) in the actor's user tree; a peer works for its owner (Migration 4958).</summary>
        DataSet GetAllOrganizationsForActor(int actorId);

        /// <summary>The exchange account of that id, only when the actor has rights on its package (Migration 4958).</summary>
        IDataReader GetExchangeAccountByIdForActor(int actorId, int id);
    }
}
