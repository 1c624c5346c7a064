using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.UltiPro
{
	/// <summary>
	/// The UKG (UltiPro) web API client that UltiProController builds per organization: the base URL
	/// is the organization's UltimateApiBaseUrl setting; each GET sends the customer API key and the
	/// Base64 of "user:password" (as TalleRex's older client) and reads every page of the list.
	/// </summary>
	public class UltiProApiClient
	{
		private const int PerPage = 200;
		private readonly string _baseUrl;
		private readonly List<KeyValuePair<string, string>> _headers;

		public UltiProApiClient(string baseUrl, string apiKey, string userName, string password)
		{
			_baseUrl = (baseUrl ?? "").TrimEnd('/');
			_headers = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("Authorization", Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password))),
				new KeyValuePair<string, string>("US-Customer-Api-Key", apiKey)
			};
		}

		/// <summary>Locations whose isActive is true (or not given).</summary>
		public UkgLocation[] GetActiveLocations() =>
			GetAll("/configuration/v1/locations")
				.Where(l => l.Value<bool?>("isActive") ?? true)
				.Select(l => l.ToObject<UkgLocation>()).ToArray();

		public List<EmploymentDetails> GetEmploymentsDetails() =>
			GetAll("/personnel/v1/employment-details").Select(e => e.ToObject<EmploymentDetails>()).ToList();

		/// <summary>Person details by employee id; a repeated id keeps its first record.</summary>
		public Dictionary<string, PersonDetails> GetPersonsDetails() =>
			ToDictionary(GetAll("/personnel/v1/person-details").Select(p => p.ToObject<PersonDetails>()), p => p.EmployeeId);

		/// <summary>Org levels by code (UltiProController looks level 2 and 3 codes up in it); a repeated code keeps its first.</summary>
		public Dictionary<string, DepartmentOrgLevel> GetDepartmentOrgLevels() =>
			ToDictionary(GetAll("/configuration/v1/org-levels").Select(d => d.ToObject<DepartmentOrgLevel>()), d => d.Code);

		private static Dictionary<string, T> ToDictionary<T>(IEnumerable<T> items, Func<T, string> key)
		{
			var result = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
			foreach (var item in items.Where(i => key(i) != null))
			{
				result.TryAdd(key(item), item);
			}
			return result;
		}

		/// <summary>Pages through a list endpoint until a page holds fewer than PerPage items.</summary>
		private List<JObject> GetAll(string path)
		{
			var result = new List<JObject>();
			for (int page = 1; ; page++)
			{
				var items = RestApiCalls.GetAsync<JArray>(_headers, $"{_baseUrl}{path}?page={page}&per_Page={PerPage}")
					.GetAwaiter().GetResult() ?? new JArray();
				result.AddRange(items.OfType<JObject>());
				if (items.Count < PerPage)
				{
					return result;
				}
			}
		}
	}

	public class EmploymentDetails
	{
		public string EmployeeId { get; set; }
		public string EmployeeNumber { get; set; }
		public DateTime? LastHireDate { get; set; }
		public string WorkPhoneNumber { get; set; }
		public string SupervisorId { get; set; }
		public string OrgLevel2Code { get; set; }
		public string OrgLevel3Code { get; set; }
		public string JobDescription { get; set; }
		public string EmployeeStatusCode { get; set; }
		public string LocationCode { get; set; }
	}

	public class PersonDetails
	{
		public string EmployeeId { get; set; }
		public string EmailAddress { get; set; }
		public string EmailAddressAlternate { get; set; }
		public DateTime? DateOfBirth { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string HomePhone { get; set; }
		public bool HomePhoneIsPrivate { get; set; }
	}

	public class DepartmentOrgLevel
	{
		public int Level { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
	}
}
