// The web server kinds that 044's WebServerController, 011's WebServer service and 001's
// WebServer proxy name as TalleRex.Core.HttpServers.
namespace TalleRex.Core
{
    public enum HttpServers
    {
        IIsExpress, IIs, Cassini, XPS, Kestrel, Lighttpd, Apache, Nginx, Other
    }
}
