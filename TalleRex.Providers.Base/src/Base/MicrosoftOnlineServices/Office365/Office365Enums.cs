using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    [Flags]
    public enum O365UserRoles
    {
        None = 0,
        UserOnly = 1,
        CompanyAdministrator = 2,
        BillingAdministrator = 4,
        ExchangeServiceAdministrator = 8,
        HelpdeskAdministrator = 16,
        LyncServiceAdministrator = 32,
        ServiceAdministrator = 64,
        SharepointServiceAdministrator = 128,
        UserAccountAdministrator = 256,
        Unsupported = 512,
        User = 1024,
        GlobalAdministrator = 2048,
        ExchangeAdministrator = 4096,
        PasswordAdministrator = 8192,
        SharePointAdministrator = 16384,
        UserManagementAdministrator = 32768,
        GlobalAdmin = 65536
    }
}
