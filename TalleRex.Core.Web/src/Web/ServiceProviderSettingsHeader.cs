// Carries the provider settings of a Web API call from its header to the services that TalleRex.Server's controllers create.
// The REST client (TalleRex.Base's ServiceProxy) sends them in the "X-TalleRex-Settings" header: the "name=value" lines
// as a JSON array, in base64 (UTF-8). It fills the `settings` of HostingServiceProviderWebServiceApiController and the
// `Settings` of HostingServiceProviderWebService on this path.
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalleRex.Providers;

namespace TalleRex.Core.Web
{
    public class ServiceProviderSettingsHeader : DelegatingHandler
    {
        public const string HeaderName = TalleRex.Base.BaseProxy.Base.ServiceProxy.SettingsHeader;

        private static readonly AsyncLocal<ServiceProviderSettingsSoapHeader> current = new AsyncLocal<ServiceProviderSettingsSoapHeader>();

        /// <summary>The settings of the request being served, or null outside a request that sent them.</summary>
        public static ServiceProviderSettingsSoapHeader Current => current.Value;

        public static ServiceProviderSettingsSoapHeader Read(HttpRequestMessage request)
        {
            if (!request.Headers.TryGetValues(HeaderName, out var values))
                return null;
            var json = Encoding.UTF8.GetString(Convert.FromBase64String(values.First()));
            return new ServiceProviderSettingsSoapHeader { Settings = JsonConvert.DeserializeObject<string[]>(json) };
        }

        /// <summary>Async, so that the settings stay with this request's flow and do not leak back to the caller.</summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            current.Value = Read(request);
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
