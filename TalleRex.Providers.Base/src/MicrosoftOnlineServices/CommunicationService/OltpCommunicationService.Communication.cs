/*
 * Data contracts for a tenant communication and service-health service. The types cover events
 * with their messages, event containers keyed by region, tenant domain or tenant id, registration
 * data, service and feature health, and tenant company details. The callback types at the end
 * reshape dictionaries into arrays of key/value items: TenantDomainEventList turns a
 * TenantDomainEventInfo into one TenantDomainEventItem per domain. Each item then splits that
 * domain's events into four typed arrays by runtime type. Members marked internal and without
 * DataMember stay out of the serialized form.
 */
namespace TalleRex.Providers.MicrosoftOnlineServices.CommunicationService
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;


	#region core service methods
	/// <summary>
	///  Communication event.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	[KnownType(typeof(Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.InternalMessageCenterMessage))]
	[KnownType(typeof(Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.MessageCenterMessage))]
	[KnownType(typeof(Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident))]
	[KnownType(typeof(Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.PlannedMaintenance))]
	public class Event
	{
		/// <summary>
		/// The KnownType attributes above let the data contract serializer read and write those
		/// four Exchange types wherever an Event is declared, such as in Messages arrays' owners
		/// and the event arrays below.
		/// </summary>
		[DataMember]
		public string Id { get; set;}

		[DataMember]
		public string Title { get; set;}

		[DataMember]
		public DateTime StartTime { get; set;}

		[DataMember]
		public DateTime? EndTime { get; set;}

		[DataMember]
		public string Status { get; set;}

		// messages of communication
		[DataMember]
		public Message[] Messages { get; set;}
		
		[DataMember]
		public DateTime LastUpdatedTime { get; set;}

		/// <summary>
		/// Not a DataMember, so this flag is never serialized and is lost on a round trip.
		/// </summary>
		internal bool OutOfScope { get; set; }
	}

	/// <summary>
	///  Communication event info.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class EventInfo : EventInfoBase
	{
		[DataMember]
		public Event[] Events { get; set; }
	}

	/// <summary>
	///  Communication event info base.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class EventInfoBase
	{
		[DataMember]
		public string LastCookie { get; set; }

		[DataMember]
		public EventInfoType EventInfoType { get; set; }

		[DataMember]
		public bool ServiceInfoChanged { get; set; }

		/// <summary>
		/// Neither of these two times is a DataMember, so both exist only in memory.
		/// </summary>
		internal DateTime LastRefreshTime { get; set; }

		internal DateTime ServiceInfoLastChangedTime { get; set; }
	}


	/// <summary>
	///  Communication info.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class Message
	{
		[DataMember]
		public DateTime PublishedTime { get; set;}

		[DataMember]
		public string MessageText { get; set; }
	}


	/// <summary>
	///  Alert details.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class MosAlertDetails
	{
		/// <summary>
		/// Assigns each parameter to its same-named property with no checks, so nulls and empty
		/// strings are stored as given. There is no parameterless constructor.
		/// </summary>
		public MosAlertDetails(
			  string incidentFriendlyId, 
			  string affectedRegions, 
			  string sieTitle,
			  DateTime? nextCommunicationDate,
			  string issueDescription, 
			  string technicalIssueDescription,
			  int? affectedTenantCount,
			  DateTime createdOn, 
			  DateTime? editedOn,
			  int mosAlertId
		  )
		{
			this.AffectedRegions = affectedRegions;
			this.AffectedTenantCount = affectedTenantCount;
			this.CreatedOn = createdOn;
			this.EditedOn = editedOn;
			this.IncidentFriendlyId = incidentFriendlyId;
			this.IssueDescription = issueDescription;
			this.NextCommunicationDate = nextCommunicationDate;
			this.SIETitle = sieTitle;
			this.TechnicalIssueDescription = technicalIssueDescription;
			this.MosAlertId = mosAlertId;
		}

		[DataMember]
		public string IncidentFriendlyId { get; set; }

		[DataMember]
		public string AffectedRegions { get; set; }

		[DataMember]
		public string SIETitle { get; set; }

		[DataMember]
		public DateTime? NextCommunicationDate { get; set; }

		[DataMember]
		public string IssueDescription { get; set; }

		[DataMember]
		public string TechnicalIssueDescription { get; set; }

		[DataMember]
		public int? AffectedTenantCount { get; set; }

		[DataMember]
		public DateTime CreatedOn { get; set; }

		[DataMember]
		public DateTime? EditedOn { get; set; }

		[DataMember]
		public int MosAlertId { get; set; }
	}

	/// <summary>
	///  Information about registered user.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class O365UserInfo : TenantCompanyInfo
	{
		[DataMember]
		public string UserId { get; set; }

		[DataMember]
		public bool IsServiceHealthAccessAllowed{ get; set; }

		/// <summary>
		/// The base constructor stores company, tenant type, SKUs and service instances. Only
		/// UserId is set here, so IsServiceHealthAccessAllowed starts false until set.
		/// </summary>
		public O365UserInfo(string userId, 	Guid companyId,	TenantType tenantType, string[] skus, string[] serviceInstances):base(companyId, tenantType, skus, serviceInstances)
		{
			UserId = userId;
		}
	}

	/// <summary>
	///  Event Info grouped by Region.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class RegionalEventInfo : EventInfoBase
	{
		[DataMember]
		public Dictionary<string, Event[]> EventsByRegion { get; set; }
	}

	/// <summary>
	///  Communication service registration data.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class RegistrationInfo
	{
		[DataMember]
		public Dictionary<Uri, IEnumerable<Guid>> ServiceEndPointMapping { get; set; }

		[DataMember]
		public string RegistrationCookie { get; set; }

		[DataMember]
		public Dictionary<string, Guid> DomainToCompanyIdMapping { get; set; }

		[DataMember]
		public EventType[] SupportedEventTypes { get; set; }

		[DataMember]
		public string[] Regions { get; set; }
	}
	#endregion core service methods


	#region service health methods
	/// <summary>
	///  Specific service feature status.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class ServiceFeatureHealthStatus
	{
		[DataMember]
		public string FeatureName { get; set; }

		[DataMember]
		public ServiceStatus Status { get; set; }

		[DataMember]
		public string InternalName { get; set; }
	}

	/// <summary>
	///  Service helath status.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class ServiceHealthStatus
	{
		[DataMember]
		public string ServiceName { get; set; }

		[DataMember]
		public ServiceStatus Status { get; set; }

		[DataMember]
		public ServiceFeatureHealthStatus[] ServiceFeatureStatus { get; set; }

		[DataMember]
		public string InternalName { get; set; }
	}
	#endregion service health methods


	#region call back service interface
	/// <summary>
	///  Event list grouped by tenant domain.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class TenantDomainEventList{

		/// <summary>
		/// Leaves Events null.
		/// </summary>
		public TenantDomainEventList(){}

		/// <summary>
		/// A null argument gives an empty Events array instead of null. Otherwise each dictionary
		/// entry becomes one item, so two domains yield two items, in the dictionary's enumeration
		/// order. A null EventsByTenantDomain makes Select throw ArgumentNullException.
		/// </summary>
		public TenantDomainEventList(TenantDomainEventInfo tenantDomainEventInfo)
		{
			if (tenantDomainEventInfo == null)
			{
				this.Events = new TenantDomainEventItem[0];
				return;
			}

			this.Events = tenantDomainEventInfo.EventsByTenantDomain.Select(d => new TenantDomainEventItem(d.Key, d.Value)).ToArray();
		}

		[DataMember]
		public TenantDomainEventItem[] Events { get; set; }
	}

	/// <summary>
	///  Combined event collection.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class TenantDomainEventItem
	{
		/// <summary>
		/// Leaves every array null, unlike the other constructor.
		/// </summary>
		public TenantDomainEventItem(){}

		/// <summary>
		/// The four filters run separately over the same array, so an event lands in every array
		/// whose type it is an instance of. An event matching none of the four is dropped. For
		/// example, [Incident, PlannedMaintenance, plain Event] gives one Incident, one
		/// PlannedMaintenance, two empty arrays, and the plain Event appears nowhere.
		/// </summary>
		public TenantDomainEventItem(string key, Event[] value)
		{
			this.DomainName = key;
			this.Incidents = FilterEvents<Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident>(value);
			this.MessageCenterMessagees = FilterEvents<Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.MessageCenterMessage>(value);
			this.InternalMessageCenterMessages = FilterEvents<Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.InternalMessageCenterMessage>(value);
			this.PlannedMaintenances = FilterEvents<Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.PlannedMaintenance>(value);
		}

		/// <summary>
		/// A null array gives an empty result. Null elements fail the 'is' test and are skipped.
		/// The order of matching events is kept.
		/// </summary>
		private static T[] FilterEvents<T>(Event[] value)
		{
			if (value == null)
				return new T[0];

			return value.Where(e => e is T).Cast<T>().ToArray();
		}

		[DataMember]
		public string DomainName { get; set; }

		[DataMember]
		public Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.Incident[] Incidents { get; set; }

		[DataMember]
		public Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.MessageCenterMessage[] MessageCenterMessagees { get; set; }

		[DataMember]
		public Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.InternalMessageCenterMessage[] InternalMessageCenterMessages { get; set; }

		[DataMember]
		public Microsoft.Exchange.ServiceStatus.TenantCommunications.Data.PlannedMaintenance[] PlannedMaintenances { get; set; }
	}

	/// <summary>
	///  Service Information grouped by tenant domain.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class ServiceInformationItem{

		public ServiceInformationItem(){}

		/// <summary>
		/// Stores the array reference as given, which may be null.
		/// </summary>
		public ServiceInformationItem(string key, ServiceInformation[] value)
		{
			this.DomainName = key;
			this.ServiceInformations = value;
		}

		[DataMember]
		public string DomainName { get; set; }

		[DataMember]
		public ServiceInformation[] ServiceInformations { get; set; }
	}

	/// <summary>
	///  List of service information.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class ServiceInformationList
	{
		/// <summary>
		/// Leaves Infos null.
		/// </summary>
		public ServiceInformationList() {}

		/// <summary>
		/// Builds one item per dictionary entry, in enumeration order. A null dictionary makes
		/// Select throw ArgumentNullException.
		/// </summary>
		public ServiceInformationList(Dictionary<string, ServiceInformation[]> serviceInformations)
		{
			this.Infos = serviceInformations.Select(d => new ServiceInformationItem(d.Key, d.Value)).ToArray();
		}

		[DataMember]
		public ServiceInformationItem[] Infos { get; set; }
	}

	/// <summary>
	///  Service information.
	/// </summary>
	[AutoDataContract]
	[DataContract]
	public class ServiceInformation{

		[DataMember]
		public string ServiceName { get; set; }

		[DataMember]
		public string DisplayName { get; set; }

		[DataMember]
		public string[] FeatureNames { get; set; }

		[DataMember]
		public Feature[] Features { get; set; }
	}

	[AutoDataContract]
	[DataContract]
	public class Feature{

		[DataMember]
		public string DisplayName { get; set; }

		[DataMember]
		public string Name { get; set; }
	}

	[AutoDataContract]
	[DataContract]
	public class TenantCompanyInfo
	{
		/// <summary>
		/// Skus go into Subscriptions. OutOfScopeEvents starts empty with an ordinal,
		/// case-insensitive comparer, so keys "ABC" and "abc" refer to the same entry.
		/// </summary>
		public TenantCompanyInfo(Guid companyId, TenantType tenantType, string[] skus, string[] serviceInstances)
		{
			this.CompanyId = companyId;
			this.Subscriptions = skus;
			this.ServiceInstances = serviceInstances;
			this.TenantType = tenantType;
			this.OutOfScopeEvents = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
		}
		[DataMember]
		public Guid CompanyId { get; set; }

		[DataMember]
		public string[] Subscriptions { get; set; }

		[DataMember]
		public string[] ServiceInstances { get; set; }

		[DataMember]
		public Dictionary<string, DateTime> OutOfScopeEvents { get; set; }

		[DataMember]
		public TenantType TenantType { get; set; }
	}

	[AutoDataContract]
	[DataContract]
	public class TenantDomainEventInfo : EventInfoBase
	{
		[DataMember]
		public Dictionary<string, Event[]> EventsByTenantDomain { get; set; }
	}

	[AutoDataContract]
	[DataContract]
	public class TenantEventInfo : EventInfoBase
	{
		[DataMember]
		public Dictionary<Guid, Event[]> EventsByTenant { get; set; }
	}
	#endregion callback service interface
}
