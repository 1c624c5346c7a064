using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial class DataProvider
    {
        // The GetExchangeAccountByUserPrincipalName procedure with ItemId 0 (any organization), each row an account.
        public List<OrganizationUser> GetExchangeAccountsByUserPrincipalName(string userPrincipalName)
        {
            using var reader = GetExchangeAccountByUserPrincipalName(userPrincipalName, 0);
            return ObjectUtils.CreateListFromDataReader<OrganizationUser>(reader);
        }
    }
}
