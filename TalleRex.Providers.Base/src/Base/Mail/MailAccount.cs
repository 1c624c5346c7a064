using System;
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.Mail;

/// <summary>
/// A mail account of a hosting space; its Name is the address. Base of MailAlias.
/// </summary>
[Serializable]
public class MailAccount : TalleRex.Providers.Base.Common.ServiceProviderItem
{
    [Persistent]
    [SecretField]
    public string Password { get; set; }

    // Whether the account is an email security (gateway) user: EmailSecurityController.GetMailboxInfo sets it.
    public bool Security { get; set; }
}
