using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IEncryptionKeyApi.EncryptionKeyAddEncryptionKey answers with.
    /// </summary>
    [DataContract]
    public class RESTEncryptionKey
    {
    }
}
