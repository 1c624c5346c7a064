/*
 * A remote AD user from a device with its mapped account, plus a paged set of such users.
 * IsImported is an int, and Count is stored apart from Items, so it can differ from the array
 * length.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd
{
    [Serializable]
    public class RemoteAdUser
    {
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public string DisplayName { get; set; }
        public string UserPrincipalName { get; set; }
        public string MappedAccount { get; set; }
        public int MappedAccountId { get; set; }
        public int IsImported { get; set; }
        public string Info { get; set; }
    }

    public class RemoteAdUsersPaged
    {
        public RemoteAdUser[] Items { get; set; }
        public int Count { get; set; }
    }
}
