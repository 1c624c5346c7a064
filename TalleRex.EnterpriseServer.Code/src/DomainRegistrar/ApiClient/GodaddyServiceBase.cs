using Newtonsoft.Json;
using TalleRex.Providers.Base.DomainRegistrar.Godaddy;

// What TalleRex.EnterpriseServer.Code's GodaddyService (the registrar REST client DomainRegistrarController's Godaddy calls) is written over and
// no TalleRex.EnterpriseServer.Code file holds: its base, taking TalleRex.Providers.Base's registrar settings and keeping them as Settings, and the PascalCase
// replies it reads. The REST work itself is TalleRex.Providers.DomainRegistrar.Godaddy's GodaddyServiceBase; the replies the service reads unchanged
// (CheckDomainResponse, AvailableTopLevelDomainsResponse, DomainInfoResponse, SuggestResponse) are TalleRex.Providers.DomainRegistrar.Godaddy's.
namespace TalleRex.EnterpriseServer.Code.DomainRegistrar.ApiClient
{
	public class GodaddyServiceBase : TalleRex.Providers.DomainRegistrar.Godaddy.GodaddyServiceBase
	{
		protected GodaddySettings Settings { get; }

		public GodaddyServiceBase(GodaddySettings settings)
			: base(new TalleRex.Providers.DomainRegistrar.Godaddy.GodaddySettings
			{
				ApiUrl = settings.ApiUrl,
				ApiKey = settings.ApiKey,
				ApiSecret = settings.ApiSecret,
				NameServers = settings.NameServers
			})
		{
			Settings = settings;
		}
	}

	/// <summary>A domain contact as the registrar's API takes it (sent, so the JSON names are given).</summary>
	public class ContactResponse
	{
		[JsonProperty("nameFirst")] public string NameFirst { get; set; }
		[JsonProperty("nameMiddle")] public string NameMiddle { get; set; }
		[JsonProperty("nameLast")] public string NameLast { get; set; }
		[JsonProperty("organization")] public string Organization { get; set; }
		[JsonProperty("jobTitle")] public string JobTitle { get; set; }
		[JsonProperty("email")] public string Email { get; set; }
		[JsonProperty("phone")] public string Phone { get; set; }
		[JsonProperty("fax")] public string Fax { get; set; }
		[JsonProperty("addressMailing")] public Address AddressMailing { get; set; }

		public class Address
		{
			[JsonProperty("address1")] public string Address1 { get; set; }
			[JsonProperty("address2")] public string Address2 { get; set; }
			[JsonProperty("city")] public string City { get; set; }
			[JsonProperty("state")] public string State { get; set; }
			[JsonProperty("postalCode")] public string PostalCode { get; set; }
			[JsonProperty("country")] public string Country { get; set; }
		}
	}

	public class AgreementsResponse
	{
		public string Url { get; set; }
		public string AgreementKey { get; set; }
		public string Title { get; set; }
		public string Content { get; set; }

		public DomainAgreement GetDomainAgreement()
		{
			return new DomainAgreement { Url = Url, AgreementKey = AgreementKey, Content = Content, Title = Title };
		}
	}

	public class CreateShopperResponse
	{
		public string ShopperId { get; set; }
	}

	public class RegisterDomainResponse
	{
		public long OrderId { get; set; }
	}

	public class OrderDomainTransferResponse
	{
		public long OrderId { get; set; }
	}

	public class OrderDomainPrivacyResponse
	{
		public string OrderId { get; set; }
	}

	public class OrderDomainRenewalResponse
	{
		public string OrderId { get; set; }
	}

	/// <summary>A DNS record of the registrar's zone; the SOA fields come only with the SOA record.</summary>
	public class RegistrarDnsRecordResponse
	{
		public string Type { get; set; }
		public string Name { get; set; }
		public string Data { get; set; }
		public int? Priority { get; set; }
		public int? Port { get; set; }
		public int? Weight { get; set; }
		public string ExpireLimit { get; set; }
		public string MinimumTimeToLive { get; set; }
		public string PrimaryNsServer { get; set; }
		public string PrimaryPerson { get; set; }
		public string RefreshInterval { get; set; }
		public string RetryInterval { get; set; }
		public string SerialNumber { get; set; }
		public string TimeToLive { get; set; }
	}
}
