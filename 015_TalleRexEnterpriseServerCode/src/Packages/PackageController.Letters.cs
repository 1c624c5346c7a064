using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// Summary letters of accounts and spaces.
    /// </summary>
    public partial class PackageController
    {
        public string BuildMessageBccField(params string[] bccAddresses)
        {
            // the addresses given, without empty ones or repeats, as MailHelper splits a recipient list (';' or ',')
            return string.Join(";", (bccAddresses ?? new string[0])
                .Where(address => !string.IsNullOrWhiteSpace(address))
                .Select(address => address.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase));
        }
    }
}
