/*
 * Renders the server status page. Index fills a ServerInfoViewModel with file version, machine
 * name, runtime, OS and process bitness, HTML links for the configured endpoint URLs, icon paths
 * chosen per OS, and a database probe, then passes it to the default view. Each private helper
 * builds one part of that model from the current request, the process environment or
 * ISystemController.
 */
using System;
using System.Reflection;
using System.Text;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Models;
using TalleRex.EnterpriseServer.Helpers;
using TalleRex.Base.OS;
using NodaTime;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace TalleRex.EnterpriseServer.Controllers
{
    public class ServerInfoController : Controller
    {
        #region PRIVATE MEMBERS

        private readonly AppSettings _serverSettings;
        private readonly ISystemController _sysController;
        /// <summary>
        /// Index reads attrs[0] as the file version. If the assembly carried no
        /// AssemblyFileVersionAttribute, this array would be empty and that index would throw.
        /// </summary>
        private readonly object[] attrs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);

        #endregion

        #region CONSTRUCTOR

        public ServerInfoController(AppSettings settings, ISystemController syscontroller)
        {
            _serverSettings = settings;
            _sysController = syscontroller;
        }

        #endregion

        #region CONTROLLER METHODS

        public IActionResult Index()
        {
            var data = new ServerInfoViewModel()
            {
                Title = "TalleRex Enterprise Server",
                ServerIconPath = GetServerIcon(ImageType.ServerIcon),
                LitVersion = ((AssemblyFileVersionAttribute)attrs[0]).Version,
                LitServerName = System.Environment.MachineName,
                LitRuntime = Runtime.NetCoreVersion,

                LitUrl = Links(_serverSettings.HttpUrl, _serverSettings.HttpsUrl, _serverSettings.NetTcpUrl, _serverSettings.NetPipeUrl),
                LitAspNetMode = (IntPtr.Size == 8) ? "64-bit" : "32-bit", //This is a poor approach but should work fine most of the time to reveal whether the correct edition of IIS that matches the architecture of the application
                CLRLogoPath = GetServerIcon(ImageType.ClrLogo),
                OsLogoPath = GetServerIcon(ImageType.OsLogo),
                LitOS = System.Environment.OSVersion.VersionString,

                DatabaseInfo = DatabaseCheck()
            };

            return View(data);
        }

        #endregion

        #region HELPER FUNCTIONS

        /// <summary>
        /// ClrLogo returns the same path on every platform. For other types the OS platform picks
        /// the icon set; any platform besides Unix and MacOSX, Windows included, gets the Windows
        /// icons. ServerIcon selects the server image, and any other type selects the OS logo.
        /// </summary>
        private string GetServerIcon(ImageType imgType)
        {
            if (imgType == ImageType.ClrLogo)
                return "/images/netfx-logo-new.ico";

            switch (System.Environment.OSVersion.Platform)
            {
                case PlatformID.Unix:
                    return imgType == ImageType.ServerIcon ? "/images/server-linux.ico" : "/images/ubuntu-logo.ico";
                case PlatformID.MacOSX:
                    return imgType == ImageType.ServerIcon ? "/images/server-mac.ico" : "/images/mac-logo.ico";
                default:
                    return imgType == ImageType.ServerIcon ? "/images/server-windows.ico" : "/images/windows-logo.ico";
            }
        }

        /// <summary>
        /// Builds the LitUrl HTML fragment. Null or empty URLs are skipped, and the rest are joined
        /// with "&lt;br/&gt;" plus a newline, with no separator before the first.
        /// </summary>
        private string Links(params string[] urls)
        {
            var hostname = Request.Host.Host;

            var list = new StringBuilder();
            var first = true;
            foreach (var url in urls)
            {
                if (string.IsNullOrEmpty(url)) continue;

                if (!first)
                    list.Append("<br/>\n");
                else first = false;

                var u = url.Replace("0.0.0.0", hostname).Replace("*", hostname);
                list.Append($"<a href=\"{u}\">{u}</a>");
            }
            return list.ToString();
        }

        /// <summary>
        /// Probes the database through two ISystemController calls. Any exception is swallowed and
        /// DatabaseError is set, so the page still renders. If only the version call fails,
        /// DatabaseDate is already filled and stays filled.
        /// </summary>
        private DatabaseInfoModel DatabaseCheck()
        {
            var data = new DatabaseInfoModel();
            // The fields start as empty strings, so whichever are never assigned reach the view
            // blank rather than null.
            data.DatabaseError = string.Empty;
            data.DatabaseDate = string.Empty;
            data.DatabaseVersion = string.Empty;

            try
            {
                data.DatabaseDate = _sysController.GetDatabaseBuildDate();
                data.DatabaseVersion = _sysController.GetDatabaseVersionNumber().ToString();
                return data;
            }
            catch (Exception) { }

            data.DatabaseError = "Database not found";
            return data;
        }

        #endregion
    }
}
