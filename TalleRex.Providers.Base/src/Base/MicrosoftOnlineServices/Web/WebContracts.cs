using System;

// Result types that the provider interfaces name.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Web
{
    [Serializable]
    public class AzureAppServiceBackupItem
    {
    }

    [Serializable]
    public class AzureAppServiceCertificateItem
    {
    }

    [Serializable]
    public class AzureAppServiceItem
    {
    }
}
