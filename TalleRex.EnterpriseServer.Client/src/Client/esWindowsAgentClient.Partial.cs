/*
 * Wraps the server's Windows agent operations (device tickets, process rings and diagnostic
 * bundles, analyses, timelines, artifacts and feedback) as client calls that each send one HTTP
 * POST. Every operation comes as a pair: a blocking method and an async method with the Async
 * suffix. Both build the endpoint address with EnviromentHelper.GetUri from a relative path and
 * post a payload through SendPostRequestAsync with true as the last argument. When the returned
 * result has IsSuccess false, they throw the exception it supplies; otherwise they return its
 * Data. The methods share no state, so the pairs can be called in any order.
 */
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
namespace TalleRex.EnterpriseServer.Client;
public partial class esWindowsAgent
{
    /// <summary>
    /// Blocking form: the request runs inside AsyncHelpers.RunSync, which hands back the finished
    /// result so this method can inspect it before returning.
    /// </summary>
    public DeviceTicketInfo[] GetDeviceTickets(int deviceId, bool refresh = false)
    {
        // The payload is an anonymous object whose property names come from the parameter names,
        // so renaming deviceId or refresh renames the field that is sent.
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<DeviceTicketInfo[]>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDeviceTickets")}", new { deviceId, refresh }, true));
        // A failed call never returns partial data: the exception built by the result is thrown
        // and Data is not read.
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async twin of the method above, with the same path, payload and failure handling; a change
    /// to either must be mirrored in the other so both keep sending the same request.
    /// </summary>
    public async Task<DeviceTicketInfo[]> GetDeviceTicketsAsync(int deviceId, bool refresh = false)
    {
        var result = await SendPostRequestAsync<DeviceTicketInfo[]>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDeviceTickets")}", new { deviceId, refresh }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Unlike the other operations, the payload here is the bare deviceId integer rather than an
    /// object with named properties.
    /// </summary>
    public DeviceProcessRingInfo GetDeviceProcessRing(int deviceId)
    {
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<DeviceProcessRingInfo>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDeviceProcessRing")}", deviceId, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of the process ring request, again posting the bare integer, so a server
    /// expecting a named field would not match either form.
    /// </summary>
    public async Task<DeviceProcessRingInfo> GetDeviceProcessRingAsync(int deviceId)
    {
        var result = await SendPostRequestAsync<DeviceProcessRingInfo>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDeviceProcessRing")}", deviceId, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// days defaults to 14 and orgItemId to null. C# compiles default values into each call site,
    /// so changing a default only affects callers after they are recompiled.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticSignatureFleet GetDiagnosticSignatureFleet(string signature, int days = 14, int? orgItemId = null)
    {
        // signature, days and orgItemId travel as one object; when orgItemId is omitted the
        // property is still present with a null value.
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticSignatureFleet>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosticSignatureFleet")}", new { signature, days, orgItemId }, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of the signature fleet request, with the same defaults of 14 days and no
    /// organisation item.
    /// </summary>
    public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticSignatureFleet> GetDiagnosticSignatureFleetAsync(string signature, int days = 14, int? orgItemId = null)
    {
        var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticSignatureFleet>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosticSignatureFleet")}", new { signature, days, orgItemId }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Fetches one diagnostic bundle by bundleId, optionally scoped by orgItemId, and returns the
    /// deserialized bundle information.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticBundleInfo GetDeviceDiagnosticBundle(int bundleId, int? orgItemId = null)
    {
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticBundleInfo>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDiagnosticBundle")}", new { bundleId, orgItemId }, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of the bundle fetch, posting the same two properties.
    /// </summary>
    public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticBundleInfo> GetDeviceDiagnosticBundleAsync(int bundleId, int? orgItemId = null)
    {
        var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticBundleInfo>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDeviceDiagnosticBundle")}", new { bundleId, orgItemId }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// complaint is sent as given, with no trimming or null check here. ticketId and orgItemId are
    /// both optional and go out as null when left out, so a caller such as
    /// AnalyseDiagnosticBundle(7, "slow") sends bundleId 7, the text, and two nulls.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo AnalyseDiagnosticBundle(int bundleId, string complaint, int? orgItemId = null, int? ticketId = null)
    {
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo>($"{EnviromentHelper.GetUri("esWindowsAgent/AnalyseDiagnosticBundle")}", new { bundleId, complaint, orgItemId, ticketId }, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of the analysis request, carrying the same four properties.
    /// </summary>
    public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo> AnalyseDiagnosticBundleAsync(int bundleId, string complaint, int? orgItemId = null, int? ticketId = null)
    {
        var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo>($"{EnviromentHelper.GetUri("esWindowsAgent/AnalyseDiagnosticBundle")}", new { bundleId, complaint, orgItemId, ticketId }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Returns an array of analyses for one bundle, in whatever order Data was deserialized; this
    /// method does not sort or filter it.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo[] GetDiagnosticBundleAnalyses(int bundleId, int? orgItemId = null)
    {
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo[]>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosticBundleAnalyses")}", new { bundleId, orgItemId }, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of the analyses list request.
    /// </summary>
    public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo[]> GetDiagnosticBundleAnalysesAsync(int bundleId, int? orgItemId = null)
    {
        var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo[]>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosticBundleAnalyses")}", new { bundleId, orgItemId }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Posts the same bundleId and orgItemId pair as the list call, but to a separate endpoint that
    /// returns a single analysis instead of an array.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo GetLatestDiagnosticBundleAnalysis(int bundleId, int? orgItemId = null)
    {
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo>($"{EnviromentHelper.GetUri("esWindowsAgent/GetLatestDiagnosticBundleAnalysis")}", new { bundleId, orgItemId }, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of the latest analysis request.
    /// </summary>
    public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo> GetLatestDiagnosticBundleAnalysisAsync(int bundleId, int? orgItemId = null)
    {
        var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticAnalysisInfo>($"{EnviromentHelper.GetUri("esWindowsAgent/GetLatestDiagnosticBundleAnalysis")}", new { bundleId, orgItemId }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Same bundleId and orgItemId payload, targeting the timeline endpoint and deserializing into
    /// a timeline object.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticTimelineInfo GetLatestDiagnosticBundleTimeline(int bundleId, int? orgItemId = null)
    {
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticTimelineInfo>($"{EnviromentHelper.GetUri("esWindowsAgent/GetLatestDiagnosticBundleTimeline")}", new { bundleId, orgItemId }, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of the timeline request.
    /// </summary>
    public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticTimelineInfo> GetLatestDiagnosticBundleTimelineAsync(int bundleId, int? orgItemId = null)
    {
        var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DeviceDiagnosticTimelineInfo>($"{EnviromentHelper.GetUri("esWindowsAgent/GetLatestDiagnosticBundleTimeline")}", new { bundleId, orgItemId }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// path is forwarded untouched alongside bundleId, so any validation or normalisation of it is
    /// left to the receiving side.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticBundleArtifact GetDiagnosticBundleArtifact(int bundleId, string path, int? orgItemId = null)
    {
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticBundleArtifact>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosticBundleArtifact")}", new { bundleId, path, orgItemId }, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of the artifact request, with the same three properties.
    /// </summary>
    public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticBundleArtifact> GetDiagnosticBundleArtifactAsync(int bundleId, string path, int? orgItemId = null)
    {
        var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticBundleArtifact>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosticBundleArtifact")}", new { bundleId, path, orgItemId }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Deletion reports through the returned bool. A false value arrives without an exception
    /// whenever the call itself succeeded, so callers must check the value and not rely on catching
    /// errors alone.
    /// </summary>
    public bool DeleteDiagnosticBundleAnalysis(int analysisId, int? orgItemId = null)
    {
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<bool>($"{EnviromentHelper.GetUri("esWindowsAgent/DeleteDiagnosticBundleAnalysis")}", new { analysisId, orgItemId }, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of analysis deletion; the same distinction between a thrown failure and a false
    /// result applies.
    /// </summary>
    public async Task<bool> DeleteDiagnosticBundleAnalysisAsync(int analysisId, int? orgItemId = null)
    {
        var result = await SendPostRequestAsync<bool>($"{EnviromentHelper.GetUri("esWindowsAgent/DeleteDiagnosticBundleAnalysis")}", new { analysisId, orgItemId }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Deletes by bundleId rather than analysisId; the payload shape otherwise matches the analysis
    /// deletion.
    /// </summary>
    public bool DeleteDeviceDiagnosticBundle(int bundleId, int? orgItemId = null)
    {
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<bool>($"{EnviromentHelper.GetUri("esWindowsAgent/DeleteDeviceDiagnosticBundle")}", new { bundleId, orgItemId }, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of bundle deletion.
    /// </summary>
    public async Task<bool> DeleteDeviceDiagnosticBundleAsync(int bundleId, int? orgItemId = null)
    {
        var result = await SendPostRequestAsync<bool>($"{EnviromentHelper.GetUri("esWindowsAgent/DeleteDeviceDiagnosticBundle")}", new { bundleId, orgItemId }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// verdict is an enum value placed in the payload under the name verdict, and actualCause is
    /// sent as given. The returned feedback record comes back from the same request, so no
    /// follow-up fetch is needed to see what was stored.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticAnalysisFeedback SubmitDiagnosisFeedback(int analysisId, TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosisFeedbackVerdict verdict, string actualCause, int? orgItemId = null)
    {
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticAnalysisFeedback>($"{EnviromentHelper.GetUri("esWindowsAgent/SubmitDiagnosisFeedback")}", new { analysisId, verdict, actualCause, orgItemId }, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of feedback submission, with the same four properties.
    /// </summary>
    public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticAnalysisFeedback> SubmitDiagnosisFeedbackAsync(int analysisId, TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosisFeedbackVerdict verdict, string actualCause, int? orgItemId = null)
    {
        var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticAnalysisFeedback>($"{EnviromentHelper.GetUri("esWindowsAgent/SubmitDiagnosisFeedback")}", new { analysisId, verdict, actualCause, orgItemId }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Reads all feedback entries attached to one analysisId as an array.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticAnalysisFeedback[] GetDiagnosisFeedback(int analysisId, int? orgItemId = null)
    {
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () =>
            await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticAnalysisFeedback[]>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosisFeedback")}", new { analysisId, orgItemId }, true));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
    /// <summary>
    /// Async form of the feedback read, the last pair in the class, following the same send, check
    /// and return pattern.
    /// </summary>
    public async Task<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticAnalysisFeedback[]> GetDiagnosisFeedbackAsync(int analysisId, int? orgItemId = null)
    {
        var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics.DiagnosticAnalysisFeedback[]>($"{EnviromentHelper.GetUri("esWindowsAgent/GetDiagnosisFeedback")}", new { analysisId, orgItemId }, true);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
}
