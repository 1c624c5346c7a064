using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public class IoTConnectionString
    {
        /// <summary>
        /// Text that is not valid JSON is taken as a bare hub connection string, leaving storage
        /// settings null.
        /// </summary>
        public static IoTConnectionString Parse(string str)
        {
            try
            {
                return JsonConvert.DeserializeObject<IoTConnectionString>(str);
            }
            catch
            {
                return new IoTConnectionString
                {
                    IotHub = str
                };
            }
        }

        public string IotHub { get; set; }
        public string Storage { get; set; }
        public string StorageContainer { get; set; }


        /// <summary>
        /// Emits JSON, so Parse reads the result back into all three fields.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>The blob container of the storage account that holds the devices' diagnostic bundles.</summary>
        public string GetDiagnosticBundlesContainer()
        {
            return DiagnosticBundlesContainer;
        }

        public const string DiagnosticBundlesContainer = "diagnostic-bundles";

        /// <summary>The partitions of the hub's built-in endpoint, when the setting names them (read before the
        /// endpoint itself has been reached).</summary>
        public int? PartitionCount { get; set; }

        /// <summary>The container the hub routes DEX events to, when not the StorageContainer.</summary>
        public string DexEventsContainer { get; set; }

        /// <summary>How many telemetry samples the agent sends in one message, when the setting names it (TalleRex.EnterpriseServer.Code's
        /// WindowsAgentController hands it to the device; 0 leaves the agent's own default).</summary>
        public int TelemetryBatchSize { get; set; }
    }
}
