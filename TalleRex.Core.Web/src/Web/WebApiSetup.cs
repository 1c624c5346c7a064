// The Web API 2 start of a TalleRex web program, which Services.Init calls (WebApiSetup.InitWebApi) and the server
// agent's Global.asax reaches: registers the attribute routes of the
// controllers ([RoutePrefix]/[Route]), found also in the assemblies AssemblyLoader loads (WebApiAssemblyResolver), the
// Basic-auth filter (WebApiAuthentication) and the settings header; answers are JSON by property name.
using System.Web.Http;
using System.Web.Http.Dispatcher;

namespace TalleRex.Core.Web
{
    public static class WebApiSetup
    {
        public static void InitWebApi()
        {
            GlobalConfiguration.Configure(Register);
        }

        public static void Register(HttpConfiguration config)
        {
            config.Services.Replace(typeof(IAssembliesResolver), new WebApiAssemblyResolver());
            config.MapHttpAttributeRoutes();
            config.Filters.Add(new WebApiAuthentication());
            config.MessageHandlers.Add(new ServiceProviderSettingsHeader());
            // The enterprise server's client (TalleRex.CoreEsToServerProxy) reads answers by property name; Web API's own resolver would write
            // a [Serializable] data class (DnsRecord, ...) by its fields ("<RecordData>k__BackingField").
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new ContractResolver();
        }

        /// <summary>Data by property name, without the members marked [IgnoreMember] (keys and local state).</summary>
        class ContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (System.Attribute.IsDefined(member, typeof(TalleRex.Providers.IgnoreMemberAttribute), true))
                    property.Ignored = true;
                return property;
            }
        }
    }
}
