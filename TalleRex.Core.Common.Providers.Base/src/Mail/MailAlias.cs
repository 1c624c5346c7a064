/*
 * Extends the mail account type with one extra string, ForwardTo.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Mail
{
    [AutoDataContract]
    public class MailAlias : MailAccount
    {
        public string ForwardTo { get; set; }
    }
}
