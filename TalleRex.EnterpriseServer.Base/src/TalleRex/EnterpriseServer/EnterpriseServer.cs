/*
 * Defines shared enums for user roles, package and schedule states, IP address pools, maintenance
 * mode, VM template keys, domain types, login and restore options, account and package demands and
 * Intune compliance, plus a string-keyed settings interface. Every enum member carries an explicit
 * number, so the numeric values stay fixed whatever order the members are listed in.
 */
using System;
using System.Xml.Serialization;
using TalleRex.Providers.Common;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer
{
	#region Enums
	public enum UserRole
	{
		Administrator = 1,
		Reseller = 2,
		User = 3,
        ResellerCSR = 4,
        PlatformCSR = 5,
		ResellerHelpdesk = 6,
		PlatformHelpdesk = 7
	}

	public enum PackageStatus
	{
		Active = 1,
		Suspended = 2,
		Cancelled = 3,
		New = 4
	}

	public enum ScheduleStatus
	{
		Idle = 1,
		Running = 2
	}

	public enum SchedulePriority
	{
		Highest = 1,
		AboveNormal = 2,
		Normal = 3,
		BelowNormal = 4,
		Lowest = 5
	}

	public enum ScheduleType
	{
		OneTime = 0,
		Interval = 1,
		Daily = 2,
		Weekly = 3,
		Monthly = 4
	}

	public enum ScheduleTaskParameterType
	{
		String = 0,
		Integer = 1,
		Boolean = 2,
		DateTime = 3
	}

	public enum IPAddressPool
	{
		None = 0,
		General = 1,
		WebSites = 2,
		VpsExternalNetwork = 3,
		VpsManagementNetwork = 4,
		PhoneNumbers = 5,
		LocationIPAddresses = 6
	}

	public enum MaintenanceMode
	{
		Off = 0,
		Starting = 1,
		On = 2
	}

	public enum VmTemplateParameterKey
	{
		Cpu = 1,
		Hdd = 2,
		Ram = 3,
        Generation = 4,
        HddIoPsMin = 5,
        HddIoPsMax = 6,
        Snapshots = 7,
        DvdInstalled = 8,
        BootFromCd = 9,
        NumLock = 10,
        DisableSecureBoot = 11,
        DynamicMemory = 12,
        DynamicMemoryMin = 13,
        DynamicMemoryMax = 14,
        DynamicMemoryBuffer = 15,
        DynamicMemoryWeight = 16
    }

	public enum DomainType
	{
		Domain = 0,
		SubDomain = 1,
		ProviderSubDomain = 2,
		DomainPointer = 3
	}

    public enum ExternalLoginType
    {
        Microsoft = 1,
    }

    public enum UserRestoreTypes
	{
		Email = 0,
		Sms = 1,
		// The portal's name of Sms (the code goes by text message or call).
		SmsOrCall = Sms
    }

    /// <summary>
    /// The flag values are distinct powers of two starting at 2, so several checks can be combined
    /// with |. For example, IsActive | IsAdmin is 6, and no member uses 1.
    /// </summary>
    [Flags]
	public enum DemandAccount
	{
		IsActive = 2,
		IsAdmin = 4,
		IsReseller = 8,
        IsPlatformCSR = 16,
        IsPlatformHelpdesk = 32,
        IsResellerCSR = 64,
        IsResellerHelpdesk = 128
    }

    [Flags]
	public enum DemandPackage
	{
		IsActive = 1
	}

    public enum IntuneCompliantStatus
    {
        NotAvailable = 0,
        Compliant = 1,
        NotCompliant = 2
    }
    #endregion


    public interface IKeyValueBunch
    {
        /// <summary>
        /// The indexer is marked to be skipped by JSON and XML serialization. GetAllKeys supplies
        /// the keys for walking the settings by name.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        string this[string settingName] { get; set; }

        string[] GetAllKeys();
    }
}
