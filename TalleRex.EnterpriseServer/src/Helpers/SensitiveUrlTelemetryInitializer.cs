using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Helpers;

/// <summary>
/// Masks secret tokens embedded in request and dependency URLs before
/// Application Insights telemetry is ingested, so single-use credentials
/// never reach App Insights.
/// </summary>
public class SensitiveUrlTelemetryInitializer : ITelemetryInitializer
{
  public void Initialize(ITelemetry telemetry)
  {
    // Only request and dependency telemetry carry these URLs. All other telemetry types pass
    // through unchanged.
    switch (telemetry)
    {
      case RequestTelemetry request:
        if (request.Url != null)
        {
          request.Url = AiSecretNames.MaskUri(request.Url);
        }
        break;
      case DependencyTelemetry dependency:
        dependency.Data = AiSecretNames.MaskUrls(dependency.Data);
        if (dependency.Target != null)
        {
          // Target can also hold a URL with a token, so it is masked the same way as Data.
          dependency.Target = AiSecretNames.MaskUrls(dependency.Target);
        }
        break;
    }
  }
}
