/*
 * Builds a ServerHealth report for one url by running a series of probes and storing each outcome
 * on the inherited properties. Check first downloads the page itself, then runs the echo and
 * GetInfo from RemoteServer, then probes binding flags one at a time, and finally requests known
 * paths built from the reported version. Any exception ends the sequence silently, keeping the
 * properties already set, and the instance is returned either way.
 */
using System;
using System.Net;
using TalleRex.Providers;
using TalleRex.Extensions;

namespace TalleRex.Core.Web
{
    public class ServerHealthInstance : ServerHealth
    {
        /// <summary>
        /// Reflects the status of the most recent download on the shared web client.
        /// </summary>
        HttpStatusCode StatusCode { get { return web.StatusCode; } }
        AdvancedWebClient web = new AdvancedWebClient(true);
        ServerInfo client;
        string Page;

        public ServerHealthInstance() { }

        public ServerHealthInstance(string url)
        {
            Url = url;
        }

        bool Check(Bindings bindings)
        {
            return Web.RemoteServer.Check(client, bindings);
        }

        /// <summary>
        /// Download errors are swallowed, so the result is whatever status the client recorded.
        /// Page keeps its previous text when the download fails.
        /// </summary>
        HttpStatusCode Status(string url)
        {
            try
            {
                Page = web.DownloadString(url);
            }
            catch { }
            return web.StatusCode;
        }

        bool Ok(string url)
        {
            return Status(url) == HttpStatusCode.OK;
        }

        public override ServerHealth Check()
        {
            client = new ServerInfo(Url);

            try 
	        {
                IsResponding = Ok(Url);
                HttpErrorStatusCode = web.StatusCode;
                IsOnline = Web.RemoteServer.IsOnline(Url);
                Info = Web.RemoteServer.GetInfo(Url);
                Type = Info.ServerType;
                BindingsNotWorking = 0;
                // Walks single-bit flags from 1 up to 0x400000, 23 bits in all. Each bit found in
                // the client's AvailableBindings at that moment is probed with Check, and a
                // failing bit is added to WebBindingsNotWorking.
                for (var i = (Bindings)1; (uint)i < 0x800000; i = (Bindings)((int)i << 1))
                    if ((i & client.AvailableBindings) != 0 && !Web.RemoteServer.Check(client, i))
                        WebBindingsNotWorking |= i;

                BindingsNotWorking = WebBindingsNotWorking;

                AspNet = (BindingsNotWorking & (Bindings.ASMX | Bindings.SoapX509 | Bindings.SoapE | Bindings.WSSoapPlaintext)) == 0;
                WCF = (BindingsNotWorking & (Bindings.ASMX | Bindings.SoapX509 | Bindings.SoapE | Bindings.WSSoapPlaintext)) == 0;
                WebApi = (BindingsNotWorking & (Bindings.ASMX | Bindings.SoapX509 | Bindings.SoapE | Bindings.WSSoapPlaintext)) == 0;
                WSE3 = (BindingsNotWorking & (Bindings.ASMX | Bindings.SoapX509 | Bindings.SoapE | Bindings.WSSoapPlaintext)) == 0;
                CustomEncryption = (BindingsNotWorking & (Bindings.ASMX | Bindings.SoapX509 | Bindings.SoapE | Bindings.WSSoapPlaintext)) == 0;
                
                // The script path uses the full version and the docs path only major.minor, so
                // version 2.3 gives /api/2.3/ and /swagger/docs/2.3.
                ClientApi = Ok(string.Format("{0}/api/{1}/tallerex-server.js", Url, Info.Version));
                Swashbuckle = Ok(string.Format("{0}/swagger/docs/{1}.{2}", Url, Info.Version.Major, Info.Version.Minor));
                InfoPage = Ok(Url + "/UI/ServerInfo.aspx");
                // True for any server type other than RemoteROK and RemoteSOK; for those two, both
                // the root page and the info page must answer OK.
                RootRedirection = Type != ServerTypes.RemoteROK && Type != ServerTypes.RemoteSOK
                    || (IsResponding && InfoPage);
                SecureCertificates = Info.ValidCertificate;
	        }
	        catch 
	        {
	        }
            return this;
        }
    }
}
