/*
 * Mail model that lists inactive FTP accounts with their creation date, last logon and customer as
 * text, plus the day limit before deactivation, also kept as a string.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class FtpInactivityReportLetter : StatementModel
    {
        public List<FtpInfo> FtpAccounts { get; set; }
        public string MaxDaysUntilDeactivation { get; set; }
    }

    public class FtpInfo
    {
        public string Name { get; set; }
        public string CreatedDate { get; set; }
        public string LastLogon { get; set; }
        public string Customer { get; set; }
    }
}
#pragma warning restore 1591
