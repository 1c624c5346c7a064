/*
 * Password reminder letter holding a restore code, the user under the name user, the reseller and
 * the geolocation. The Email flag is marked IgnoreStatement.
 */
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class PasswordReminderLetter : StatementModel
{
    [IgnoreStatement]
    public bool Email { get; set; }

    public string RestoreCode { get; set; }

    [Statement(PropertyName = "user")]
    public UserInfoInternal User { get; set; }

    public UserInfo Reseller { get; set; }

    [Statement(PropertyName = "Location")]
    public IPGeolocationData Location { get; set; }
}
