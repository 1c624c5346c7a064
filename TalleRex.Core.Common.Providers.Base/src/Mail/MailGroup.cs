/*
 * Provider item with an enabled flag and Members, which starts as an empty array.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Mail
{
    [AutoDataContract]
    public class MailGroup : ServiceProviderItem
    {

        public bool Enabled { get; set; }
        public string[] Members { get; set; } = new string[0];
    }
}
