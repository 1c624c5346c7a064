/*
 * Bit flags in a uint that name service binding kinds. There are twenty-four single bits from 0x1
 * to 0x800000, followed by named unions, masks and aliases built from them. Composite members may
 * refer to bits declared further down, which C# allows inside one enum as long as no cycle forms.
 * Many names share a value, so Enum.ToString may show any of them for that value. To test
 * membership, use (value & mask) != 0 or HasFlag.
 */
using System;


namespace TalleRex.Providers.Base.Core
{

    [Flags]
    public enum Bindings : uint
    {
        /// <summary>
        /// Min and Max are the lowest and highest single bits, the same values as WSE3Http and
        /// Assembly; All sets all twenty-four bits.
        /// </summary>
        Min = 0x00000001,

        Max = 0x00800000, //8388608

        None = 0x00000000,

        All = 0x00FFFFFF,

        /// <summary>
        /// AllDisabled = 0x2 | 0x200000 | 0x400000 = 0x600002, so AllEnabled = 0xFFFFFF &amp;
        /// ~0x600002 = 0x9FFFFD.
        /// </summary>
        AllDisabled = WSE3Https | WCFRESTHttps | WCFRESTHttp,
        AllEnabled = All & ~AllDisabled,

        AllDisabledWebApiMono = WebApiRESTHttp | WebApiRESTHttps,
        AllDisabledWCFMono = WSHttp | WSHttps | BasicHttp | BasicHttps | EncryptedBasicHttp | BinaryHttp | EncryptedBinaryHttp | BinaryHttps | NetTcp | NetTcpUnencrypted | NetPipe,
        /// <summary>
        /// This literal mask clears bits 0x1, 0x2 and 0x100 through 0x400000, leaving AllMono =
        /// 0x8000FC: the six AspNet bits plus Assembly.
        /// </summary>
        AllDisabledMono = 0x007FFF03,
        AllDisabledNetFX = AllDisabled,
        /// <summary>
        /// AllDisabledNet40 = 0x600002 | 0x180000 | 0x800 = 0x780802, so AllNet40 = 0x87F7FD.
        /// </summary>
        AllDisabledNet40 = AllDisabled | AllDisabledWebApiMono | BasicHttps,
        AllMono = All & ~AllDisabledMono,
        /// <summary>
        /// AllNetFX equals AllEnabled, because AllDisabledNetFX is just AllDisabled.
        /// </summary>
        AllNetFX = All & ~AllDisabledNetFX,
        AllNet40 = All & ~AllDisabledNet40,

        AllLegacy = WSE3Http,

        /// <summary>
        /// AllInsecure = 0x2240C; AllSecure removes exactly these five bits from AllEnabled, giving
        /// 0x9DDBF1.
        /// </summary>
        AllInsecure = NetTcpUnencrypted | BinaryHttp | BasicHttp | BinaryAspNetHttp | AspNetHttp,
        AllSecure = AllEnabled & ~AllInsecure,
        AllPublic = AllEnabled,

        AllBasicAuth = AspNetHttp | BinaryAspNetHttp | AspNetHttps | BinaryAspNetHttps | WSHttps | BasicHttp | BasicHttps | BinaryHttp | BinaryHttps | NetTcp | NetTcpUnencrypted | NetPipe | WebApiRESTHttps | WebApiRESTHttp | Assembly,
        AllCustomEncryption = EncryptedBasicHttp | EncryptedBinaryHttp | EncryptedBinaryAspNetHttp | EncryptedAspNetHttp,

        AllREST = WebApiRESTHttp | WebApiRESTHttps,
        /// <summary>
        /// AllREST holds only the WebApi bits, and the WCF REST bits are already clear in
        /// AllEnabled, so AllSoap = 0x9FFFFD &amp; ~0x180000 = 0x87FFFD.
        /// </summary>
        AllSoap = AllEnabled & ~AllREST,

        AllHttps = WebApiRESTHttps | WSHttps | BasicHttps | AspNetHttps | BinaryHttps | BinaryAspNetHttps,
        AllHttp = WebApiRESTHttp | WSHttp | WSE3Http | BasicHttp | EncryptedBasicHttp | AspNetHttp | EncryptedAspNetHttp | BinaryHttp | EncryptedBinaryHttp | BinaryAspNetHttp | EncryptedBinaryAspNetHttp,
        AllNonHttp = NetTcp | NetPipe | NetTcpUnencrypted,
        /// <summary>
        /// AllSsl adds NetTcp to the six Https bits.
        /// </summary>
        AllSsl = AllHttps | NetTcp,

        AllWSE = WSE3Http,
        AllAspNet = AspNetHttp | BinaryAspNetHttp | EncryptedAspNetHttp | EncryptedBinaryAspNetHttp | AspNetHttps | BinaryAspNetHttps,
        AllWCF = WSHttp | WSHttps | BasicHttp | BasicHttps | EncryptedBasicHttp | BinaryHttp | EncryptedBinaryHttp | BinaryHttps | NetTcp | NetTcpUnencrypted | NetPipe,
        AllWebApi = WebApiRESTHttp | WebApiRESTHttps,
        AllWS = WSHttp | WSHttps,
        AllTcp = NetTcp | NetTcpUnencrypted,

        AllPipe = NetPipe,

