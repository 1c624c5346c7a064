/*
 * The same stack as BinaryHttpBinding, but over the HTTPS transport element. It keeps the
 * 2147483647-byte receive limit and has its own default name.
 */
using System.ServiceModel.Channels;

namespace TalleRex.Core.Web.WCF
{
    public class BinaryHttpsBinding : CustomBinding
    {
        public BinaryHttpsBinding()
            : base(new BindingElement[]
        {
            new BinaryMessageEncodingBindingElement(),
            new HttpsTransportBindingElement()
            {
                MaxReceivedMessageSize = 2147483647
            }
        })
        {
            Name = "binaryHttpsBinding";
        }
    }
}
