/*
 * Holds the input for a request to create an active user in an organization, as a flat set of
 * auto-properties with no logic of its own. Each property carries a PowerAutomateField label and
 * visibility plus a Swashbuckle SwaggerSchema title with the same text, so the API schema and the
 * Power Automate field show the same label. Properties chosen from a list also carry
 * PowerAutomateDynamicValueAttribute, which names a lookup and its "id" and "name" fields. Most of
 * those also name OrganizationId or CountryId as SourceParam, with orgId or countryId as
 * LookupParam. Unset properties keep their C# defaults, except PersonalFolderSize and OfferIds.
 */
using System;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Users;
using Swashbuckle.AspNetCore.Annotations;

namespace TalleRex.EnterpriseServer.Base.PendingActiveUserRequests
{
	public class CreateActiveUserRequestData
	{
		/// <summary>
		/// A plain int, so it reads 0 until set. This lookup and the country lookup are the only
		/// ones here with no SourceParam; every other lookup attribute names OrganizationId or
		/// CountryId as its SourceParam.
		/// </summary>
		[PowerAutomateDynamicValueAttribute("GetOrganizationsLookup", "id", "name")]
		[PowerAutomateField("Organization", PowerAutomateVisibility.Internal)]
		[SwaggerSchema(Title = "Organization")]
		public int OrganizationId
		{
			get;
			set;
		}

		/// <summary>
		/// Marked Internal, as are OrganizationId, DomainName, Department, Location, ServiceLevel
		/// and DisplayName; every other property in this class is marked Public.
		/// </summary>
		[PowerAutomateField("Account Name", PowerAutomateVisibility.Internal)]
		[SwaggerSchema(Title = "Account Name")]
		public string AccountName
		{
			get;
			set;
		}

		/// <summary>
		/// Tied to OrganizationId through SourceParam, with orgId as the LookupParam name, like
		/// most of the lookups below.
		/// </summary>
		[PowerAutomateDynamicValueAttribute("GetOrgDomainsLookup", "id", "name", SourceParam = nameof(OrganizationId), LookupParam = "orgId")]
		[PowerAutomateField("Domain", PowerAutomateVisibility.Internal)]
		[SwaggerSchema(Title = "Domain")]
		public string DomainName
		{
			get;
			set;
		}

