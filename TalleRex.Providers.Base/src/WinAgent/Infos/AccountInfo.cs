/*
 * A data contract whose only member is a full-name string.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Infos
{
    [DataContract]
    [AutoDataContract]
    public class AccountInfo
    {
        [DataMember]
        public string FullName { get; set; }
    }
}
