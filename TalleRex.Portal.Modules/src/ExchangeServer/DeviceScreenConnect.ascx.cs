/*
 * Serves a device's ScreenConnect host session to the page and to a web-method wrapper. The device
 * ID in the request's "Id" value leads to the device record. The ScreenConnect ID is read from the
 * device's stored system info and matched against the device's known sessions. Lookups go through
 * an HTTP-context cache keyed per ID with a 30-second timespan. The ScSession property also keeps
 * the result for the life of the control instance. If no session matches, a client reinstall is
 * requested and the call ends with an exception asking the user to retry later.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers.WinAgent.Commands;
using TalleRex.WebPortal;
using Newtonsoft.Json;
using System;
using System.Web;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.WebPortal.Code;

namespace TalleRex.Portal.ExchangeServer
{
    public class DeviceScreenConnect : TalleRexModuleBase
    {
        #region Private Fields

        private SCHostSession _scSession;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Both authorize values fall back to an empty string when no session is available. If the
        /// lookup throws, the exception propagates from here.
        /// </summary>
        public string AuthorizeUrl => ScSession?.GetAuthorizeURL() ?? "";

        public string AuthorizePostParameters => ScSession != null ? JsonConvert.SerializeObject(ScSession.GetAuthorizePostParameters()) : "";

        public SCHostSession ScSession
        {
            // Loads the session lazily on first access and keeps it in _scSession for later reads
            // on this instance.
            get { return _scSession ?? (_scSession = GetScHostSessionFromCahce(Request)); }
        }

        #endregion Public Properties

        #region Protected Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            // Evaluates the control's data-binding expressions, which can read the properties
            // above.
            DataBind();
        }

        #endregion Protected Methods

        #region Private Methods

        private static SCHostSession GetScHostSession(string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException("Id");
            // Throws a FormatException if the ID is not a valid GUID string.
            var deviceGuid = new Guid(id);
            var device = ES.Services.WindowsAgent.GetDevice(deviceGuid, true);
            if (device?.Info == null)
                throw new Exception("DeviceInfo is null");
            var info = JsonHelper.DeserializeExcludingNulls(device.Info);
            var jSystemInfo = info["SystemInfo"];
            if (jSystemInfo?.SelectToken("ScreenConnectID") == null)
                throw new Exception("SystemInfo or ScreenConnectID is null");
            var scId = jSystemInfo["ScreenConnectID"].ToString();
            if (string.IsNullOrEmpty(scId))
                throw new Exception("ScreenConnectID is null or empty");
            // If the ScreenConnect ID parses as a GUID, it is matched against each session's
            // SessionID; otherwise it is matched against the dictionary key. Since && binds
            // tighter than ||, the condition below picks exactly one of these two tests.
            var isSessionGuid = Guid.TryParse(scId, out Guid sessionGuid);
            var sessions = ScreenConnectHelper.PopulateScreenConnectSessions(device.Guid);
            SCHostSession session = null;
            foreach (var keyValuePair in sessions)
                if (!isSessionGuid && keyValuePair.Key == scId || isSessionGuid && keyValuePair.Value.SessionID == scId)
                {
                    session = keyValuePair.Value;
                    break;
                }
            if (session == null)
            {
                try
                {
                    // When sending the reinstall command fails, its exception is replaced by a
                    // generic one. The cache reset below is then skipped.
                    ES.Services.WindowsAgent.ReinstallScreenConnectClient(device.ID);
                }
                catch
                {
                    throw new Exception("Session is null. Failed to send Command to reinstall ScreenConnect Client...");
                }
                // Resets the cached entry for this ID so that a later request runs the lookup
                // again.
                CacheHelper.ResetContextCache(GetScSessionKey(id));
                throw new Exception("Session is null. Command to reinstall ScreenConnect Client was sent to Device. Please try again after 5-10 minutes...");
            }
            if (string.IsNullOrEmpty(session?.GetLaunchURL()))
                throw new Exception("LaunchUrl is null or empty");
            // Reached only after a session with a non-empty launch URL is found. It logs the
            // current time, the logged-in user name and the client IP against the device.
            ES.Services.WindowsAgent.AddDeviceLog(device.ID, WriteLogCommandLogType.System, "ScreenConnectIntegration", $"ScreenConnect session started (Date: {DateTime.Now}, User: {PanelSecurity.LoggedUser?.UserName}, IP: {PanelSecurity.ClientIp})");
            return session;
        }

        private static SCHostSession GetScHostSessionFromCahce(HttpRequest request)
        {
            var id = request["Id"];
            return CacheHelper.GetFromHttpContextCache(GetScSessionKey(id), TimeSpan.FromSeconds(30), () => GetScHostSession(id));
        }

        /// <summary>
        /// For ID "abc" the key is "DeviceScreenConnect.GetScHostSession(abc)".
        /// </summary>
        private static string GetScSessionKey(string id) => $"{nameof(DeviceScreenConnect)}.{nameof(GetScHostSession)}({id})";

        #endregion Private Methods

        #region Public Methods / WEB Method Wrappers

        /// <summary>
        /// Turns any lookup failure into Success = false, with the exception message and its full
        /// text in Details. Callers therefore test Success rather than catch.
        /// </summary>
        public static object GetScreenConnectFrameUrl(HttpContext arg)
        {
            try
            {
                var session = GetScHostSessionFromCahce(arg.Request);
                return new { Success = true, Url = session.GetHostPass(3600) };
            }
            catch (Exception e)
            {
                return new { Success = false, Message = "Error: " + e.Message, Details = e.ToString() };
            }
        }

        #endregion Public Methods / WEB Method Wrappers
    }
}
