/*
 * Creates XML readers and writers over message streams, either binary or UTF-8 text, routed
 * through SoapLogger when logging is enabled. It also holds the shared writer settings and reader
 * quotas.
 */
using System.IO;
using System.Text;
using System.Xml;
using System;

namespace TalleRex.Core.Web
{
	public class Xml
	{
		/// <summary>
		/// Compact output: no indentation, no newlines and no XML declaration.
		/// </summary>
		private static XmlWriterSettings WriterSettings = new XmlWriterSettings {
			CloseOutput = false,
			ConformanceLevel = ConformanceLevel.Document,
			Encoding = Encoding.UTF8,
			Indent = false,
			IndentChars = "",
			NamespaceHandling = NamespaceHandling.OmitDuplicates,
			NewLineChars = "",
			NewLineHandling = NewLineHandling.None,
			NewLineOnAttributes = false,
			OmitXmlDeclaration = true
		};

		/// <summary>
		/// Readable log output with tab indentation and CRLF line breaks; CloseOutput closes the
		/// underlying stream together with the writer.
		/// </summary>
		public static XmlWriterSettings LoggerSettings = new XmlWriterSettings {
			CloseOutput = true,
			ConformanceLevel = ConformanceLevel.Document,
			Encoding = Encoding.UTF8,
			Indent = true,
			IndentChars = "\t",
			NamespaceHandling = NamespaceHandling.OmitDuplicates,
			NewLineChars = "\r\n",
			NewLineHandling = NewLineHandling.Entitize,
			NewLineOnAttributes = false,
			OmitXmlDeclaration = true
		};

		/// <summary>
		/// Every limit is Int32.MaxValue, so readers accept messages of any size and depth.
		/// </summary>
		public static XmlDictionaryReaderQuotas Quotas = new XmlDictionaryReaderQuotas {
			MaxArrayLength = Int32.MaxValue,
			MaxBytesPerRead = Int32.MaxValue,
			MaxDepth = Int32.MaxValue,
			MaxNameTableCharCount = Int32.MaxValue,
			MaxStringContentLength = Int32.MaxValue
		};

		public static XmlDictionaryReader Reader(Stream source, Hosts host, bool encrypt, bool binary, bool ownsStream = false)
		{
			Stream reader = source;

			if (SoapLogger.Enabled)
				reader = new SoapLogger(reader, binary, host, reader != source || ownsStream);

			XmlDictionaryReader xr;

			if (binary)
				xr = XmlDictionaryReader.CreateBinaryReader(reader, null, Quotas, null, R => { });
			else
				xr = XmlDictionaryReader.CreateTextReader(reader, Encoding.UTF8, Quotas, R => { });

			// reader differs from source only when SoapLogger wrapped it, so the closing wrapper
			// is added only for a logged or owned stream.
			if (reader != source || ownsStream)
				xr = new XmlClosingReader(xr);

			return xr;
		}

		public static XmlWriter Writer(Stream source, Hosts host, bool encrypt, bool binary, bool ownsStream = false)
		{
			// writer is always a new StreamWrapper, so the comparisons with source below are
			// always true: the XML writer always owns its stream and is always wrapped in
			// XmlClosingWriter.
			var writer = new StreamWrapper(source, ownsStream);

			if (SoapLogger.Enabled)
				writer = new SoapLogger(writer, binary, host, writer != source || ownsStream);

			XmlDictionaryWriter xw;

			if (binary)
				xw = XmlDictionaryWriter.CreateBinaryWriter(writer, null, null, writer != source || ownsStream);
			else
				xw = XmlDictionaryWriter.CreateTextWriter(writer, Encoding.UTF8, writer != source || ownsStream);

			if (writer != source || ownsStream)
				xw = new XmlClosingWriter(xw);

			return xw;
		}
	}
}
