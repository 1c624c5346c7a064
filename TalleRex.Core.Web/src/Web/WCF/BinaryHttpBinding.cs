/*
 * A custom binding that stacks binary message encoding over plain HTTP transport and accepts
 * incoming messages of up to 2147483647 bytes (int.MaxValue).
 */
using System.ServiceModel.Channels;

namespace TalleRex.Core.Web.WCF
{
    public class BinaryHttpBinding : CustomBinding
    {
        public BinaryHttpBinding()
            : base(new BindingElement[]
        {
            new BinaryMessageEncodingBindingElement(),
            new HttpTransportBindingElement()
            {
                MaxReceivedMessageSize = 2147483647
            }
        })
        {
            Name = "binaryHttpBinding";
        }
    }
}
