// The readers and writers that TalleRex.Core.Web's Xml hands out when the stream under them must close with them. Each passes every call to the reader or writer it wraps, Close included.
using System.Xml;

namespace TalleRex.Core.Web
{
    public class XmlClosingReader : XmlDictionaryReader
    {
        readonly XmlDictionaryReader inner;

        public XmlClosingReader(XmlDictionaryReader inner)
        {
            this.inner = inner;
        }

        public override int AttributeCount => inner.AttributeCount;
        public override string BaseURI => inner.BaseURI;
        public override int Depth => inner.Depth;
        public override bool EOF => inner.EOF;
        public override bool IsEmptyElement => inner.IsEmptyElement;
        public override string LocalName => inner.LocalName;
        public override string NamespaceURI => inner.NamespaceURI;
        public override XmlNameTable NameTable => inner.NameTable;
        public override XmlNodeType NodeType => inner.NodeType;
        public override string Prefix => inner.Prefix;
        public override ReadState ReadState => inner.ReadState;
        public override string Value => inner.Value;
        public override string GetAttribute(int i) => inner.GetAttribute(i);
        public override string GetAttribute(string name) => inner.GetAttribute(name);
        public override string GetAttribute(string name, string namespaceURI) => inner.GetAttribute(name, namespaceURI);
        public override string LookupNamespace(string prefix) => inner.LookupNamespace(prefix);
        public override bool MoveToAttribute(string name) => inner.MoveToAttribute(name);
        public override bool MoveToAttribute(string name, string ns) => inner.MoveToAttribute(name, ns);
        public override bool MoveToElement() => inner.MoveToElement();
        public override bool MoveToFirstAttribute() => inner.MoveToFirstAttribute();
        public override bool MoveToNextAttribute() => inner.MoveToNextAttribute();
        public override bool Read() => inner.Read();
        public override bool ReadAttributeValue() => inner.ReadAttributeValue();
        public override void ResolveEntity() => inner.ResolveEntity();
        public override void Close() => inner.Close();
    }

    public class XmlClosingWriter : XmlDictionaryWriter
    {
        readonly XmlWriter inner;

        public XmlClosingWriter(XmlWriter inner)
        {
            this.inner = inner;
        }

        public override WriteState WriteState => inner.WriteState;
        public override void Flush() => inner.Flush();
        public override string LookupPrefix(string ns) => inner.LookupPrefix(ns);
        public override void WriteBase64(byte[] buffer, int index, int count) => inner.WriteBase64(buffer, index, count);
        public override void WriteCData(string text) => inner.WriteCData(text);
        public override void WriteCharEntity(char ch) => inner.WriteCharEntity(ch);
        public override void WriteChars(char[] buffer, int index, int count) => inner.WriteChars(buffer, index, count);
        public override void WriteComment(string text) => inner.WriteComment(text);
        public override void WriteDocType(string name, string pubid, string sysid, string subset) => inner.WriteDocType(name, pubid, sysid, subset);
        public override void WriteEndAttribute() => inner.WriteEndAttribute();
        public override void WriteEndDocument() => inner.WriteEndDocument();
        public override void WriteEndElement() => inner.WriteEndElement();
        public override void WriteEntityRef(string name) => inner.WriteEntityRef(name);
        public override void WriteFullEndElement() => inner.WriteFullEndElement();
        public override void WriteProcessingInstruction(string name, string text) => inner.WriteProcessingInstruction(name, text);
        public override void WriteRaw(char[] buffer, int index, int count) => inner.WriteRaw(buffer, index, count);
        public override void WriteRaw(string data) => inner.WriteRaw(data);
        public override void WriteStartAttribute(string prefix, string localName, string ns) => inner.WriteStartAttribute(prefix, localName, ns);
        public override void WriteStartDocument() => inner.WriteStartDocument();
        public override void WriteStartDocument(bool standalone) => inner.WriteStartDocument(standalone);
        public override void WriteStartElement(string prefix, string localName, string ns) => inner.WriteStartElement(prefix, localName, ns);
        public override void WriteString(string text) => inner.WriteString(text);
        public override void WriteSurrogateCharEntity(char lowChar, char highChar) => inner.WriteSurrogateCharEntity(lowChar, highChar);
        public override void WriteWhitespace(string ws) => inner.WriteWhitespace(ws);
        public override void Close() => inner.Close();
    }
}
