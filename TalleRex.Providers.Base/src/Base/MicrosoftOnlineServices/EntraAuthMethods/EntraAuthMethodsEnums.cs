using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAuthMethods
{
    public enum AuthMethodType
    {
        Phone,
        Email,
        TemporaryAccessPass,
        MicrosoftAuthenticator,
        Fido2,
        SoftwareOath,
        WindowsHelloForBusiness
    }

    public enum AuthPhoneType
    {
    }
}
