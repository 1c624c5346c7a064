/*
 * Reports an executed command by its CommandId, together with a login, a password, a device GUID
 * and an API key, all five as DataMembers.
 */
namespace TalleRex.Providers.WinAgent.Commands
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    [AutoDataContract]
    public class CommandExecutedCommand
    {
        [DataMember]
        public string Login { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public Guid DeviceGuid { get; set; }

        [DataMember]
        public string ApiKey { get; set; }

        [DataMember]
        public int CommandId { get; set; }
    }
}
