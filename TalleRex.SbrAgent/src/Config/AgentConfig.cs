/*
 * Holds the agent's settings: fixed names and identifiers as static fields, and per-instance
 * values loaded from the appSettings section of a mapped .config file. The constructor reads
 * LogLevel, RefreshInterval, EsUrl, ServerUrl and ApiKey in that order, and Save writes the same
 * five keys back to the same path. Any failure in either is written to the Windows event log under
 * LOG_SOURCE instead of being thrown, so callers always get an object, possibly with defaults or
 * null URLs.
 */
namespace TalleRex.SbrAgent.Config
{
    public class AgentConfig
    {
        protected readonly string ConfigPath;
        /// <summary>
        /// Appended to a sender's domain to form its routing address, and used to filter connector
        /// addresses; for example example.com becomes example.com.sbr.
        /// </summary>
        public static string DOMAIN_SUFFIX = ".sbr";
        /// <summary>
        /// Values of the AuthAs organization header that make the routing agent leave a message
        /// alone; matched without regard to case.
        /// </summary>
        public static string[] IGNORE_AUTHAS_HEADERS = new string[] { "Anonymous", "External", "Partner" };
        public static string EXCHANGE_AGENT_NAME = "TalleRex Sender Based Routing";
        public static string EXCHANGE_AGENT_FOLDER_NAME = "TalleRexSbrAgent";
        public static string EXCHANGE_AGENT_DLL_NAME = "TalleRex.SbrAgent.dll";
        public static string FACTORY_CLASS = "TalleRex.SbrAgent.SbrRoutingAgentFactory";
        public static string LOG_SOURCE = "TalleRex";
        public static int LOG_EVENT_ID = 100;
        /// <summary>
        /// Not read from or saved to the file, so the 15-second default stays unless set in code.
        /// </summary>
        public int WebCallTimeoutSeconds { get; set; } = 15;
        public LogLevel LogLevel { get; set; } = LogLevel.Normal;
        public int RefreshInterval { get; set; } = 5;

        /// <summary>
        /// An empty path falls back to the assembly's own location with .config appended, for
        /// example TalleRex.SbrAgent.dll.config beside the dll.
        /// </summary>
        public AgentConfig(string configPath = "")
        {
            try
            {
                //  Path + ".config"
                ConfigPath = configPath;
                if (string.IsNullOrEmpty(ConfigPath))
                {
                    ConfigPath = System.Reflection.Assembly.GetExecutingAssembly().Location + ".config";
                }
                var map = new System.Configuration.ExeConfigurationFileMap() { ExeConfigFilename = ConfigPath };
                var conf =
                    System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(map,
                        System.Configuration.ConfigurationUserLevel.None);
                var appSettings = (System.Configuration.AppSettingsSection)conf.GetSection("appSettings");
                // A missing key makes the indexer return null and the Value access throw; settings
                // read before that point keep their loaded values and later ones keep their
                // defaults. LogLevel is stored as its integer, such as 3 for Detail.
                this.LogLevel = (LogLevel)System.Convert.ToInt32(appSettings.Settings["LogLevel"].Value);
                RefreshInterval = System.Convert.ToInt32(appSettings.Settings["RefreshInterval"].Value);
                EsUrl = appSettings.Settings["EsUrl"].Value;
                ServerUrl = appSettings.Settings["ServerUrl"].Value;
                ApiKey = appSettings.Settings["ApiKey"].Value;
            }
            catch (System.Exception ex)
            {
                var exError =
                    " Error: " + ex.Message + ", " + ex.StackTrace + ". " + ex.InnerException?.Message;
                System.Diagnostics.EventLog.WriteEntry(LOG_SOURCE, "Can't load config '" + ConfigPath + "'. " + exError, System.Diagnostics.EventLogEntryType.Error, LOG_EVENT_ID);
            }
        }

        public string EsUrl { get; set; }
        public string ServerUrl { get; set; }
        public string ApiKey { get; set; }

        public void Save()
        {
            try
            {
                var map = new System.Configuration.ExeConfigurationFileMap() { ExeConfigFilename = ConfigPath };
                var conf =
                    System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(map,
                        System.Configuration.ConfigurationUserLevel.None);
                var appSettings = (System.Configuration.AppSettingsSection)conf.GetSection("appSettings");
                // Each key must already exist in the file: a missing one yields null here, the
                // exception skips conf.Save below, and no change is written.
                appSettings.Settings["LogLevel"].Value = ((int)this.LogLevel).ToString();
                appSettings.Settings["RefreshInterval"].Value = RefreshInterval.ToString();
                appSettings.Settings["EsUrl"].Value = EsUrl;
                appSettings.Settings["ServerUrl"].Value = ServerUrl;
                appSettings.Settings["ApiKey"].Value = ApiKey;

                conf.Save();
            }
            catch (System.Exception ex)
            {
                var exError =
                    " Error: " + ex.Message + ", " + ex.StackTrace + ". " + ex.InnerException?.Message;
                System.Diagnostics.EventLog.WriteEntry(LOG_SOURCE, "Can't save config '" + ConfigPath + "'. " + exError, System.Diagnostics.EventLogEntryType.Error, LOG_EVENT_ID);
            }
        }
    }
}
