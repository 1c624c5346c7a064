using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>
        /// Every account of any organization whose UPN is the one given (UltiProController finds the HR manager by it).
        /// </summary>
        List<OrganizationUser> GetExchangeAccountsByUserPrincipalName(string userPrincipalName);
    }
}
