/*
 * Captures SOAP messages passing through a wrapped stream and logs them, reformatted as XML under
 * a header, to a file and to debugger output. The first Mode assignment swaps the base stream for
 * an in-memory buffer. Close either copies that buffer to the real stream and logs it later, or
 * logs the real stream directly. All output goes through the static Log(string), which the
 * SoapLogging setting turns on or off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using TalleRex.Core;
using System.Xml;
using System.IO;
using System.Globalization;

namespace TalleRex.Core.Web {
  public class SoapLogger : StreamWrapper {

    private Stream M;
    private Hosts? Host;
    private bool Binary;
    public static string LastLog;
    private StreamModes? mode;

    public static System.Xml.XmlWriterSettings LoggerSettings => Xml.LoggerSettings;

    /// <summary>
    /// Logging is off when the setting is empty, or is "false" or "disabled" in any letter case.
    /// </summary>
    public static bool Enabled => !String.IsNullOrEmpty(LogFile) && LogFile.ToLower() != "false" && LogFile.ToLower() != "disabled";
    public static string LogFile => Settings.Debug.SoapLogging;
    public Stream BaseStream { get; set; }

    public SoapLogger(Stream baseStream, bool binary, Hosts? host = null, bool ownsStream = true) : base(ownsStream) {
      this.Binary = binary;
      this.Host = host;
      this.BaseStream = baseStream;
      this.M = null;
    }

    public override StreamModes Mode {
      get { return base.Mode; }
      set {
        // Only the first assignment swaps in the buffer; later ones just record the mode.
        if (mode == null) {
          base.Mode = value;
          if (!IsMemoryStream) base.BaseStream = M = new MemoryStream();
          // For WriteOnly, the wrapped stream's current content is copied into the buffer and
          // rewound.
          if (value == StreamModes.WriteOnly && M != null) {
            BaseStream.CopyTo(M);
            M.Position = 0;
          }
        }
        mode = value;
      }
    }

    public static void Log(string text) {
      if (Enabled) {
        if (!Runtime.IsWindows)
          text = text.Replace(@"\r", "");
        LastLog = text;
        try {
          // The value "debug", in any case, sends output only to the debugger. A file created over
          // an hour ago is deleted first, and file errors are ignored.
          if (String.Compare(LogFile, "debug", true) != 0) {
            if (File.GetCreationTimeUtc(LogFile) < DateTime.Now.AddHours(-1))
              File.Delete(LogFile);
            File.AppendAllText(Path.GetFullPath(Path.Combine(Paths.Map("~"), LogFile)), text);
          }
        } catch {
          
        }

        // Three tabs per unit of Server.Type modulo 10: for 1, continuation lines get three tabs
        // and the first line two.
        string tabs = String.Join("\t", Enumerable.Repeat(String.Empty,((int)Server.Type % 10) * 3 + 1).ToArray());
        string tabs2 = String.Join("\t", Enumerable.Repeat(String.Empty, ((int)Server.Type % 10) * 3).ToArray());
        text = "\r\n" + tabs2 + text.Replace("\n", "\n" + tabs);
        Debugger.Log(1, "SOAP", text);
      }
    }

    public static void Log(Exception ex) {
      if (Enabled) Log("#### EXCEPTION in " + ex.GetType().Name + ": " + ex.Message + "\r\n" + ex.StackTrace + "\r\n");
    }
    
    public static void Log(Hosts? host, string text, bool sent, string message = null, string url = null, string action = null, Exception ex = null) {
      if (!Enabled) return;
      if (message == null && host != null) {
        // A server sends responses and receives requests; any other host does the reverse.
        if (host == Hosts.Server)
          if (sent) message = "RESPONSE SENT"; else message = "REQUEST RECEIVED";
        else
          if (sent) message = "REQUEST SENT"; else message = "RESPONSE RECEIVED";
      }

      string computer = Server.Name;
      bool IsHtml = LogFile.EndsWith(".html") || LogFile.EndsWith(".htm");
      url = url ?? ""; action = action ?? "";

      string BEGIN = (IsHtml ? "<b>" : "") + "#### " + message + " " + computer + " " + DateTime.Now.ToString(CultureInfo.InstalledUICulture.DateTimeFormat) + " ####\r\n#### " + url + " " + action + " ####" + (IsHtml ? "</b>" : "");
      if (ex != null) BEGIN += "\r\n#### EXCEPTION: " + ex.Message + "\r\n" + ex.StackTrace;

      // HTML log files get the body encoded inside a pre block, so the XML shows as text.
      text = IsHtml ? "<pre>\r\n" + HttpUtility.HtmlEncode(text) + "</pre>\r\n" : "\r\n" + text + "\r\n";
      Log(BEGIN + text);
    }

    private void Log(System.IO.Stream M) {
      M.Position = 0;
      XmlDictionaryReader reader;
      // The message counts as sent when the mode is Write.
      if (Binary) reader = XmlDictionaryReader.CreateBinaryReader(M, Xml.Quotas);
      else reader = XmlDictionaryReader.CreateTextReader(M, Xml.Quotas);
      StringWriter SW = new StringWriter();
      XmlWriter writer = XmlWriter.Create(SW, LoggerSettings);
      writer.WriteNode(reader, defattr: false);
      writer.Flush();
      Log(Host, SW.ToString(), Mode == StreamModes.Write);
    }

    public override void Close() {
      if (Mode == StreamModes.Write && M != null) {
        M.Position = 0;
        M.CopyTo(BaseStream);
        // The buffer reaches the real stream at once; formatting and logging run deferred.
        Do.Later(() => Log(M));
      }
      else this.Log(BaseStream);
      // Hands the wrapped stream back to the base class before it closes.
      base.BaseStream = BaseStream;
      base.Close();
    }
  }
}
