using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Providers
{
    /// <summary>
    /// Marks a contract class whose public properties all travel as data members, without a
    /// [DataMember] on each of them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = true)]
    public class AutoDataContractAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a property of a service item that is kept with the item when it is stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class PersistentAttribute : Attribute
    {
    }

    /// <summary>
    /// A name and value, as the server hands back a provider's default settings.
    /// </summary>
    [Serializable]
    public class SettingPair
    {
        public SettingPair()
        {
        }

        public SettingPair(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// An item that a hosting service provider holds for a hosting space (a site, a mailbox, an
    /// organization...).
    /// </summary>
    [Serializable]
    public class ServiceProviderItem
    {
        public int Id { get; set; }

        public virtual string Name { get; set; }

        public int PackageId { get; set; }

        public int ServiceId { get; set; }

        public DateTime CreatedDate { get; set; }
    }

    /// <summary>
    /// What the server agent's services call on every provider.
    /// </summary>
    public interface IHostingServiceProvider
    {
        string[] Install();

        void Uninstall();

        bool IsInstalled();

        void ChangeServiceItemsState(ServiceProviderItem[] items, bool enabled);

        void DeleteServiceItems(ServiceProviderItem[] items);
    }

    /// <summary>
    /// Base of every hosting service provider: holds the settings the server agent hands it and
    /// the common steps that providers override.
    /// </summary>
    public abstract class HostingServiceProviderBase : IHostingServiceProvider
    {
        public RemoteServerSettings ServerSettings { get; set; } = new RemoteServerSettings();

        public ServiceProviderSettings ProviderSettings { get; set; } = new ServiceProviderSettings();

        public virtual string[] Install()
        {
            return new string[0];
        }

        public virtual void Uninstall()
        {
        }

        public abstract bool IsInstalled();

        public virtual void ChangeServiceItemsState(ServiceProviderItem[] items, bool enabled)
        {
        }

        public virtual void DeleteServiceItems(ServiceProviderItem[] items)
        {
        }
    }
}

namespace TalleRex.Providers.Base.Common
{
    /// <summary>The service item under the name the TalleRex.Providers.Base.* layer uses.</summary>
    [Serializable]
    public class ServiceProviderItem : TalleRex.Providers.ServiceProviderItem
    {
    }
}
