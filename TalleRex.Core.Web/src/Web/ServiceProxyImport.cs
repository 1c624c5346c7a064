// ServiceProxy.Import, which the WCF and Web API inner proxies hand their call results to.
namespace TalleRex.Core.Web
{
    public partial class ServiceProxy
    {
        /// <summary>
        /// The results of a call as the proxy's callers take them. The inner proxies already read them into the
        /// proxy's own types, so they are handed on as they are.
        /// </summary>
        public static object[] Import(object[] results)
        {
            return results;
        }
    }
}
