using TalleRex.Base.Access;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// The peer permissions that secure the bot service's actions (esBotServiceController). Each is a
    /// PeerPerm value that no member of the enum holds, so it is stored under its number as Page: no seeded
    /// role grants it, and only a role
    /// with every right (the administrator's) passes until a role is given that page (fail closed).
    /// </summary>
    public static class SecurityGroups
    {
        public const PeerPerm Bot = (PeerPerm)1001;
        public const PeerPerm BotPolicy = (PeerPerm)1002;
        public const PeerPerm BotTickets = (PeerPerm)1003;
        public const PeerPerm Scoping = (PeerPerm)1004;
        public const PeerPerm SecurityOperations = (PeerPerm)1005;
    }
}
