using System;

// The registrar data under the TalleRex.Providers.* names that the server-side provider uses.
namespace TalleRex.Providers.DomainRegistrar.Godaddy
{
    [Serializable]
    public class GodaddySettings : TalleRex.Providers.Base.DomainRegistrar.Godaddy.GodaddySettings
    {
    }

    [Serializable]
    public class Shopper : TalleRex.Providers.Base.DomainRegistrar.Godaddy.Shopper
    {
    }

    [Serializable]
    public class Contact : TalleRex.Providers.Base.DomainRegistrar.Godaddy.Contact
    {
    }

    [Serializable]
    public class DomainAvailableResult : TalleRex.Providers.Base.DomainRegistrar.Godaddy.DomainAvailableResult
    {
    }

    [Serializable]
    public class TopLevelDomain : TalleRex.Providers.Base.DomainRegistrar.Godaddy.TopLevelDomain
    {
    }

    [Serializable]
    public class DomainAgreement : TalleRex.Providers.Base.DomainRegistrar.Godaddy.DomainAgreement
    {
    }

    [Serializable]
    public class RegistredDomain : TalleRex.Providers.Base.DomainRegistrar.Godaddy.RegistredDomain
    {
    }
}
