/*
 * A custom binding whose elements match BinaryHttpBinding: binary encoding over plain HTTP with a
 * 2147483647-byte receive limit. Only its default Name is different.
 */
using System.ServiceModel.Channels;

namespace TalleRex.Core.Web.WCF
{
    public class EncryptedBasicHttpBinding : CustomBinding
    {
        public EncryptedBasicHttpBinding()
            : base(new BindingElement[]
        {
            new BinaryMessageEncodingBindingElement(),
            new HttpTransportBindingElement()
            {
                MaxReceivedMessageSize = 2147483647
            }
        })
        {
            Name = "encryptedBasicHttpBinding";
        }
    }
}
