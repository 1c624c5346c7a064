/*
 * Serializes XML node content into an in-memory binary stream instead of XML text, so that an MD5
 * hash can be taken over it. Element names, text and other content go to the main stream m0. Each
 * attribute is buffered on its own, and the buffered attributes are sorted and appended when an
 * element ends. Comments, doctype, processing instructions and whitespace add no bytes. Hash and
 * HashData rewind m0 before reading it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace TalleRex.Core.Web
{
	public class XmlHashWriter : XmlWriter
	{
		/// <summary>
		/// m0 holds the bytes that are hashed; ma holds only the attribute currently being written.
		/// </summary>
		private MemoryStream m0 = new MemoryStream();
		private MemoryStream ma = new MemoryStream();
		/// <summary>
		/// Receives all output: it is w0 normally, and wa between WriteStartAttribute and
		/// WriteEndAttribute.
		/// </summary>
		private BinaryWriter w;
		private BinaryWriter wa;
		private BinaryWriter w0;
		private MD5 md5;
		private WriteState state;
		private List<byte[]> attributes = new List<byte[]>();

		public XmlHashWriter()
		{
			w0 = new BinaryWriter(m0, Encoding.UTF8);
			wa = new BinaryWriter(ma, Encoding.UTF8);
			w = w0;
			md5 = MD5.Create();
		}

		/// <summary>
		/// Orders by length first, then by the first differing byte; for example {1,2} sorts before
		/// {1,2,0}, and {1,3} sorts after {1,2}.
		/// </summary>
		private int Compare(byte[] a, byte[] b)
		{
			if (a.Length < b.Length)
			{
				return -1;
			}
			else if (a.Length > b.Length)
			{
				return 1;
			}

			int x = 0;
			for (; x < a.Length && a[x] == b[x]; x++)
			{

			}

			if (x == a.Length)
			{
				return 0;
			}
			else if (a[x] < b[x])
			{
				return -1;
			}
			return 1;
		}

		[System.Diagnostics.Conditional("DEBUG")]
		public void LogHash()
		{
			System.Diagnostics.Debugger.Log(1, "Hash", "#### Hash: " + this.HashString + "\r\n");
		}

		public string HashString
		{
			get
			{
				return Convert.ToBase64String(this.Hash);
			}
		}

		public byte[] Hash
		{
			get
			{
				// ComputeHash reads from the current position to the end, so the stream must be
				// rewound first.
				m0.Position = 0;
				return md5.ComputeHash(m0);
			}
		}

		public MemoryStream HashData
		{
			get
			{
				LogHash();
				m0.Position = 0;
				return m0;
			}
		}

		public override WriteState WriteState
		{
			get { return state; }
		}

		public override void Close()
		{
		}

		public override void Flush()
		{
		}

		public override string LookupPrefix(string ns)
		{
			return "";
		}

		public override void WriteBase64(byte[] buffer, int index, int count)
		{
			state = WriteState.Content;
			w.Write(buffer, index, count);
		}

		public override void WriteCData(string text)
		{
			state = WriteState.Content;
			w.Write(text ?? "");
		}

		public override void WriteCharEntity(char ch)
		{
			state = WriteState.Content;
			w.Write(ch);
		}

		public override void WriteChars(char[] buffer, int index, int count)
		{
			w.Write(buffer, index, count);
		}

		public override void WriteComment(string text)
		{
			state = WriteState.Content;
		}

		public override void WriteDocType(string name, string pubid, string sysid, string subset)
		{
			state = WriteState.Content;
		}

		public override void WriteEndAttribute()
		{
			state = WriteState.Attribute;
			// Saves the finished attribute's bytes and empties the buffer, so the next attribute
			// starts clean.
			attributes.Add(ma.ToArray());
			ma.SetLength(0);
			w = w0;
		}

		public override void WriteEndDocument()
		{
		}

		public override void WriteEndElement()
		{
			w = w0;
			// Sorting puts every pending attribute in a fixed byte order, so the order they were
			// written in does not change the output.
			attributes.Sort(Compare);
			foreach (var a in attributes)
			{
				w.Write(a);
			}
			attributes.Clear();
			state = WriteState.Element;
		}

		public override void WriteEntityRef(string name)
		{
			w.Write(name ?? "");
		}

		public override void WriteFullEndElement()
		{
			WriteEndElement();
		}

		public override void WriteProcessingInstruction(string name, string text)
		{
		}

		public override void WriteQualifiedName(string localName, string ns)
		{
			w.Write(localName ?? "");
			w.Write(ns ?? "");
		}

		public override void WriteRaw(string data)
		{
			w.Write(data ?? "");
		}

		public override void WriteRaw(char[] buffer, int index, int count)
		{
			w.Write(buffer, index, count);
		}

		public override void WriteStartAttribute(string prefix, string localName, string ns)
		{
			state = WriteState.Attribute;
			// BinaryWriter writes each string with a length prefix, so adjacent names cannot run
			// together into the same bytes.
			w = wa;
			ma.SetLength(0);
			w.Write(prefix ?? "");
			w.Write(localName ?? "");
			w.Write(ns ?? "");
		}

		public override void WriteStartDocument()
		{
		}

		public override void WriteStartDocument(bool standalone)
		{
		}

		public override void WriteStartElement(string prefix, string localName, string ns)
		{
			state = WriteState.Element;
			w.Write(prefix ?? "");
			w.Write(localName ?? "");
			w.Write(ns ?? "");
		}

		public override void WriteString(string text)
		{
			w.Write(text ?? "");
		}

		public override void WriteSurrogateCharEntity(char lowChar, char highChar)
		{
			w.Write(lowChar);
			w.Write(highChar);
		}

		/// <summary>
		/// Whitespace is dropped, so formatting-only differences leave the hash unchanged.
		/// </summary>
		public override void WriteWhitespace(string ws)
		{
		}
	}
}
