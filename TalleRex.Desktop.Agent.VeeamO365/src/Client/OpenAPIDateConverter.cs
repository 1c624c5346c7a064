using Newtonsoft.Json.Converters;

namespace TalleRex.Desktop.Agent.VeeamO365.Client
{
    /// <summary>
    /// Reads and writes a date without its time part ("yyyy-MM-dd").
    /// </summary>
    public class OpenAPIDateConverter : IsoDateTimeConverter
    {
        public OpenAPIDateConverter()
        {
            DateTimeFormat = "yyyy-MM-dd";
        }
    }
}
