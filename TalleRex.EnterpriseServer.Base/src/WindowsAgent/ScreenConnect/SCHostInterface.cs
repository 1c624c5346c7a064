// Stand-in for the ScreenConnect host API client (SCHostInterface/SCHostSession), which no folder holds: a ScreenConnect
// server commands other machines and is not rebuilt here. The client keeps its host address and credentials; every
// request to the host fails as an unreachable host would (InvalidOperationException), so callers take their own failure
// paths (WindowsAgentController's "ScreenConnect" session and clean-up steps). Only the members TalleRex.EnterpriseServer.Code and the portal (TalleRex.Portal.Modules) call.
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect
{
    /// <summary>A ScreenConnect host reached with the policy's URL, user name and password.</summary>
    public class SCHostInterface
    {
        public SCHostInterface(string url, string userName, string password)
        {
            Url = url;
            UserName = userName;
            Password = password;
        }

        public string Url { get; }
        public string UserName { get; }
        internal string Password { get; }

        /// <summary>The host session with this id.</summary>
        public SCHostSession GetHostSessionInfo(string sessionId) => new SCHostSession(this, sessionId);

        /// <summary>The host's sessions whose name matches (the host's search may match loosely).</summary>
        public IEnumerable<SCHostSession> FindSessions(string name) => throw Unreachable();

        /// <summary>The sessions of one category (SCHostCategory.Sessions).</summary>
        public List<SCHostSession> GetSessions(string categoryName, int categoryType) => throw Unreachable();

        /// <summary>The host's session categories with their sessions (the portal's ScreenConnect session list).</summary>
        public List<SCHostCategory> access => throw Unreachable();

        internal Exception Unreachable() =>
            new InvalidOperationException($"The ScreenConnect host {Url} cannot be reached from this server.");
    }

    /// <summary>One session on a ScreenConnect host.</summary>
    public class SCHostSession
    {
        private readonly SCHostInterface _host;

        internal SCHostSession(SCHostInterface host, string sessionId)
        {
            _host = host;
            SessionID = sessionId;
        }

        public string SessionID { get; }

        /// <summary>The host this session was read from.</summary>
        public SCHostInterface Interface => _host;

        /// <summary>The session's name on the host.</summary>
        public string Name { get; internal set; }

        /// <summary>The session's connections and their events, as the host reports them.</summary>
        public SCHostSessionDetails Details => throw _host.Unreachable();

        /// <summary>Whether the host still holds the session.</summary>
        public bool Exists() => throw _host.Unreachable();

        /// <summary>Ends the session on the host.</summary>
        public void EndSession() => throw _host.Unreachable();

        /// <summary>A host link that opens the session, valid for the given number of seconds.</summary>
        public string GetHostPass(int validSeconds) => throw _host.Unreachable();

        /// <summary>Whether a guest (the device's client) is connected to the session.</summary>
        public bool GuestConnected { get; internal set; }

        /// <summary>The host's sign-in address and form fields, and the address that opens the session (TalleRex.Portal.Modules DeviceScreenConnect).</summary>
        public string GetAuthorizeURL() => throw _host.Unreachable();

        public IDictionary<string, string> GetAuthorizePostParameters() => throw _host.Unreachable();

        public string GetLaunchURL() => throw _host.Unreachable();
    }

    /// <summary>A session's details: its guest and host connections.</summary>
    public class SCHostSessionDetails
    {
        public SCHostConnection[] Connections { get; internal set; }
    }

    /// <summary>One event of a connection (connected, disconnected, ...), with its time.</summary>
    public class SCHostSessionEvent
    {
        public DateTime Time { get; internal set; }
        public string EventType { get; internal set; }
    }
}
