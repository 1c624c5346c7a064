// Stands in for WSE 3.0's Microsoft.Web.Services3.PolicyAttribute: names the security policy that guards a web
// service class ([Policy("ServerPolicy")] on TalleRex.Providers.WebServices's services); TalleRex.EnterpriseServer's Authentication reads PolicyName.
using System;

namespace Microsoft.Web.Services3
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class PolicyAttribute : Attribute
    {
        public PolicyAttribute(string policyName)
        {
            PolicyName = policyName;
        }

        public string PolicyName { get; private set; }
    }
}