        AllBasic = BasicHttp | BasicHttps | EncryptedBasicHttp,
        AllBinary = BinaryHttp | BinaryHttps | EncryptedBinaryHttp | BinaryAspNetHttp | BinaryAspNetHttps | EncryptedBinaryAspNetHttp | NetTcp | NetTcpUnencrypted | NetPipe,
        AllXml = WSE3Http | AspNetHttp | AspNetHttps | WSHttp | WSHttps | BasicHttp | BasicHttps | EncryptedBasicHttp,

        /// <summary>
        /// Each base member owns exactly one bit, and together they fill All = 0xFFFFFF, so no free
        /// bit remains at or below Max.
        /// </summary>
        WSE3Http = 0x00000001,
        WSE3Https = 0x00000002,
        AspNetHttp = 0x00000004,
        BinaryAspNetHttp = 0x00000008,
        EncryptedAspNetHttp = 0x00000010,
        EncryptedBinaryAspNetHttp = 0x00000020,
        AspNetHttps = 0x00000040,
        BinaryAspNetHttps = 0x00000080,
        WSHttp = 0x00000100,
        WSHttps = 0x00000200,
        BasicHttp = 0x00000400,
        BasicHttps = 0x00000800,
        EncryptedBasicHttp = 0x00001000,
        BinaryHttp = 0x00002000,
        EncryptedBinaryHttp = 0x00004000,
        BinaryHttps = 0x00008000,
        NetTcp = 0x00010000,
        NetTcpUnencrypted = 0x00020000,
        NetPipe = 0x00040000,
        WebApiRESTHttps = 0x00080000,
        WebApiRESTHttp = 0x00100000,
        WCFRESTHttps = 0x00200000,
        WCFRESTHttp = 0x00400000,
        Assembly = 0x00800000, //8388608

        // The names the server agent's proxy layer (TalleRex.Core.Web) uses, on the bits above.
        WSE3Binding = WSE3Http,
        WSSoapPlaintext = WSE3Http,
        WSSoapEncrypted = WSE3Https,
        ASMX = AspNetHttp,
        SoapE = EncryptedAspNetHttp,
        SoapX509 = AspNetHttps,
        WsBinding = WSHttp,
        WSHttpBinding_HTTP = WSHttp,
        WsSSLBinding = WSHttps,
        WSHttpBinding_HTTPS = WSHttps,
        BasicBinding = BasicHttp,
        BasicBinding_HTTP = BasicHttp,
        BasicSSLBinding = BasicHttps,
        BasicBinding_HTTPS = BasicHttps,
        EncryptedBasicBinding = EncryptedBasicHttp,
        BinaryBinding = BinaryHttp,
        CustomBinding_HTTP = BinaryHttp,
        BinarySSLBinding = BinaryHttps,
        CustomBinding_HTTPS = BinaryHttps,
        EncryptedBinaryBinding = EncryptedBinaryHttp,
        NetTcpBinding = NetTcp,
        NetTcpUnencryptedBinding = NetTcpUnencrypted,
        NetPipeBinding = NetPipe,
        GuardedPipeBindingT = NetPipe,
        WebApi_HTTPS = WebApiRESTHttps,
        WebApi_HTTP = WebApiRESTHttp,
        WebSSLJsonBinding = WCFRESTHttps,
        WebJsonBinding = WCFRESTHttp,
        AssemblyProxyBinding = Assembly,
        // The names of ServiceProxy's default binding priorities.
        NetTcpBindingT = NetTcp,
        NetPipeBindingT = NetPipe,
        HttpBinding = AspNetHttp,
        HttpsBinding = AspNetHttps,
        HttpsWSE3Binding = WSE3Https,

        /// <summary>
        /// Default, StandardBindings and AllPublic all equal AllEnabled.
        /// </summary>
        Default = AllEnabled,
        StandardBindings = AllEnabled,
        /// <summary>
        /// Http is AllHttp plus WCFRESTHttp; SslHttps widens AllHttps by WSE3Https and
        /// WCFRESTHttps.
        /// </summary>
        Http = AllHttp | WCFRESTHttp,
        SslHttp = AllHttps,
        SslHttps = AllHttps | WSE3Https | WCFRESTHttps,
        Tcp = AllTcp,
        NamedPipes = AllPipe,
        Plaintext = AllInsecure,
        System3 = AllWSE, // the WSE binding that TalleRex.Core.Web's Services always offers (CanWSE), as GetServerInfo takes it
        System4 = AllAspNet,

        /// <summary>
        /// The masks are aliases for the unions above, except WSE3BindingMask and WCFBindingMask,
        /// which also include the matching Https or REST bits.
        /// </summary>
        WSE3BindingMask = WSE3Http | WSE3Https,
        AspNetBindingMask = AllAspNet,
        HttpAspMask = AllAspNet,
        WCFBindingMask = AllWCF | WCFRESTHttp | WCFRESTHttps,
        WebApiBindingMask = AllWebApi,
        BinaryBindingMask = AllBinary,
        BasicAuthMask = AllBasicAuth,
        SecureBindingMask = AllSecure,
        HttpBindingMask = Http,
        HttpsBindingMask = SslHttps,
        GuardedTcpBindingMask = AllTcp,
        GuardedPipeBindingMask = AllPipe
    }
}
