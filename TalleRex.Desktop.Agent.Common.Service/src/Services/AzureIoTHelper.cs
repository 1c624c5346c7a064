/*
 * Extension method that reads a named twin property as a string, returning null when the property
 * is absent or its value is null.
 */
namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public static class AzureIoTHelper
    {
        public static string Get(this Microsoft.Azure.Devices.Shared.TwinCollection twinProperties, string propertyName)
        {
            return twinProperties.Contains(propertyName)
                ? twinProperties[propertyName]?.ToString()
                : null;
        }
    }
}
