/*
 * Wraps a domain registrar's REST API. Each public method builds an anonymous request body or
 * query object and sends it through the GET, POST, PATCH, PUT and DELETE helpers inherited from
 * GodaddyServiceBase. Typed responses are then mapped into the provider-neutral types from
 * TalleRex.Providers.DNS. Purchase, transfer and privacy orders first fetch agreement keys with
 * GetAgreements and embed them in a consent block stamped with the current UTC time. CreateShopper
 * returns a shopper id, and calls that act on a shopper's domains send it back in an X-Shopper-Id
 * header. DNS writes flatten records into type-specific bodies and PUT them to replace the records
 * of a whole domain, of one type, or of one type and name.
 */
using TalleRex.Providers.DNS;
using TalleRex.Providers.DomainRegistrar.Godaddy.Responses;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace TalleRex.Providers.DomainRegistrar.Godaddy
{
    /// <summary>
    /// Adds no state of its own. The shared settings reach the methods through the base class's
    /// _settings field, whose NameServers value is sent with every purchase and purchase
    /// validation.
    /// </summary>
    public class GodaddyService : GodaddyServiceBase
    {

        public GodaddyService(GodaddySettings settings) : base(settings)
        {

        }

        /// <summary>
        /// Asks whether a domain can be registered, or transferred when forTransfer is true. The
        /// fast flag trades thoroughness for speed by choosing the check type.
        /// </summary>
        public DomainAvailableResult CheckDomain(string domain, bool forTransfer, bool fast)
        {
            // forTransfer is sent as the lowercase text "true" or "false". fast selects "FAST"
            // when true and "FULL" when false.
            var resp = GetRequest<CheckDomainResponse>("/v1/domains/available", null, new
            {
                domain = domain,
                forTransfer = forTransfer.ToString().ToLower(),
                checkType = fast ? "FAST" : "FULL"
            });

            return resp.GetDomainAvail();
        }

        /// <summary>
        /// Validates one contact in all four roles (admin, billing, registrant and tech) for a
        /// single domain, which is wrapped in a one-element array. The method returns nothing, so
        /// any rejection can surface only through PostRequest itself.
        /// </summary>
        public void ValidateContact(Contact contact, string domain)
        {
            PostRequest(new
            {
                contactAdmin = GetContactResponse(contact),
                contactBilling = GetContactResponse(contact),
                contactRegistrant = GetContactResponse(contact),
                contactTech = GetContactResponse(contact),
                domains = new[] { domain },
                market = "ABORIGINAL"
            }, "/v1/domains/contacts/validate");
        }

        /// <summary>
        /// Sends the same body that RegisterDomain sends, but to the validate endpoint and without
        /// a shopper header. A payload can therefore be checked before it is placed as an order.
        /// </summary>
        public void ValidatePurchase(string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy)
        {
            PostRequest(new
            {
                domain = domain,
                consent = new
                {
                    agreementKeys = GetAgreements(domain, privacy, false).Select(o => o.AgreementKey).ToArray(),
                    agreedBy = $"{registrant.FirstName} {registrant.LastName}",
                    agreedAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.000000Z"),
                },
                period = periodYears,
                nameServers = _settings.NameServers,
                renewAuto = autoRenew,
                privacy = privacy,
                contactAdmin = GetContactResponse(registrant),
                contactBilling = GetContactResponse(registrant),
                contactRegistrant = GetContactResponse(registrant),
                contactTech = GetContactResponse(registrant)
            }, "/v1/domains/purchase/validate");
        }

        /// <summary>
        /// Creates a shopper sub-account and returns the new shopper id. The other methods take
        /// that id as shopperId and pass it in the X-Shopper-Id header to act on this sub-account.
        /// The password is passed through as given and is never stored here.
        /// </summary>
        public string CreateShopper(Shopper shopper, string pwd)
        {
            var resp = PostRequest<CreateShopperResponse>(new
            {
                email = shopper.Email,
                password = pwd,
                nameFirst = shopper.FirstName,
                nameLast = shopper.LastName,
                externalId = shopper.UserId
            }, "/v1/shoppers/subaccount");

            return resp.shopperId;
        }

        /// <summary>
        /// Posts the shopper's current email, names and external id to that shopper's resource. The
        /// password is not part of this body.
        /// </summary>
        public void UpdateShopper(string shopperId, Shopper shopper)
        {
            PostRequest(new
            {
                email = shopper.Email,
                nameFirst = shopper.FirstName,
                nameLast = shopper.LastName,
                externalId = shopper.UserId
            }, $"/v1/shoppers/{shopperId}");

        }

        /// <summary>
        /// Fetches the legal agreements that apply to the domain's top-level domain, with privacy
        /// and transfer flags. Purchase, transfer and privacy orders each call this and send only
        /// the AgreementKey values as their consent.
        /// </summary>
        public DomainAgreement[] GetAgreements(string domain, bool privacy, bool forTransfer)
        {
            var tld = GetTopLevelDomain(domain);
            var resp = GetRequest<List<AgreementsReponse>>("/v1/domains/agreements", null, new
            {
                tlds = tld,
                privacy = privacy,
                forTransfer = forTransfer
            });

            // Maps each agreement entry one to one, so an empty response list yields an empty
            // array.
            return resp.Select(o => o.GetDomainAgreement()).ToArray();
        }

        /// <summary>
        /// Returns everything after the first dot, so "example.com" gives "com". A name with no dot
        /// is returned unchanged, and a null domain throws from IndexOf.
        /// </summary>
        static string GetTopLevelDomain(string domain)
        {
            return domain.IndexOf(".") >= 0 ?
                domain.Substring(domain.IndexOf(".") + 1) : domain;
        }

        /// <summary>
        /// Builds the API contact shape from a Contact. The middle name, job title and second
        /// address line become "" when null, while the other fields are copied as they are, nulls
        /// included.
        /// </summary>
        static ContactResponse GetContactResponse(Contact contact)
        {
            return new ContactResponse()
            {
                nameFirst = contact.FirstName,
                nameMiddle = contact.MiddleName ?? "",
                nameLast = contact.LastName,
                organization = contact.Org,
                jobTitle = contact.JobTitle ?? "",
                email = contact.Email,
                phone = contact.Phone,
                fax = contact.Fax,
                addressMailing = new ContactResponse.Address()
                {
                    address1 = contact.Address1,
                    address2 = contact.Address2 ?? "",
                    city = contact.City,
                    state = contact.State,
                    postalCode = contact.Zip,
                    country = contact.Country
                }
            };
        }

        /// <summary>
        /// Places the registration order under the given shopper and returns its order id as a
        /// string. The body matches ValidatePurchase's field for field, apart from the newly
        /// fetched agreement keys and the new consent time.
        /// </summary>
        public string RegisterDomain(string shopperId, string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy)
        {
            // One registrant fills all four contact roles, and the name servers come from settings
            // rather than from the caller.
            var resp = PostRequest<RegisterDomainResponse>(new
            {
                domain = domain,
                consent = new
                {
                    agreementKeys = GetAgreements(domain, privacy, false).Select(o => o.AgreementKey).ToArray(),
                    agreedBy = $"{registrant.FirstName} {registrant.LastName}",
                    agreedAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.000000Z"),
                },
                period = periodYears,
                nameServers = _settings.NameServers,
                renewAuto = autoRenew,
                privacy = privacy,
                contactAdmin = GetContactResponse(registrant),
                contactBilling = GetContactResponse(registrant),
                contactRegistrant = GetContactResponse(registrant),
                contactTech = GetContactResponse(registrant)
            }, "/v1/domains/purchase", new NameValueCollection() { { "X-Shopper-Id", shopperId } });

            return resp.orderId.ToString();
        }

        /// <summary>
        /// Lists the top-level domains the registrar offers, each converted by the response type's
        /// own GetTopLevelDomain mapping.
        /// </summary>
        public TopLevelDomain[] GetAvailableTopLevelDomains()
        {
            var resp = GetRequest<List<AvailableTopLevelDomainsResponse>>("/v1/domains/tlds");
            return resp.Select(o => o.GetTopLevelDomain()).ToArray();
        }

        /// <summary>
        /// Returns null when the request yields no response object, instead of throwing.
        /// </summary>
        public RegistredDomain DomainInfo(string shopperId, string domain)
        {
            var resp = GetRequest<DomainInfoResponse>($"/v1/domains/{domain}", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
            return resp?.GetDomainInfo();
        }

        /// <summary>
        /// Unlike DomainInfo there is no null check here, so a null list from GetRequest would
        /// throw in Select.
        /// </summary>
        public RegistredDomain[] GetRegistredDomains(string shopperId)
        {
            var resp = GetRequest<List<DomainInfoResponse>>("/v1/domains", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
            return resp.Select(o => o.GetDomainInfo()).ToArray();
        }

        /// <summary>
        /// Updates a domain's contacts with a separate Contact for each role. UpdateAllContacts
        /// sends the same PATCH with one contact in every role.
        /// </summary>
        public void UpdateContacts(string shopperId, string domain, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling)
        {
            Request(Method.PATCH, new
            {
                contactAdmin = GetContactResponse(contactAdmin),
                contactBilling = GetContactResponse(contactBilling),
                contactRegistrant = GetContactResponse(contactRegistrant),
                contactTech = GetContactResponse(contactTech)
            }, $"/v1/domains/{domain}/contacts", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
        }

        public void UpdateAllContacts(string shopperId, string domain, Contact registrant)
        {
            Request(Method.PATCH, new
            {
                contactAdmin = GetContactResponse(registrant),
                contactBilling = GetContactResponse(registrant),
                contactRegistrant = GetContactResponse(registrant),
                contactTech = GetContactResponse(registrant)
            }, $"/v1/domains/{domain}/contacts", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
        }

        /// <summary>
        /// Sends a DELETE with no body for the domain under the shopper's account.
        /// </summary>
        public void DeleteDoamin(string shopperId, string domain)
        {
            Request(Method.DELETE, null, $"/v1/domains/{domain}", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
        }

        /// <summary>
        /// Each argument is passed through unchanged, nulls included, so a caller changing only
        /// some settings passes null for the rest.
        /// </summary>
        public void UpdateDomain(string shopperId, string domain, bool? locked, string[] nameServers, bool? renewAuto, string subaccountId)
        {
            Request(Method.PATCH, new
            {
                locked = locked,
                nameServers = nameServers,
                renewAuto = renewAuto,
                subaccountId = subaccountId
            }, $"/v1/domains/{domain}", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
        }

        /// <summary>
        /// Orders a transfer-in using the auth code, fetching agreements with forTransfer set to
        /// true. Consent is recorded under reigstratorName, not a contact name. It returns the
        /// order id as a string.
        /// </summary>
        public string OrderDomainTransfer(string shopperId, string domain, int period, bool renewAuto, bool privacy, string authInfo, string reigstratorName)
        {
            var resp = PostRequest<OrderDomainTransferResponse>(new
            {
                consent = new
                {
                    agreementKeys = GetAgreements(domain, privacy, true).Select(o => o.AgreementKey).ToArray(),
                    agreedBy = reigstratorName,
                    agreedAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.000000Z"),
                },
                period = period,
                renewAuto = renewAuto,
                privacy = privacy,
                authCode = authInfo,
            }, $"/v1/domains/{domain}/transfer", new NameValueCollection() { { "X-Shopper-Id", shopperId } });

            return resp.orderId.ToString();
        }

        /// <summary>
        /// Buys privacy for an existing domain. It always fetches agreements with privacy set to
        /// true and forTransfer set to false, and returns the order id from the response.
        /// </summary>
        public string OrderDomainPrivacy(string shopperId, string domain, string registratorName)
        {
            var resp = PostRequest<OrderDomainPrivacyResponse>(new
            {
                consent = new
                {
                    agreementKeys = GetAgreements(domain, true, false).Select(o => o.AgreementKey).ToArray(),
                    agreedBy = registratorName,
                    agreedAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.000000Z"),
                }
            }, $"/v1/domains/{domain}/privacy/purchase", new NameValueCollection() { { "X-Shopper-Id", shopperId } });

            return resp.orderId;
        }

        /// <summary>
        /// Sends a DELETE to the domain's privacy resource and ignores the response.
        /// </summary>
        public void DeleteDomainPrivacy(string shopperId, string domain)
        {
            DeleteRequest<object>($"/v1/domains/{domain}/privacy", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
        }

        /// <summary>
        /// Renews for the given number of years and returns the order id of the renewal.
        /// </summary>
        public string OrderDomainRenewal(string shopperId, string domain, int period)
        {
            var resp = PostRequest<OrderDomainRenewalResponse>(new
            {
                period = period
            }, $"/v1/domains/{domain}/renew", new NameValueCollection() { { "X-Shopper-Id", shopperId } });

            return resp.orderId;
        }

        /// <summary>
        /// Narrows the request by adding path segments. A type is appended only when it has a
        /// value, and a name only when it is non-empty, so type A and name "www" give
        /// "/v1/domains/{domain}/records/A/www".
        /// </summary>
        public DnsRecord[] GetDnsRecords(string shopperId, string domain, DnsRecordType? type, string name, int? offset, int? limit)
        {
            // Limit and offset are passed as query values, and null means they are left unset.
            var resp = GetRequest<List<RegistrarDnsRecordResponse>>(
                $"/v1/domains/{domain}/records" + (type.HasValue ? $"/{type}" : "") + (string.IsNullOrEmpty(name) ? "" : $"/{name}"), new NameValueCollection() { { "X-Shopper-Id", shopperId } }, new
                {
                    limit = limit,
                    offset = offset
                });

            // Maps each returned record. SOA entries become DnsSOARecord with their timing fields,
            // and every other type becomes a plain DnsRecord.
            return resp.Select(o =>
            {
                // The SOA test ignores case, so "soa" and "SOA" both match.
                if (o.type.ToLower() == DnsRecordType.SOA.ToString().ToLower())
                {
                    return new DnsSOARecord()
                    {
                        RecordName = o.name,
                        RecordData = o.data,
                        RecordType = DnsRecordType.SOA,
                        ExpireLimit = o.expireLimit,
                        MinimumTimeToLive = o.minimumTimeToLive,
                        PrimaryNsServer = o.primaryNsServer,
                        PrimaryPerson = o.primaryPerson,
                        RefreshInterval = o.refreshInterval,
                        RetryInterval = o.retryInterval,
                        SerialNumber = o.serialNumber,
                        TimeToLive = o.timeToLive
                    };
                }
                else
                {
                    // Enum.Parse here is case-sensitive and throws when the type string matches no
                    // DnsRecordType member. One priority value fills both MxPriority and
                    // SrvPriority, and a missing priority, port or weight becomes 0.
                    return new DnsRecord()
                    {
                        RecordName = o.name,
                        RecordData = o.data,
                        RecordType = (DnsRecordType)Enum.Parse(typeof(DnsRecordType), o.type),
                        MxPriority = o.priority ?? 0,
                        SrvPort = o.port ?? 0,
                        SrvPriority = o.priority ?? 0,
                        SrvWeight = o.weight ?? 0
                    };
                }
            }).ToArray();
        }

        /// <summary>
        /// Rebuilds the domain's entire record set from the given records. Each body carries type,
        /// name and data, plus the fields its type needs. A null records array throws at the
        /// foreach.
        /// </summary>
        public void UpdateAllDnsRecords(string shopperId, string domain, DnsRecord[] records)
        {
            var recs = new List<object>();
            foreach (var rec in records)
            {
                if (rec.RecordType == DnsRecordType.SRV)
                {
                    // SRV records carry priority, port and weight. Only SrvPriority is used here,
                    // not MxPriority.
                    recs.Add(new
                    {
                        type = rec.RecordType.ToString(),
                        name = rec.RecordName,
                        data = rec.RecordData,
                        priority = rec.SrvPriority,
                        port = rec.SrvPort,
                        weight = rec.SrvWeight
                    });
                }
                else if (rec.RecordType == DnsRecordType.MX)
                {
                    // MX records carry only MxPriority as their priority.
                    recs.Add(new
                    {
                        type = rec.RecordType.ToString(),
                        name = rec.RecordName,
                        data = rec.RecordData,
                        priority = rec.MxPriority
                    });
                }
                else if (rec.RecordType == DnsRecordType.SOA)
                {
                    // The cast gives null when an SOA-typed record is not a DnsSOARecord, and then
                    // every SOA timing field is sent as null.
                    var soaRecord = rec as DnsSOARecord;

                    recs.Add(new
                    {
                        type = rec.RecordType.ToString(),
                        name = rec.RecordName,
                        data = rec.RecordData,
                        expireLimit = soaRecord?.ExpireLimit,
                        minimumTimeToLive = soaRecord?.MinimumTimeToLive,
                        primaryNsServer = soaRecord?.PrimaryNsServer,
                        primaryPerson = soaRecord?.PrimaryPerson,
                        refreshInterval = soaRecord?.RefreshInterval,
                        retryInterval = soaRecord?.RetryInterval,
                        serialNumber = soaRecord?.SerialNumber,
                        timeToLive = soaRecord?.TimeToLive
                    });
                }
                else
                {
                    recs.Add(new
                    {
                        type = rec.RecordType.ToString(),
                        name = rec.RecordName,
                        data = rec.RecordData
                    });
                }
            }

            // PUT replaces the domain's whole record set with the list built above. An empty input
            // array sends a null body instead of an empty array.
            Request(Method.PUT, recs.Count == 0 ? null : recs.ToArray(), $"/v1/domains/{domain}/records", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
        }

        /// <summary>
        /// Replaces only the records with this type and name. Input records of any other type or
        /// name are dropped without notice, so the bodies omit type and name, which the path
        /// already carries.
        /// </summary>
        public void UpdateDnsRecords(string shopperId, string domain, DnsRecordType type, string name, DnsRecord[] records)
        {
            // For example, with type MX and name "@", an A record or an MX record named "mail" is
            // removed here and never sent.
            records = records.Where(o => o.RecordType == type && o.RecordName == name).ToArray();

            var recs = new List<object>();
            foreach (var rec in records)
            {
                if (rec.RecordType == DnsRecordType.SRV)
                {
                    recs.Add(new
                    {
                        data = rec.RecordData,
                        priority = rec.SrvPriority,
                        port = rec.SrvPort,
                        weight = rec.SrvWeight
                    });
                }
                else if (rec.RecordType == DnsRecordType.MX)
                {
                    recs.Add(new
                    {
                        data = rec.RecordData,
                        priority = rec.MxPriority
                    });
                }
                else if (rec.RecordType == DnsRecordType.SOA)
                {
                    var soaRecord = rec as DnsSOARecord;

                    recs.Add(new
                    {
                        data = rec.RecordData,
                        expireLimit = soaRecord?.ExpireLimit,
                        minimumTimeToLive = soaRecord?.MinimumTimeToLive,
                        primaryNsServer = soaRecord?.PrimaryNsServer,
                        primaryPerson = soaRecord?.PrimaryPerson,
                        refreshInterval = soaRecord?.RefreshInterval,
                        retryInterval = soaRecord?.RetryInterval,
                        serialNumber = soaRecord?.SerialNumber,
                        timeToLive = soaRecord?.TimeToLive
                    });
                }
                else
                {
                    recs.Add(new
                    {
                        data = rec.RecordData
                    });
                }
            }

            // If filtering leaves nothing, the PUT is sent with a null body.
            Request(Method.PUT, recs.Count == 0 ? null : recs.ToArray(), $"/v1/domains/{domain}/records/{type}/{name}", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
        }

        /// <summary>
        /// Replaces all records of one type across every name. Records of other types are filtered
        /// out first, and each body keeps its name because the path gives only the type.
        /// </summary>
        public void UpdateDnsRecordsByType(string shopperId, string domain, DnsRecordType type, DnsRecord[] records)
        {
            records = records.Where(o => o.RecordType == type).ToArray();
            var recs = new List<object>();
            foreach (var rec in records)
            {
                if (rec.RecordType == DnsRecordType.SRV)
                {
                    recs.Add(new
                    {
                        name = rec.RecordName,
                        data = rec.RecordData,
                        priority = rec.SrvPriority,
                        port = rec.SrvPort,
                        weight = rec.SrvWeight
                    });
                }
                else if (rec.RecordType == DnsRecordType.MX)
                {
                    recs.Add(new
                    {
                        name = rec.RecordName,
                        data = rec.RecordData,
                        priority = rec.MxPriority
                    });
                }
                else if (rec.RecordType == DnsRecordType.SOA)
                {
                    var soaRecord = rec as DnsSOARecord;

                    recs.Add(new
                    {
                        name = rec.RecordName,
                        data = rec.RecordData,
                        expireLimit = soaRecord?.ExpireLimit,
                        minimumTimeToLive = soaRecord?.MinimumTimeToLive,
                        primaryNsServer = soaRecord?.PrimaryNsServer,
                        primaryPerson = soaRecord?.PrimaryPerson,
                        refreshInterval = soaRecord?.RefreshInterval,
                        retryInterval = soaRecord?.RetryInterval,
                        serialNumber = soaRecord?.SerialNumber,
                        timeToLive = soaRecord?.TimeToLive
                    });
                }
                else
                {
                    recs.Add(new
                    {
                        name = rec.RecordName,
                        data = rec.RecordData
                    });
                }
            }

            // As in the other two PUT methods, an empty filtered list sends a null body rather
            // than an empty array.
            Request(Method.PUT, recs.Count == 0 ? null : recs.ToArray(), $"/v1/domains/{domain}/records/{type}", new NameValueCollection() { { "X-Shopper-Id", shopperId } });
        }

        /// <summary>
        /// Returns suggested domain names for a query, limited by count when it is given.
        /// </summary>
        public string[] Suggest(string shopperId, string query, string country, string city, string[] tlds, int? count)
        {
            // The top-level domains are joined with commas, so {"com","net"} gives "com,net", and
            // a null array gives an empty string.
            var resp = GetRequest<SuggestResponse[]>("/v1/domains/suggest", new NameValueCollection() { { "X-Shopper-Id", shopperId } }, new
            {
                query = query,
                country = country,
                city = city,
                tlds = string.Join(",", tlds ?? new string[0]),
                limit = count
            });

            // Only each suggestion's Domain value is kept.
            return resp.Select(o => o.Domain).ToArray();
        }
    }
}
