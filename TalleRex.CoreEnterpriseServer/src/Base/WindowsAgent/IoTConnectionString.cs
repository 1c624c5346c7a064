/*
 * Holds the IoT hub and storage settings as one JSON string: Parse reads that form and ToString
 * writes it back.
 */
using Newtonsoft.Json;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public class IoTConnectionString
    {
        /// <summary>
        /// Text that fails to deserialize is kept whole as IotHub, so a plain non-JSON string
        /// yields IotHub only, with Storage and StorageContainer null.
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


        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
