/*
 * Declares password reset state reporting, enrichment of report rows for an organization, Excel
 * output and a per-user traversal of all organizations.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.Managers
{
    public interface IReportsManager
    {
        List<PasswordResetStateReportData> GetPasswordsResetStateReportData();

        void PopulateExtraReportData(Organization org, List<PasswordResetStateExtended> reportData);

        /// <summary>
        /// Returns a MemoryStream rather than a byte array.
        /// </summary>
        MemoryStream GetPasswordsResetStateReportExcelData(List<PasswordResetStateExtended> reportData);

        /// <summary>
        /// The callback receives OrganizationUser values and returns nothing, so a caller collects
        /// any results through its own captured state.
        /// </summary>
        void ProcessUsersOfAllOrganizations(int cynedexUserId, Action<OrganizationUser> userAction);
    }
}
