/*
 * Mail template model with a result text, a customer and a list of per-user log lines. The
 * constructor creates the list empty, and the list is marked for a foreach with the variable name
 * "Record".
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class UsersLogInfoLetter : StatementModel
{
    public UsersLogInfoLetter()
    {
        UsersLogInfo = new List<UserLogInfo>();
    }

    public string Result { get; set; }
    public UserInfo Customer { get; set; }

    [ForeachStatement(Variable = "Record")]
    public List<UserLogInfo> UsersLogInfo { get; set; }

    public class UserLogInfo
    {
        public string UserPrincipalName { get; set; }

        public string Text { get; set; }
    }
}
