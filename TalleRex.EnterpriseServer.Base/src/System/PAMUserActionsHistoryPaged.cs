using System;

namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// One page of the actions taken on users' privileged access (GetPAMAccessUserActionsHistoryPaged): the number of
    /// all that match, and the page.
    /// </summary>
    public class PAMUserActionsHistoryPaged
    {
        public int Count { get; set; }
        public PAMUserActionHistoryItem[] Items { get; set; }
    }

    /// <summary>A row of PrivilegedAccessManagementRequestHistory: what was done to whose shadow group, by whom.</summary>
    public class PAMUserActionHistoryItem
    {
        public int Id { get; set; }
        public int AccessUserId { get; set; }
        public int GroupId { get; set; }
        public string ShadowGroup { get; set; }
        public string ShadowGroupDisplayName { get; set; }
        public string Comments { get; set; }
        public PrivilegedAccessManagementRequestHistoryActionEnum ActionId { get; set; }
        public int CreatedBy { get; set; }
        public string CreatedByFullName { get; set; }
        public DateTime CreatedDate { get; set; }
        public string AccessUserUsername { get; set; }
        public string AccessUserEmail { get; set; }
        public string AccessUserPAMIdentity { get; set; }
    }
}
