using System;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using System.Xml.Serialization;
using TalleRex.Core.Web.WebServices;
using TalleRex.Providers;

namespace TalleRex.Core.Web.WebServices
{
    [System.Web.Http.RoutePrefix("ServerInfo")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "1.1.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    public class ServerInfoController : ApiController
    {
        private ServerInfo _service = new ServerInfo();

        [HttpGet]
        [Route( "GetServerInfo" )]
        [Route( "~/" )]
        [SafeBindings]
        public ServerConnectionInfoInstance GetServerInfo()
        {
            return this._service.GetServerInfo();
        }

        [HttpGet]
        [Route( "Echo/{message}" )]
        public string Echo(string message)
        {
            return this._service.Echo(message);
        }

        [HttpPut, HttpPost]
        [Route( "EchoBytes" )]
        public byte[] EchoBytes([System.Web.Http.FromBody()]byte[] message)
        {
            return this._service.EchoBytes(message);
        }

        [HttpGet]
        [Route( "SecureEcho/{message}" )]
        [Encrypted]
        public string SecureEcho(string message)
        {
            return this._service.SecureEcho(message);
        }

        [HttpGet]
        [Route( "GetHealth" )]
        public TalleRex.Core.ServerHealth GetHealth()
        {
            return this._service.GetHealth();
        }

        [HttpPut, HttpPost]
        [Route( "ResetEncryptionKey" )]
        [Authenticated]
        public void ResetEncryptionKey()
        {
            this._service.ResetEncryptionKey();
        }

        [HttpPut, HttpPost]
        [Route( "ResetServerConnectionInfos" )]
        [Authenticated]
        public void ResetServerConnectionInfos([System.Web.Http.FromBody()]bool force)
        {
            this._service.ResetServerConnectionInfos(force);
        }

        [HttpPut, HttpPost]
        [Route( "SetServerBindings" )]
        [Authenticated]
        public void SetServerBindings([System.Web.Http.FromBody()]SetServerBindingsArgs body)
        {
            this._service.SetServerBindings(body.bindings, body.HttpPort, body.HttpsPort, body.NetTcpPort, body.httpsCertificate, body.tcpCertificate, body.allowUnsafeCertificates);
        }

        [HttpGet]
        [Route( "Touch" )]
        public void Touch()
        {
            this._service.Touch();
        }

        [HttpGet]
        [Route( "KeepAlive/{keepAlive}" )]
        [Authenticated]
        public void KeepAlive([System.Xml.Serialization.XmlElementAttribute(typeof(XmlTimeSpan))] System.TimeSpan keepAlive)
        {
            this._service.KeepAlive(keepAlive);
        }

        [HttpPost]
        [Route( "UpgradeServerTo1p1" )]
        public void UpgradeServerTo1p1()
        {
            this._service.UpgradeServerTo1p1();
        }

        [FromBody]
        public class SetServerBindingsArgs
        {
            public Nullable<Bindings> bindings;

            [OptionalField()]
            public Nullable<int> HttpPort;

            [OptionalField()]
            public Nullable<int> HttpsPort;

            [OptionalField()]
            public Nullable<int> NetTcpPort;

            [OptionalField()]
            public X509Certificate httpsCertificate;

            [OptionalField()]
            public X509Certificate tcpCertificate;

            [OptionalField()]
            public Nullable<bool> allowUnsafeCertificates;
        }
    }
}
