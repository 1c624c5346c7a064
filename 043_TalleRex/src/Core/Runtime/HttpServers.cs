// Declared by no built folder: the web server kinds that 044's WebServerController, 011's WebServer service and 001's
// WebServer proxy name as TalleRex.Core.HttpServers. Copied from 026_TalleRexCoreCommonProvidersBase/src/ExchangeOnlineServices/ExchangeOnlineService.cs.
namespace TalleRex.Core
{
    public enum HttpServers
    {
        IIsExpress, IIs, Cassini, XPS, Kestrel, Lighttpd, Apache, Nginx, Other
    }
}
