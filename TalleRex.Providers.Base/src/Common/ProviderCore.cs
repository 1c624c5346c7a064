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

        SettingPair[] GetProviderDefaultSettings();

        ServiceProviderItemDiskSpace[] GetServiceItemsDiskSpace(ServiceProviderItem[] items);

        ServiceProviderItemBandwidth[] GetServiceItemsBandwidth(ServiceProviderItem[] items, DateTime since);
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

        /// <summary>What is missing when IsInstalled is false; null when the provider says nothing more.</summary>
        public virtual string NotInstalledErrorMessage()
        {
            return null;
        }

        public virtual void ChangeServiceItemsState(ServiceProviderItem[] items, bool enabled)
        {
        }

        public virtual void DeleteServiceItems(ServiceProviderItem[] items)
        {
        }

        /// <summary>The settings a new service of this provider starts with; none unless a provider says.</summary>
        public virtual SettingPair[] GetProviderDefaultSettings()
        {
            return new SettingPair[0];
        }

        /// <summary>Disk space the items use; providers that measure it override this.</summary>
        public virtual ServiceProviderItemDiskSpace[] GetServiceItemsDiskSpace(ServiceProviderItem[] items)
        {
            return new ServiceProviderItemDiskSpace[0];
        }

        /// <summary>Traffic of the items since a date; providers that measure it override this.</summary>
        public virtual ServiceProviderItemBandwidth[] GetServiceItemsBandwidth(ServiceProviderItem[] items, DateTime since)
        {
            return new ServiceProviderItemBandwidth[0];
        }
    }

    /// <summary>Disk space of one service item; the server agent hands it on.</summary>
    /// <summary>
    /// The service item as the server agent's web services receive it (TalleRex.Server's ServiceProviderController
    /// takes arrays of it and hands them on to IHostingServiceProvider as ServiceProviderItem[]).
    /// </summary>
    [Serializable]
    public class SoapServiceProviderItem : ServiceProviderItem
    {
    }

    [Serializable]
    public class ServiceProviderItemDiskSpace
    {
    }

    /// <summary>Bandwidth of one service item; the server agent hands it on.</summary>
    [Serializable]
    public class ServiceProviderItemBandwidth
    {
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
