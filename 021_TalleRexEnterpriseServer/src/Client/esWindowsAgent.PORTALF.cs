using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    // The call the portal's devices grid makes, as 023's esWindowsAgent/SetFriendlyName takes it. esWindowsAgent.6.cs holds
    // the same proxy among the calls it keeps out of the build (DiagnosticCollectionProfile); it goes when that part comes in.
    public partial class esWindowsAgent
    {
        public void SetFriendlyName(int deviceId, string friendlyName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esWindowsAgent/SetFriendlyName"), new { deviceId = deviceId, friendlyName = friendlyName }));
            if (!response.IsSuccess) throw response.GetException();
        }
    }
}