		[PowerAutomateField("Job Title", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Job Title")]
		public string JobTitle
		{
			get;
			set;
		}

		[PowerAutomateField("Department", PowerAutomateVisibility.Internal)]
		[SwaggerSchema(Title = "Department")]
		public string Department
		{
			get;
			set;
		}

		/// <summary>
		/// Location and ServiceLevel are plain ints, unlike the nullable lookup ids further down,
		/// so an unset value is 0 rather than null.
		/// </summary>
		[PowerAutomateDynamicValueAttribute("GetLocationsLookup", "id", "name", SourceParam = nameof(OrganizationId), LookupParam = "orgId")]
		[PowerAutomateField("Location", PowerAutomateVisibility.Internal)]
		[SwaggerSchema(Title = "Location")]
		public int Location
		{
			get;
			set;
		}

		[PowerAutomateDynamicValueAttribute("GetServiceLevelsLookup", "id", "name", SourceParam = nameof(OrganizationId), LookupParam = "orgId")]
		[PowerAutomateField("Service Level", PowerAutomateVisibility.Internal)]
		[SwaggerSchema(Title = "Service Level")]
		public int ServiceLevel
		{
			get;
			set;
		}

		[PowerAutomateField("VIP", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "VIP")]
		public bool Vip
		{
			get;
			set;
		}

		[PowerAutomateField("First Name", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "First Name")]
		public string FirstName
		{
			get;
			set;
		}

		[PowerAutomateField("Last Name", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Last Name")]
		public string LastName
		{
			get;
			set;
		}

		/// <summary>
		/// Labelled "Middle Initial" in both attributes although the property is named Initials;
		/// the label text, not the property name, is what the schema title shows.
		/// </summary>
		[PowerAutomateField("Middle Initial", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Middle Initial")]
		public string Initials
		{
			get;
			set;
		}

		[PowerAutomateField("Display Name", PowerAutomateVisibility.Internal)]
		[SwaggerSchema(Title = "Display Name")]
		public string DisplayName
		{
			get;
			set;
		}

		[PowerAutomateField("Alternate E-mail Address", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Alternate E-mail Address")]
		public string AlternateEmail
		{
			get;
			set;
		}

		[PowerAutomateField("External E-mail Address", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "External E-mail Address")]
		public string ExternalEmail
		{
			get;
			set;
		}

		/// <summary>
		/// The email and mobile password-request flags are separate bools, so both, either or
		/// neither can be true; the mobile number they go with is the SendPasswordRequestMobile
		/// string below, labelled just "Mobile".
		/// </summary>
		[PowerAutomateField("Send Password Request Email", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Send Password Request Email")]
		public bool IsSendPasswordRequestEmail
		{
			get;
			set;
		}

		[PowerAutomateField("Send Password Request Mobile", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Send Password Request Mobile")]
		public bool IsSendPasswordRequestMobile
		{
			get;
			set;
		}

		[PowerAutomateField("Mobile", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Mobile")]
		public string SendPasswordRequestMobile
		{
			get;
			set;
		}

		/// <summary>
		/// Typed as the TwoFactorProvider enum from the Users namespace, so only that enum's values
		/// fit here.
		/// </summary>
		[PowerAutomateField("Two Factor Provider", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Two Factor Provider")]
		public TwoFactorProvider TwoFactorProvider
		{
			get;
			set;
		}

		/// <summary>
		/// Labelled "New Azure AD user" although the property is named IsO365User.
		/// </summary>
		[PowerAutomateField("New Azure AD user", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "New Azure AD user")]
		public bool IsO365User
		{
			get;
			set;
		}

		[PowerAutomateField("Exclude From MFA Compliance", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Exclude From MFA Compliance")]
		public bool ExcludeFromMFACompliance
		{
			get;
			set;
		}

		/// <summary>
		/// Nothing in this class links the reason to ExcludeFromMFACompliance; a reason can be set
		/// while the flag is false, and the flag can be true with a null reason.
		/// </summary>
		[PowerAutomateField("Exclusion from MFA Compliance Reason", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Exclusion from MFA Compliance Reason")]
		public string ExclusionReasonMFACompliance
		{
			get;
			set;
		}

		/// <summary>
		/// Labelled "Exclude from Room/Shared Mailbox Logon Blocking"; the property name
		/// BlockingExclude does not spell this out.
		/// </summary>
		[PowerAutomateField("Exclude from Room/Shared Mailbox Logon Blocking", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Exclude from Room/Shared Mailbox Logon Blocking")]
		public bool BlockingExclude
		{
			get;
			set;
		}

		/// <summary>
		/// Nullable, so null stands for no disclaimer chosen, unlike the plain int lookups above,
		/// which fall back to 0.
		/// </summary>
		[PowerAutomateDynamicValueAttribute("GetDisclaimersLookup", "id", "name", SourceParam = nameof(OrganizationId), LookupParam = "orgId")]
		[PowerAutomateField("Disclaimer", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Disclaimer")]
		public int? DisclaimerId
		{
			get;
			set;
		}

		/// <summary>
		/// New Signature and Reply Signature both name the same GetEmailSignaturesLookup with the
		/// same fields and source, and differ only in label and property.
		/// </summary>
		[PowerAutomateDynamicValueAttribute("GetEmailSignaturesLookup", "id", "name", SourceParam = nameof(OrganizationId), LookupParam = "orgId")]
		[PowerAutomateField("New Signature", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "New Signature")]
		public int? EmailSignatureId
		{
			get;
			set;
		}

		[PowerAutomateDynamicValueAttribute("GetEmailSignaturesLookup", "id", "name", SourceParam = nameof(OrganizationId), LookupParam = "orgId")]
		[PowerAutomateField("Reply Signature", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Reply Signature")]
		public int? ReplySignatureId
		{
			get;
			set;
		}

		[PowerAutomateField("Block Local Signatures", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Block Local Signatures")]
		public bool BlockLocalSignatures
		{
			get;
			set;
		}

		/// <summary>
		/// Nullable, so leaving it null means no override is chosen.
		/// </summary>
		[PowerAutomateDynamicValueAttribute("GetDeviceProfilesLookup", "id", "name", SourceParam = nameof(OrganizationId), LookupParam = "orgId")]
		[PowerAutomateField("Device Profile Override", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Device Profile Override")]
		public int? DeviceProfileOverride
		{
			get;
			set;
		}

		[PowerAutomateField("Address", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Address")]
		public string Address
		{
			get;
			set;
		}

		[PowerAutomateField("City", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "City")]
		public string City
		{
			get;
			set;
		}

		/// <summary>
		/// The only lookup keyed to CountryId instead of OrganizationId, with countryId as the
		/// LookupParam. nameof(CountryId) refers to a property declared further down, which C#
		/// allows. The value itself is held as a string.
		/// </summary>
		[PowerAutomateDynamicValueAttribute("GetStatesLookup", "id", "name", SourceParam = nameof(CountryId), LookupParam = "countryId")]
		[PowerAutomateField("State", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "State")]
		public string State
		{
			get;
			set;
		}

		[PowerAutomateField("Zip", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Zip")]
		public string Zip
		{
			get;
			set;
		}

		/// <summary>
		/// Nullable and, like the organization lookup, declared with no SourceParam.
		/// </summary>
		[PowerAutomateDynamicValueAttribute("GetCountriesLookup", "id", "name")]
		[PowerAutomateField("Country", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Country")]
		public int? CountryId
		{
			get;
			set;
		}

		/// <summary>
		/// Labelled "Phone Number 1" although the property is named BusinessPhone.
		/// </summary>
		[PowerAutomateField("Phone Number 1", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Phone Number 1")]
		public string BusinessPhone
		{
			get;
			set;
		}

		/// <summary>
		/// Extension1 and Extension2 carry the same "Extension" title; only the property name and
		/// position tell them apart, Extension1 following BusinessPhone and Extension2 following
		/// DirectPhone.
		/// </summary>
		[PowerAutomateField("Extension", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Extension")]
		public string Extension1
		{
			get;
			set;
		}

		[PowerAutomateField("Direct Phone", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Direct Phone")]
		public string DirectPhone
		{
			get;
			set;
		}

		[PowerAutomateField("Extension", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Extension")]
		public string Extension2
		{
			get;
			set;
		}

		[PowerAutomateField("Mobile Phone", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Mobile Phone")]
		public string MobilePhone
		{
			get;
			set;
		}

		[PowerAutomateField("Fax", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Fax")]
		public string FaxPhone
		{
			get;
			set;
		}

		[PowerAutomateField("Company", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Company")]
		public string Company
		{
			get;
			set;
		}

		[PowerAutomateField("Office", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Office")]
		public string Office
		{
			get;
			set;
		}

		/// <summary>
		/// Picks a user from the organization's user lookup; nullable, so null means no manager was
		/// chosen.
		/// </summary>
		[PowerAutomateDynamicValueAttribute("GetOrgUsersLookup", "id", "name", SourceParam = nameof(OrganizationId), LookupParam = "orgId")]
		[PowerAutomateField("Manager", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Manager")]
		public int? ManagerAccountId
		{
			get;
			set;
		}

		/// <summary>
		/// BirthDate, HireDate and ActivationDate are nullable, so an unset date is null rather
		/// than DateTime.MinValue.
		/// </summary>
		[PowerAutomateField("Birth Date", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Birth Date")]
		public DateTime? BirthDate
		{
			get;
			set;
		}

		[PowerAutomateField("Hire Date", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Hire Date")]
		public DateTime? HireDate
		{
			get;
			set;
		}

		[PowerAutomateField("Home Phone", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Home Phone")]
		public string HomePhone
		{
			get;
			set;
		}

		[PowerAutomateField("Pager", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Pager")]
		public string Pager
		{
			get;
			set;
		}

		[PowerAutomateField("Web Page", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Web Page")]
		public string WebPage
		{
			get;
			set;
		}

		[PowerAutomateField("Personal Folder", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Personal Folder")]
		public bool IsNeedSetPersonalFolder
		{
			get; 
			set;
		}

		/// <summary>
		/// Holds the drive letter as free text; nothing in this class limits it to one letter.
		/// </summary>
		[PowerAutomateField("Drive Letter", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Drive Letter")]
		public string DriverLetter
		{
			get; 
			set;
		}

		/// <summary>
		/// Labelled "Quota Type" but typed as a bool, so the choice is only true or false.
		/// </summary>
		[PowerAutomateField("Quota Type", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Quota Type")]
		public bool CreateQuotaSoft
		{
			get; 
			set;
		}

		/// <summary>
		/// Starts at 10, and the label gives the unit as Gb, so a request that never sets it asks
		/// for a 10 Gb folder limit.
		/// </summary>
		[PowerAutomateField("Folder Limit Size (Gb)", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Folder Limit Size (Gb)")]
		public decimal PersonalFolderSize
		{
			get;
			set;
		} = 10;

		/// <summary>
		/// A single string despite the plural "Shared Folders" label.
		/// </summary>
		[PowerAutomateField("Shared Folders", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Shared Folders")]
		public string AssignToSharedFolder
		{
			get; 
			set;
		}

		[PowerAutomateField("Shared Folder Access Type", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Shared Folder Access Type")]
		public string SharedFolderAccessType
		{
			get;
			set;
		}

		[PowerAutomateField("Activation Date", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Activation Date")]
		public DateTime? ActivationDate
		{
			get; 
			set;
		}

		/// <summary>
		/// An array of ids picked from the quoted-offers lookup. It starts as an empty array via
		/// the collection expression, so it is not null unless a caller assigns null.
		/// </summary>
		[PowerAutomateDynamicValueAttribute("GetQuotedOffersLookup", "id", "name", SourceParam = nameof(OrganizationId), LookupParam = "orgId")]
		[PowerAutomateField("Licenses", PowerAutomateVisibility.Public)]
		[SwaggerSchema(Title = "Licenses")]
		public string[] OfferIds
		{
			get;
			set;
		} = [];
	}
}
