/*
 * Progress of a template push identified by a string PushId. It holds a state, Total and Done
 * counts, an error, a start time and a result object that starts empty.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles
{
    public class UserRoleTemplatePushStatus
    {
        public string PushId { get; set; }
        public UserRoleTemplatePushState State { get; set; }
        public int Total { get; set; }
        public int Done { get; set; }
        public string Error { get; set; }
        public DateTime Started { get; set; }
        public UserRoleTemplateApplyResult Result { get; set; } = new UserRoleTemplateApplyResult();
    }
}
