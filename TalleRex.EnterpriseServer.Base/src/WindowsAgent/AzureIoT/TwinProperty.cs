namespace TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT
{
    /// <summary>
    /// A single key and value; the empty constructor leaves both null.
    /// </summary>
    public class TwinProperty
    {
        public TwinProperty() {}

        public TwinProperty(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
