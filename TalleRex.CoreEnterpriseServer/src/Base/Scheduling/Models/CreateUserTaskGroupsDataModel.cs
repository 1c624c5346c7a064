/*
 * One group to add the new user to, identified by name and typed by ExchangeAccountType. It is
 * marked serializable so it can travel inside the create-user model.
 */
using TalleRex.Core.Common.HostedSolution;
using System;

namespace TalleRex.CoreEnterpriseServer.Base.Scheduling.Models
{
    [Serializable]
    public class CreateUserTaskGroupsDataModel
    {
        public ExchangeAccountType AccountType { get; set; }
        public string GroupName { get; set; }
    }
}
