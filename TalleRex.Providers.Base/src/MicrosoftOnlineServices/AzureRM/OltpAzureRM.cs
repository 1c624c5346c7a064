/*
 * Plain data holders for Azure Resource Manager objects: activity log entries, locations,
 * workspaces with their shared keys, resources, resource groups, role definitions and assignments,
 * and virtual networks with their subnets. Most classes only carry values. The activity item,
 * workspace and virtual network constructors fill their collections with empty ones, so a fresh
 * instance has no null list or array. Some properties carry a PsObjectProperty attribute, and a
 * few of those give a Name that differs from the property's own name, such as "ResourceId" on Id.
 */
namespace TalleRex.Providers.MicrosoftOnlineServices.AzureRM
{
	using System;
	using System.Collections.Generic;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	using TalleRex.Providers.Common;
	using TalleRex.Providers.Common.Attributes;

	public class AzureActivityItem
	{
		public string Table { get; set; }
		public string TenantId { get; set; }
		public DateTime TimeGenerated { get; set; }
		public string SourceSystem { get; set; }
		public string ResourceId { get; set; }
		public string Type { get; set; }
		public string OperationName { get; set; }
		public string Level { get; set; }
		public string ActivityStatus { get; set; }
		public string CorrelationId { get; set; }
		public string Caller { get; set; }
		public string Category { get; set; }
		public List<string[]> Properties { get; set; }
		public DateTime EventSubmissionTimestamp { get; set; }
		public string OperationId { get; set; }
		public string ResourceProvider { get; set; }
		public string Resource { get; set; }
		public string EventDataId { get; set; }

		public AzureActivityItem()
		{
			// Starting with an empty list lets callers add property rows straight away without a
			// null check.
			Properties = new List<string[]>();
		}
	}

	[System.Serializable]
	public class AzureLocation
	{
		[PsObjectProperty(null)]
		public string Location { get; set; }

		[PsObjectProperty(null)]
		public string Displayname { get; set; }
	}

	public class AzureOMSWorkspace
	{
		public string Id { get; set; }
		public string LocationName { get; set; }
		public string LocationDisplayname { get; set; }
		public string Name { get; set; }
		public int RetentionInDays { get; set; }
		public string SkuName { get; set; }
		public string GroupName { get; set; }
		public string[] WindowsEventLogs { get; set; }
		public string CustomerId { get; set; }

		public AzureOMSWorkspace()
		{
			// A zero-length array rather than null, so callers can enumerate or read Length on a
			// fresh workspace.
			WindowsEventLogs = new string[0];
		}
	}
	
	public class AzureOmsWorkspaceSharedKeys
	{
		public string PrimarySharedKey { get; set; }
		public string SecondarySharedKey { get; set; }
	}

	[System.Serializable]
	public class AzureResource
	{
		/// <summary>
		/// The attribute supplies the alternate name "ResourceName" for this property; the same
		/// pattern follows for Id, Type and GroupName.
		/// </summary>
		[PsObjectProperty(null, Name="ResourceName")]
		public string Name { get; set; }

		/// <summary>
		/// Every '/' becomes '-', for example "vnet1/subnet1" gives "vnet1-subnet1". Name must be
		/// set first, because a null Name throws NullReferenceException.
		/// </summary>
		public string NameNormalized
		{
			get
			{
				// replace slashes in name or get error when using in URLs
				return this.Name.Replace("/", "-");
			}
		}
		
		[PsObjectProperty(null, Name="ResourceId")]
		public string Id { get; set; }
		
		[PsObjectProperty(null, Name="ResourceType")]
		public string Type { get; set; }
		
		[PsObjectProperty(null, Name="ResourceGroupName")]
		public string GroupName { get; set; }
		
		[PsObjectProperty(null)]
		public string Location { get; set; }
		
		public string LocationDisplayname { get; set; }

		[PsObjectProperty(null)]
		public string SubscriptionId { get; set; }
	}

	public class AzureResourceGroup
	{
		public string LocationName { get; set; }
		public string Name { get; set; }
	}

	public class AzureRoleDefinition
	{
		public string RoleName { get; set; }
		public string Decription { get; set; }
	}

	public class AzureUserRoleAssignment
	{
		public string UserPrincipalName { get; set; }
		public string UserDisplayName { get; set; }
		public string RoleName { get; set; }
		public bool Locked { get; set; }
	}

	public class AzureVirtualNetwork
	{
		public string LocationName { get; set; }
		public string Name { get; set; }
		public string AddressRange { get; set; }
		public AzureSubnet[] Subnets { get; set; }

		public AzureVirtualNetwork()
		{
			// Starts as an empty array so a network with no subnets can be enumerated without a
			// null check.
			Subnets = new AzureSubnet[0];
		}

	}

	public class AzureSubnet
	{
		public string Name { get; set; }
		public string AddressRange { get; set; }
	}
}
