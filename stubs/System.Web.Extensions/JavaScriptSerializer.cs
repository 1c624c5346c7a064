// Stand-in for System.Web.Script.Serialization.JavaScriptSerializer (System.Web.Extensions, .NET
// Framework only) on targets without it. Only the members the project calls; Newtonsoft.Json does
// the work, matching property names without regard to case as the original does.
using Newtonsoft.Json;

namespace System.Web.Script.Serialization
{
    public class JavaScriptSerializer
    {
        public T Deserialize<T>(string input)
        {
            return JsonConvert.DeserializeObject<T>(input);
        }

        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
