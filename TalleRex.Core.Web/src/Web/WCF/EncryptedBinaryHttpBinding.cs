/*
 * A custom binding with the same two elements as BinaryHttpBinding: binary message encoding over
 * plain HTTP, with a receive limit of 2147483647 bytes. Only the default Name sets it apart.
 */
using System.ServiceModel.Channels;

namespace TalleRex.Core.Web.WCF
{
    public class EncryptedBinaryHttpBinding : CustomBinding
    {
        public EncryptedBinaryHttpBinding()
            : base(new BindingElement[]
        {
            new BinaryMessageEncodingBindingElement(),
            new HttpTransportBindingElement()
            {
                MaxReceivedMessageSize = 2147483647
            }
        })
        {
            Name = "encryptedBinaryHttpBinding";
        }
    }
}
