namespace TalleRex.Core.Web.Mono.WebServices
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Web.Http;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using TalleRex.Core;
    using TalleRex.Core.Web;


    [ToolboxItem(false)]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DebuggerStepThrough]
    [DesignerCategory("")]
    [RoutePrefix("ServerInfo")]
    public class ServerInfoController : ApiController
    {
        private ServerInfo _service = new ServerInfo();



        [HttpGet]
        [Route("GetServerInfo")]
        [SafeBindingsAttribute]
        
        public ServerConnectionInfoInstance GetServerInfo()
        {
            return _service.GetServerInfo();
        }

        [HttpPost]
        [Route("Echo")]
        public  string Echo([FromBody] string message )
        {
            return _service.Echo(message );
        }

        [Route("EchoBytes")]
        [HttpPost]
        public  byte[] EchoBytes([FromBody] byte[] message )
        {
            return _service.EchoBytes(message );
        }

        [Route("SecureEcho")]
        [HttpPost]
        [Encrypted]
        public  string SecureEcho([FromBody] string message )
        {
            return _service.SecureEcho(message );
        }

        [HttpGet]
        [Route("GetHealth")]
        public  ServerHealth GetHealth()
        {
            return _service.GetHealth();
        }

        [Authenticated]
        [HttpPost]
        [Route("ResetEncryptionKey")]
        public  void ResetEncryptionKey()
        {
            _service.ResetEncryptionKey();
        }

        [Route("ResetServerConnectionInfos")]
        [HttpPost]
        [Authenticated]
        public  void ResetServerConnectionInfos(bool  force = false )
        {
            _service.ResetServerConnectionInfos(force );
        }

        [HttpPost]
        [Route("SetServerBindings")]
        [Authenticated]
        public  void SetServerBindings([FromBody] SetServerBindingsArgs body)
        {
            _service.SetServerBindings(body.bindings, body.HttpPort, body.HttpsPort, body.NetTcpPort, body.httpsCertificate, body.tcpCertificate, body.allowUnsafeCertificates);
        }

        [Route("Touch")]
        [HttpGet]
        public  void Touch()
        {
            _service.Touch();
        }

        [Route("KeepAlive/{keepAlive}")]
        [HttpGet]
        [Authenticated]
        public  void KeepAlive([XmlElement(typeof(TalleRex.Providers.XmlTimeSpan))] TimeSpan  keepAlive )
        {
            _service.KeepAlive(keepAlive );
        }


        [FromBody]
        public class SetServerBindingsArgs
        {
            public Bindings? bindings;

            [OptionalField]
            public int? HttpPort = null;
            [OptionalField]
            public int? HttpsPort = null;
            [OptionalField]
            public int? NetTcpPort = null;

            [OptionalField]
            public System.Security.Cryptography.X509Certificates.X509Certificate httpsCertificate;
            [OptionalField]
            public System.Security.Cryptography.X509Certificates.X509Certificate tcpCertificate;

            [OptionalField]
            public bool? allowUnsafeCertificates = null;
        }
    }
}
