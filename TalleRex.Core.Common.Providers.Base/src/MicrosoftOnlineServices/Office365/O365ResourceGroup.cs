/*
 * Names a resource group by integer id and name.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365ResourceGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
