/*
 * Lists the outcomes of routing a telemetry message, with Delivered as 0 followed by five other
 * results.
 */
namespace TalleRex.EnterpriseServer.Code.Telemetry
{
    public enum TelemetryRouteResult
    {
        Delivered = 0,
        NoSubscribers = 1,
        NotTelemetry = 2,
        NoDeviceName = 3,
        UnknownDevice = 4,
        InvalidJson = 5
    }
}
