using Newtonsoft.Json;

namespace TalleRex.Portal
{
    /// <summary>
    /// TalleRex.Providers.Base holds two copies of some provider models (TalleRex.Providers.HostedSolution and TalleRex.Providers.Base.*)
    /// with the same member names; the proxies carry one, some shared controls the other. Copies a model into the
    /// other copy through its JSON form (the form the proxy sends anyway).
    /// </summary>
    public static class ProviderModelConvert
    {
        public static T To<T>(object source)
        {
            return source == null ? default(T) : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
        }
    }
}
