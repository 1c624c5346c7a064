/*
 * Writes a byte array as base64 text inside one Binary element. Passing true to the base marks the
 * writer as buffered, so the body can be written more than once.
 */
using System.ServiceModel.Channels;
using System.Xml;

namespace TalleRex.Core.Web.WCF
{
    public class RawBodyWriter : BodyWriter
    {
        private byte[] content;

        public RawBodyWriter(byte[] content) : base(true)
        {
            this.content = content;
        }

        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            writer.WriteStartElement("Binary");
            writer.WriteBase64(content, 0, content.Length);
            writer.WriteEndElement();
        }
    }
}
