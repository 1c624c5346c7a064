using System.Collections.Generic;
using System.IO;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.Managers
{
    public interface IReportsManager
    {
        List<PasswordResetStateExtended> GetPasswordsResetStateReportData();

        MemoryStream GetPasswordsResetStateReportExcelData(List<PasswordResetStateExtended> reportData);

        /// <summary>
        /// Users are handed to the userAction callback rather than returned as a list. cynedexUserId
        /// is passed as given.
        /// </summary>
        void ProcessUsersOfAllOrganizations(int cynedexUserId, System.Action<OrganizationUser> userAction);
    }
}
