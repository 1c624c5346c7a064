using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>018's AddDomain with every column of its latest form (Migration4608); the new domain's id.</summary>
        int AddDomain(int actorId, DomainInfo domain);

        /// <summary>018's UpdateDomain with every column of its latest form (Migration4608).</summary>
        void UpdateDomain(int actorId, DomainInfo domain);
    }
}
