/*
 * Represents one session category of a host interface, with its type, count and name, and fetches
 * that category's sessions on demand from the interface that created it.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect
{
    public class SCHostCategory
    {
        private readonly SCHostInterface _interface;
        private List<SCHostSession> _sessions;


        internal SCHostCategory(SCHostInterface hostinterface, int type)
        {
            CategoryType = type;
            _interface = hostinterface;
        }

        public int CategoryType { get; internal set; }
        public int Count { get; internal set; }
        public string Name { get; internal set; }

        public List<SCHostSession> Sessions
        {
            get
            {
                // Fetched once on first read and then cached, so Name must be set before that
                // read; later changes to Name or CategoryType don't refetch.
                return _sessions ?? (_sessions = _interface.GetSessions(Name, CategoryType));
            }
        }

        // The name the host client's callers (TalleRex.Portal.Modules ScreenConnectHelper, TalleRex.Desktop.Agent.Common ScreenConnectIntegration) read the sessions under.
        public List<SCHostSession> sessions => Sessions;
    }
}
