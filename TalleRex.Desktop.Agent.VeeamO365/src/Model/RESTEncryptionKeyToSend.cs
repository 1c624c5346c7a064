using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IEncryptionKeyApi.EncryptionKeyAddEncryptionKey sends.
    /// </summary>
    [DataContract]
    public class RESTEncryptionKeyToSend
    {
    }
}
