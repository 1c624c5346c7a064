// The platform that TalleRex.Core.Web's ServerConnectionInfo, TalleRex.Providers.WebServices's WebServer service
// and TalleRex.CoreEsToServerProxy's WebServer proxy name as TalleRex.Core.Platforms.
namespace TalleRex.Core
{
    /// <summary>The operating system family a server runs on.</summary>
    public enum Platforms : ushort
    {
        Unknown = 0,
        Windows = 1,
        Unix = 2,
        Mac = 3
    }
}
