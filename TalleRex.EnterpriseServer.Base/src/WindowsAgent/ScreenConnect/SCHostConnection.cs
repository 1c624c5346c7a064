/*
 * Describes one connection to a host session: its participant, client type and version, network
 * address, process type and events; setters are internal, so only this assembly fills it.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect
{
    public class SCHostConnection
    {
        public int ClientType { get; internal set; }
        public string ClientVersion { get; internal set; }
        public Guid ConnectionID { get; internal set; }
        public SCHostSessionEvent[] Events { get; internal set; }
        public string NetworkAddress { get; internal set; }
        public string ParticipantName { get; internal set; }
        public int ProcessType { get; internal set; }
    }
}
