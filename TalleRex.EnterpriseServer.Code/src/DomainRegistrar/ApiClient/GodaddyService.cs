/*
 * Wraps the registrar's v1 REST endpoints for domain availability, legal agreements, contact and
 * purchase validation, registration, transfer, renewal, privacy, shopper subaccounts, name
 * suggestions and DNS records. Each method builds an anonymous object as the request body or query
 * and hands it, with a path, to request helpers inherited from the base class. Shopper-scoped
 * calls add an X-Shopper-Id header. Every purchase, transfer and privacy order first calls
 * GetAgreements, so one order makes two requests. The only shared state is the inherited Settings,
 * whose NameServers go into purchase bodies.
 */
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.DomainRegistrar;
using TalleRex.Providers.Base.DomainRegistrar.Godaddy;
using TalleRex.Providers.DomainRegistrar.Godaddy.Responses;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.DomainRegistrar.ApiClient
{
	/// <summary>
	/// Holds no fields of its own; everything it sends comes from method arguments or the inherited
	/// Settings.
	/// </summary>
	public class GodaddyService : GodaddyServiceBase
	{
		public GodaddyService(GodaddySettings settings) : base(settings)
		{
		}

		/// <summary>
		/// The flag is sent as lowercase text ("true" or "false") rather than a bool, and fast
		/// selects checkType FAST over FULL. The raw response is converted by GetDomainAvail.
		/// </summary>
		public DomainAvailableResult CheckDomain(string domain, bool forTransfer, bool fast)
		{
			return GetRequest<CheckDomainResponse>("/v1/domains/available", null, new
			{
				domain = domain,
				forTransfer = forTransfer.ToString().ToLower(),
				checkType = fast ? "FAST" : "FULL"
			}).GetDomainAvail();
		}

		/// <summary>
		/// Sends the same mapped contact for all four roles (admin, billing, registrant, tech) and
		/// validates it against a single domain. Nothing is returned, so the outcome depends on how
		/// the inherited PostRequest reports a rejection.
		/// </summary>
		public void ValidateContact(Contact contact, string domain)
		{
			PostRequest(new
			{
				contactAdmin = GetContactResponse(contact),
				contactBilling = GetContactResponse(contact),
				contactRegistrant = GetContactResponse(contact),
				contactTech = GetContactResponse(contact),
				domains = new string[] { domain },
				entityType = "ABORIGINAL"
			}, "/v1/domains/contacts/validate");
		}

		/// <summary>
		/// Builds the same body as RegisterDomain but posts it to the validate endpoint without a
		/// shopper header. Keep the two bodies in step when changing either one.
		/// </summary>
		public void ValidatePurchase(string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy)
		{
			PostRequest(new
			{
				domain = domain,
				consent = new
				{
					agreementKeys = GetAgreements(domain, privacy, false).Select(o => o.AgreementKey).ToArray(),
					agreedBy = registrant.FirstName + " " + registrant.LastName,
					agreedAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.000000Z")
				},
				period = periodYears,
				nameServers = Settings.NameServers,
				renewAuto = autoRenew,
				privacy = privacy,
				contactAdmin = GetContactResponse(registrant),
				contactBilling = GetContactResponse(registrant),
				contactRegistrant = GetContactResponse(registrant),
				contactTech = GetContactResponse(registrant)
			}, "/v1/domains/purchase/validate");
		}

		/// <summary>
		/// The password goes only into the request body. The method returns just the ShopperId from
		/// the response, for use in later X-Shopper-Id headers.
		/// </summary>
		public string CreateShopper(Shopper shopper, string pwd)
		{
			return PostRequest<CreateShopperResponse>(new
			{
				email = shopper.Email,
				password = pwd,
				nameFirst = shopper.FirstName,
				nameLast = shopper.LastName,
				externalId = shopper.UserId
			}, "/v1/shoppers/subaccount").ShopperId;
		}

		public void UpdateShopper(string shopperId, Shopper shopper)
		{
			PostRequest(new
			{
				email = shopper.Email,
				nameFirst = shopper.FirstName,
				nameLast = shopper.LastName,
				externalId = shopper.UserId
			}, "/v1/shoppers/" + shopperId);
		}

		/// <summary>
		/// The TLD query value is whatever follows the first dot of the domain, so a subdomain
		/// yields a multi-label value. Each response item is converted with GetDomainAgreement.
		/// </summary>
		public DomainAgreement[] GetAgreements(string domain, bool privacy, bool forTransfer)
		{
			string tld = GetTopLevelDomain(domain);
			return GetRequest<List<AgreementsResponse>>("/v1/domains/agreements", null, new
			{
				tlds = tld,
				privacy = privacy,
				forTransfer = forTransfer
			}).Select(o => o.GetDomainAgreement()).ToArray();
		}

		/// <summary>
		/// Cuts at the first dot only. For example, "example.com" gives "com", "shop.example.co.uk"
		/// gives "example.co.uk", and a string with no dot comes back unchanged.
		/// </summary>
		private static string GetTopLevelDomain(string domain)
		{
			if (domain.IndexOf(".") >= 0)
				return domain.Substring(domain.IndexOf(".") + 1);

			return domain;
		}

		/// <summary>
		/// Null middle name, job title and second address line become empty strings. Every other
		/// field, including Org and Fax, is copied as is, so a null there stays null.
		/// </summary>
		private static ContactResponse GetContactResponse(Contact contact)
		{
			return new ContactResponse()
			{
				NameFirst = contact.FirstName,
				NameMiddle = contact.MiddleName ?? "",
				NameLast = contact.LastName,
				Organization = contact.Org,
				JobTitle = contact.JobTitle ?? "",
				Email = contact.Email,
				Phone = contact.Phone,
				Fax = contact.Fax,
				AddressMailing = new ContactResponse.Address()
				{
					Address1 = contact.Address1,
					Address2 = contact.Address2 ?? "",
					City = contact.City,
					State = contact.State,
					PostalCode = contact.Zip,
					Country = contact.Country
				}
			};
		}

		/// <summary>
		/// Agreement keys are fetched for the domain's TLD at call time with forTransfer false. The
		/// consent timestamp is the current UTC time with six literal zero fractional digits, for
		/// example 2024-01-02T03:04:05.000000Z. The registrant contact fills all four contact
		/// roles, and the numeric OrderId comes back as a string.
		/// </summary>
		public string RegisterDomain(string shopperId, string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy)
		{
			return PostRequest<RegisterDomainResponse>(new
			{
				domain = domain,
				consent = new
				{
					agreementKeys = GetAgreements(domain, privacy, false).Select(o => o.AgreementKey).ToArray(),
					agreedBy = registrant.FirstName + " " + registrant.LastName,
					agreedAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.000000Z")
				},
				period = periodYears,
				nameServers = Settings.NameServers,
				renewAuto = autoRenew,
				privacy = privacy,
				contactAdmin = GetContactResponse(registrant),
				contactBilling = GetContactResponse(registrant),
				contactRegistrant = GetContactResponse(registrant),
				contactTech = GetContactResponse(registrant)
			}, "/v1/domains/purchase", new NameValueCollection() { { "X-Shopper-Id", shopperId } }).OrderId.ToString();
		}

		/// <summary>
		/// Takes no arguments and sends no shopper header; each response item is mapped with
		/// GetTopLevelDomain.
		/// </summary>
		public TopLevelDomain[] GetAvailableTopLevelDomains()
		{
			return GetRequest<List<AvailableTopLevelDomainsResponse>>("/v1/domains/tlds").Select(o => o.GetTopLevelDomain()).ToArray();
		}

		/// <summary>
		/// The domain is appended to the path without encoding.
		/// </summary>
		public RegistredDomain DomainInfo(string shopperId, string domain)
		{
			return GetRequest<DomainInfoResponse>("/v1/domains/" + domain, 
				new NameValueCollection() { { "X-Shopper-Id", shopperId } } ).GetDomainInfo();
		}

		/// <summary>
		/// Lists the domains visible to the given shopper and converts each with the same
		/// GetDomainInfo mapping as DomainInfo.
		/// </summary>
		public RegistredDomain[] GetRegisteredDomains(string shopperId)
		{
			var domains = GetRequest<List<DomainInfoResponse>>("/v1/domains",
				new NameValueCollection() { { "X-Shopper-Id", shopperId } } );
			return domains.Select(o => o.GetDomainInfo()).ToArray();
		}

		/// <summary>
		/// Each role gets its own contact. Any of them being null would fail inside
		/// GetContactResponse, which dereferences it.
		/// </summary>
		public void UpdateContacts(string shopperId, string domain, Contact contactRegistrant, Contact contactAdmin,
			Contact contactTech, Contact contactBilling)
		{
			Request(Method.PATCH, new
			{
				contactRegistrant = GetContactResponse(contactRegistrant),
				contactAdmin = GetContactResponse(contactAdmin),
				contactTech = GetContactResponse(contactTech),
				contactBilling = GetContactResponse(contactBilling)
			}, "/v1/domains/" + domain + "/contacts", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
		}

		/// <summary>
		/// A convenience variant of UpdateContacts that sends one contact for all four roles.
		/// </summary>
		public void UpdateAllContacts(string shopperId, string domain, Contact registrant)
		{
			Request(Method.PATCH, new
			{
				contactRegistrant = GetContactResponse(registrant),
				contactAdmin = GetContactResponse(registrant),
				contactTech = GetContactResponse(registrant),
				contactBilling = GetContactResponse(registrant)
			}, "/v1/domains/" + domain + "/contacts",
				new NameValueCollection() { { "X-Shopper-Id", shopperId } });
		}

		public void DeleteDomain(string shopperId, string domain)
		{
			Request(Method.DELETE, null, "/v1/domains/" + domain,
				new NameValueCollection() { { "X-Shopper-Id", shopperId } });
		}

		/// <summary>
		/// Each field is nullable so a caller can pass only the settings to change. Whether nulls
		/// are left out of the body depends on the inherited serializer.
		/// </summary>
		public void UpdateDomain(string shopperId, string domain, bool? locked, string[]? nameServers, bool? renewAuto, string? subaccountId)
		{
			Request(Method.PATCH, new
			{
				locked = locked,
				nameServers = nameServers,
				renewAuto = renewAuto,
				subaccountId = subaccountId
			}, "/v1/domains/" + domain, new NameValueCollection() { { "X-Shopper-Id", shopperId } });
		}

		/// <summary>
		/// Agreements are requested with forTransfer true. The consent is attributed to the
		/// supplied name rather than to a contact, and authInfo is sent as authCode.
		/// </summary>
		public string OrderDomainTransfer(string shopperId, string domain, int period, bool renewAuto, bool privacy, string authInfo, string reigstratorName)
		{
			return PostRequest<OrderDomainTransferResponse>(new
			{
				consent = new
				{
					agreementKeys = GetAgreements(domain, privacy, true).Select(o => o.AgreementKey).ToArray(),
					agreedBy = reigstratorName,
					agreedAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.000000Z")
				},
				period = period,
				renewAuto = renewAuto,
				privacy = privacy,
				authCode = authInfo
			}, "/v1/domains/" + domain + "/transfer", new NameValueCollection() { { "X-Shopper-Id", shopperId } }).OrderId.ToString();
		}

		/// <summary>
		/// Privacy agreements are fetched with privacy true and forTransfer false.
		/// </summary>
		public string OrderDomainPrivacy(string shopperId, string domain, string registratorName)
		{
			return PostRequest<OrderDomainPrivacyResponse>(new
			{
				consent = new
				{
					agreementKeys = GetAgreements(domain, true, false).Select(o => o.AgreementKey).ToArray(),
					agreedBy = registratorName,
					agreedAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.000000Z")
				}
			}, "/v1/domains/" + domain + "/privacy/purchase", new NameValueCollection() { { "X-Shopper-Id", shopperId } }).OrderId;
		}

		public void DeleteDomainPrivacy(string shopperId, string domain)
		{
			// Sends no body; the generic argument is object because no typed result is used.
			DeleteRequest<object>("/v1/domains/" + domain + "/privacy", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
		}

		public string OrderDomainRenewal(string shopperId, string domain, int period)
		{
			return PostRequest<OrderDomainRenewalResponse>(new { period = period },
				"/v1/domains/" + domain + "/renew", new NameValueCollection() { { "X-Shopper-Id", shopperId } }).OrderId;
		}

		public DnsRecord[] GetDnsRecords(string shopperId, string domain, DnsRecordType? type, string name, int? offset = null, int? limit = null)
		{
			// Builds the path by appending "/{type}" when a type is given and "/{name}" when a
			// name is non-empty. For example, MX and "@" on example.com give
			// "/v1/domains/example.com/records/MX/@". Limit and offset are passed as query values.
			return GetRequest<List<RegistrarDnsRecordResponse>>($"/v1/domains/{domain}/records{(type.HasValue ? $"/{type}" : "")}{(string.IsNullOrEmpty(name) ? "" : "/" + name)}",
				new NameValueCollection() { { "X-Shopper-Id", shopperId } }, new { limit = limit, offset = offset })
				.Select(o => o.Type.ToLower() != DnsRecordType.SOA.ToString().ToLower() ? new DnsRecord()
				{
					RecordName = o.Name,
					RecordData = o.Data,
					RecordType = (DnsRecordType)Enum.Parse(typeof(DnsRecordType), o.Type),
					MxPriority = o.Priority ?? 0,
					SrvPort = o.Port ?? 0,
					SrvPriority = o.Priority ?? 0,
					SrvWeight = o.Weight ?? 0
				} : new DnsSOARecord()
				{
					RecordName = o.Name,
					RecordData = o.Data,
					RecordType = DnsRecordType.SOA,
					ExpireLimit = o.ExpireLimit,
					MinimumTimeToLive = o.MinimumTimeToLive,
					PrimaryNsServer = o.PrimaryNsServer,
					PrimaryPerson = o.PrimaryPerson,
					RefreshInterval = o.RefreshInterval,
					RetryInterval = o.RetryInterval,
					SerialNumber = o.SerialNumber,
					SoaTimeToLive = o.TimeToLive
				}).ToArray();
		}

		/// <summary>
		/// Replaces the domain's whole record set, so records left out of the array are not kept.
		/// </summary>
		public void UpdateAllDnsRecords(string shopperId, string domain, DnsRecord[] records)
		{
			var r = new List<object>();
			foreach (DnsRecord rec in records)
			{
				// The body shape depends on the type: SRV adds priority, port and weight; MX adds
				// priority; SOA adds its timing fields; every other type sends only type, name and
				// data.
				if (rec.RecordType == DnsRecordType.SRV) r.Add(new
				{
					type = rec.RecordType.ToString(),
					name = rec.RecordName,
					data = rec.RecordData,
					priority = rec.SrvPriority,
					port = rec.SrvPort,
					weight = rec.SrvWeight
				});
				else if (rec.RecordType == DnsRecordType.MX) r.Add(new
				{
					type = rec.RecordType.ToString(),
					name = rec.RecordName,
					data = rec.RecordData,
					priority = rec.MxPriority
				});
				else if (rec.RecordType == DnsRecordType.SOA)
				{
					// If an SOA-typed record is not a DnsSOARecord, soa is null and all SOA fields
					// are sent as null.
					var soa = rec as DnsSOARecord;
					r.Add(new
					{
						type = rec.RecordType.ToString(),
						name = rec.RecordName,
						data = rec.RecordData,
						expireLimit = soa?.ExpireLimit,
						minimumTimeToLive = soa?.MinimumTimeToLive,
						primaryNsServer = soa?.PrimaryNsServer,
						primaryPerson = soa?.PrimaryPerson,
						refreshInterval = soa?.RefreshInterval,
						retryInterval = soa?.RetryInterval,
						serialNumber = soa?.SerialNumber,
						ttl = soa?.SoaTimeToLive
					});
				}
				else r.Add(new
				{
					type = rec.RecordType.ToString(),
					name = rec.RecordName,
					data = rec.RecordData
				});
			}

			// An empty list is sent as a null body rather than an empty array.
			Request(Method.PUT, r.Count == 0 ? null : r.ToArray(), "/v1/domains/" + domain + "/records",
				new NameValueCollection() { { "X-Shopper-Id", shopperId } });
		}

		public void UpdateDnsRecords(string shopperId, string domain, DnsRecordType type, string name, DnsRecord[] records)
		{
			// Records whose type or name differ from the arguments are dropped without notice. If
			// none match, the PUT goes out with a null body.
			records = records.Where(o => o.RecordType == type && o.RecordName == name).ToArray();

			var r = new List<object>();
			foreach(DnsRecord rec in records)
			{
				// Type and name are left out of each item because the path already carries them.
				if (rec.RecordType == DnsRecordType.SRV) r.Add(new
				{
					data = rec.RecordData,
					priority = rec.SrvPriority,
					port = rec.SrvPort,
					weight = rec.SrvWeight
				});
				else if (rec.RecordType == DnsRecordType.MX) r.Add(new
				{
					data = rec.RecordData,
					priority = rec.MxPriority
				});
				else if (rec.RecordType == DnsRecordType.SOA)
				{
					var soa = rec as DnsSOARecord;
					r.Add(new
					{
						data = rec.RecordData,
						expireLimit = soa?.ExpireLimit,
						minimumTimeToLive = soa?.MinimumTimeToLive,
						primaryNsServer = soa?.PrimaryNsServer,
						primaryPerson = soa?.PrimaryPerson,
						refreshInterval = soa?.RefreshInterval,
						retryInterval = soa?.RetryInterval,
						serialNumber = soa?.SerialNumber,
						ttl = soa?.SoaTimeToLive
					});
				}
				else r.Add(new { data = rec.RecordData });
			}

			// The type and name are put into the path without encoding.
			Request(Method.PUT, r.Count == 0 ? null : r.ToArray(), $"/v1/domains/{domain}/records/{type}/{name}",
				new NameValueCollection() { { "X-Shopper-Id", shopperId } });
		}

		public void UpdateDnsRecordsByType(string shopperId, string domain, DnsRecordType type, DnsRecord[] records)
		{
			// Only records of the requested type survive the filter. Unlike UpdateDnsRecords, each
			// item keeps its name, so one call can cover several names.
			records = records.Where(o => o.RecordType == type).ToArray();

			var r = new List<object>();
			foreach (DnsRecord rec in records)
			{
				if (rec.RecordType == DnsRecordType.SRV) r.Add(new
				{
					name = rec.RecordName,
					data = rec.RecordData,
					priority = rec.SrvPriority,
					port = rec.SrvPort,
					weight = rec.SrvWeight
				});
				else if (rec.RecordType == DnsRecordType.MX) r.Add(new
				{
					name = rec.RecordName,
					data = rec.RecordData,
					priority = rec.MxPriority
				});
				else if (rec.RecordType == DnsRecordType.SOA)
				{
					var soa = rec as DnsSOARecord;
					r.Add(new
					{
						name = rec.RecordName,
						data = rec.RecordData,
						expireLimit = soa?.ExpireLimit,
						minimumTimeToLive = soa?.MinimumTimeToLive,
						primaryNsServer = soa?.PrimaryNsServer,
						primaryPerson = soa?.PrimaryPerson,
						refreshInterval = soa?.RefreshInterval,
						retryInterval = soa?.RetryInterval,
						serialNumber = soa?.SerialNumber,
						ttl = soa?.SoaTimeToLive
					});
				}
				else r.Add(new
				{
					name = rec.RecordName,
					data = rec.RecordData
				});
			}

			// An empty filtered list is sent as a null body, matching the other DNS update
			// methods.
			Request(Method.PUT, r.Count == 0 ? null : r.ToArray(), $"/v1/domains/{domain}/records/{type}",
				new NameValueCollection() { { "X-Shopper-Id", shopperId } });
		}

		/// <summary>
		/// A null tlds array becomes an empty string, and a non-empty one is joined with commas,
		/// for example ["com","net"] becomes "com,net". A null count is passed through as the
		/// limit.
		/// </summary>
		public string[] Suggest(string shopperId, string query, string country, string city, string[] tlds, int? count)
		{
			var res = GetRequest<SuggestResponse[]>("/v1/domains/suggest",
				new NameValueCollection() { { "X-Shopper-Id", shopperId } }, new
				{
					query = query,
					country = country,
					city = city,
					tlds = string.Join(",", tlds ?? new string[0]),
					limit = count
				});

			// Only the suggested domain names are returned; any other fields in the response are
			// discarded.
			return res.Select(o => o.Domain).ToArray();
		}
	}
}
