/*
 * Names one group for a create-user task by account type and group name, serializable with its
 * parent model.
 */
using System;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.Scheduling.Models
{
    [Serializable]
    public class CreateUserTaskGroupsDataModel
    {
        public ExchangeAccountType AccountType { get; set; }
        public string GroupName { get; set; }
    }
}
