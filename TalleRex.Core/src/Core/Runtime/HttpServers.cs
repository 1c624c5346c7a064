// The web server kinds that TalleRex.Server's WebServerController, TalleRex.Providers.WebServices's WebServer service and TalleRex.CoreEsToServerProxy's
// WebServer proxy name as TalleRex.Core.HttpServers.
namespace TalleRex.Core
{
    public enum HttpServers
    {
        IIsExpress, IIs, Cassini, XPS, Kestrel, Lighttpd, Apache, Nginx, Other
    }
}
