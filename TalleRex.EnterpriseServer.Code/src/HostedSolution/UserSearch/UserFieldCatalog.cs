/*
 * Holds the fixed catalog of user fields that a search can return, sort on or filter by, with a
 * reader delegate for each that pulls the value out of a UserSearchRow. Database fields read the
 * row's user record, and directory fields read its directory data or manager, yielding null when
 * that part is absent. Requests are checked against the catalog by case-insensitive name through
 * one shared lookup, and Resolve turns a requested name list into definitions. NeedsDirectory then
 * decides, from those definitions, the criteria and the sort, whether directory data has to be
 * loaded for the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserSearch
{
	public static class UserFieldCatalog
	{
		public const string Licenses = "Licenses";
		public const string MailboxPlan = "MailboxPlan";

		// The directory data may be absent.
		static object Dir(UserSearchRow r, Func<UserDirectoryData, object> read)
		{
			// Every directory reader goes through here, so a row without directory data yields
			// null instead of dereferencing it; a bool such as Disabled then comes back as null
			// rather than false.
			return r.Directory == null ? null : read(r.Directory);
		}

		/// <summary>
		/// Array order is the order Describe reports fields in. The manager fields are marked
		/// Directory although they read r.Manager, so asking for them still makes NeedsDirectory
		/// return true.
		/// </summary>
		public static readonly UserFieldDefinition[] Fields = new UserFieldDefinition[]
		{
			new UserFieldDefinition("AccountId", "int", UserFieldSource.Database, true,
				"TalleRex account ID.", r => r.User.AccountId),
			new UserFieldDefinition("ItemId", "int", UserFieldSource.Database, false,
				"Organization item ID the user belongs to.", r => r.User.ItemId),
			new UserFieldDefinition("UserPrincipalName", "string", UserFieldSource.Database, true,
				"Sign-in name (UPN).", r => r.User.UserPrincipalName),
			new UserFieldDefinition("DisplayName", "string", UserFieldSource.Database, true,
				"Display name.", r => r.User.DisplayName),
			new UserFieldDefinition("PrimaryEmailAddress", "string", UserFieldSource.Database, false,
				"Primary email address.", r => r.User.PrimaryEmailAddress),
			new UserFieldDefinition("AccountType", "string", UserFieldSource.Database, false,
				"User, Mailbox, OnlineMailbox, SharedMailbox, Room, Equipment, ...", r => r.User.AccountType.ToString()),
			new UserFieldDefinition("AccountStatus", "string", UserFieldSource.Database, false,
				"TalleRex account status (e.g. PendingDeletion).", r => r.User.AccountStatus.ToString()),
			new UserFieldDefinition("IsVIP", "bool", UserFieldSource.Database, false,
				"Marked as VIP.", r => r.User.IsVIP),
			new UserFieldDefinition("IsO365Account", "bool", UserFieldSource.Database, false,
				"Synchronized with Microsoft 365.", r => r.User.IsO365Account),
			new UserFieldDefinition("OrganizationLocationName", "string", UserFieldSource.Database, true,
				"TalleRex location.", r => r.User.OrganizationLocationName),
			new UserFieldDefinition("SubscriberNumber", "string", UserFieldSource.Database, false,
				"Subscriber (employee) number.", r => r.User.SubscriberNumber),
			new UserFieldDefinition("LevelId", "int", UserFieldSource.Database, false,
				"Service level ID.", r => r.User.LevelId),
			new UserFieldDefinition("ExcludeFromMFACompliance", "bool", UserFieldSource.Database, false,
				"Excluded from MFA-compliance reporting.", r => r.User.ExcludeFromMFACompliance),
			new UserFieldDefinition("ExcludeFromMFAEnforcement", "bool", UserFieldSource.Database, false,
				"Excluded from MFA enforcement.", r => r.User.ExcludeFromMFAEnforcement),
			new UserFieldDefinition(MailboxPlan, "string", UserFieldSource.Database, false,
				"Exchange mailbox plan.", r => r.User.MailboxPlan),

			new UserFieldDefinition("FirstName", "string", UserFieldSource.Directory, false,
				"Given name (directory).", r => Dir(r, d => d.FirstName)),
			new UserFieldDefinition("LastName", "string", UserFieldSource.Directory, true,
				"Surname (directory).", r => Dir(r, d => d.LastName)),
			new UserFieldDefinition("JobTitle", "string", UserFieldSource.Directory, true,
				"Job title (directory).", r => Dir(r, d => d.JobTitle)),
			new UserFieldDefinition("Department", "string", UserFieldSource.Directory, true,
				"Department (directory).", r => Dir(r, d => d.Department)),
			new UserFieldDefinition("Office", "string", UserFieldSource.Directory, false,
				"Office (directory).", r => Dir(r, d => d.Office)),
			new UserFieldDefinition("Company", "string", UserFieldSource.Directory, false,
				"Company (directory).", r => Dir(r, d => d.Company)),
			new UserFieldDefinition("City", "string", UserFieldSource.Directory, false,
				"City (directory).", r => Dir(r, d => d.City)),
			new UserFieldDefinition("State", "string", UserFieldSource.Directory, false,
				"State (directory).", r => Dir(r, d => d.State)),
			new UserFieldDefinition("Country", "string", UserFieldSource.Directory, false,
				"Country (directory).", r => Dir(r, d => d.Country)),
			new UserFieldDefinition("Disabled", "bool", UserFieldSource.Directory, false,
				"Account disabled (directory).", r => Dir(r, d => d.Disabled)),
			new UserFieldDefinition("Locked", "bool", UserFieldSource.Directory, false,
				"Account locked out (directory).", r => Dir(r, d => d.Locked)),
			new UserFieldDefinition("PasswordNeverExpires", "bool", UserFieldSource.Directory, false,
				"Password never expires (directory).", r => Dir(r, d => d.PasswordNeverExpires)),
			new UserFieldDefinition("PasswordExpirationDateTime", "datetime", UserFieldSource.Directory, true,
				"When the password expires (directory).", r => Dir(r, d => d.PasswordExpirationDateTime)),
			new UserFieldDefinition("LastSignInDateTime", "datetime", UserFieldSource.Directory, true,
				"Last sign-in (directory).", r => Dir(r, d => d.LastSignInDateTime)),
			new UserFieldDefinition("ManagerDisplayName", "string", UserFieldSource.Directory, false,
				"Manager display name (directory, resolved to the manager's account).",
				r => r.Manager == null ? null : r.Manager.DisplayName),
			new UserFieldDefinition("ManagerUserPrincipalName", "string", UserFieldSource.Directory, false,
				"Manager UPN (directory, resolved to the manager's account).",
				r => r.Manager == null ? null : r.Manager.UserPrincipalName),

			new UserFieldDefinition("DirectoryDataAsOf", "datetime", UserFieldSource.Computed, false,
				"When the directory fields of this row were read (null when they were not read).", r => r.Directory == null ? (DateTime?)null : r.Directory.ReadAt),
			new UserFieldDefinition(Licenses, "object[]", UserFieldSource.Computed, false,
				"Stored Microsoft 365 licenses (skuId, offerId, name, isExternal, tags); returned when include contains \"licenses\".",
				r => r.Licenses),
		};

		/// <summary>
		/// Built when the class is first used; two fields whose names differ only by case would
		/// make ToDictionary throw and leave the whole class unusable.
		/// </summary>
		static readonly Dictionary<string, UserFieldDefinition> ByName =
			Fields.ToDictionary(f => f.Name, StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Names here only affect the Filterable flag Describe reports, and only for names that are
		/// also in Fields.
		/// </summary>
		static readonly HashSet<string> FilterableFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"DisplayName", "AccountType", "IsVIP", "IsO365Account", "ExcludeFromMFACompliance",
			"JobTitle", "Department", "Disabled", "PasswordExpirationDateTime", "LastSignInDateTime",
			"Licenses",
		};

		/// <summary>
		/// Used by Resolve when the caller asks for no fields; ManagerDisplayName is a Directory
		/// field, so the default selection already needs directory data.
		/// </summary>
		public static readonly string[] DefaultFields = new string[]
		{
			"AccountId", "ItemId", "UserPrincipalName", "DisplayName", "PrimaryEmailAddress",
			"AccountType", "IsO365Account", "Department", "JobTitle", "Disabled",
			"LastSignInDateTime", "ManagerDisplayName",
		};

		public static bool TryGet(string name, out UserFieldDefinition field)
		{
			// Dictionary lookup throws on a null key, so null is mapped to an empty name, which
			// matches no field and returns false.
			return ByName.TryGetValue(name ?? string.Empty, out field);
		}

		public static UserFieldInfo[] Describe()
		{
			// Source is lowercased for output, so UserFieldSource.Database is reported as
			// "database"; Sortable comes from the definition, while Filterable comes from the
			// separate set.
			return Fields.Select(f => new UserFieldInfo
			{
				Name = f.Name,
				Type = f.Type,
				Source = f.Source.ToString().ToLowerInvariant(),
				Filterable = FilterableFields.Contains(f.Name),
				Sortable = f.Sortable,
				Description = f.Description
			}).ToArray();
		}

		public static UserFieldDefinition[] Resolve(string[] names, out string[] unknown)
		{
			// Only a null or zero-length array falls back to the defaults; an array holding only
			// blank names yields no fields at all.
			string[] wanted = names == null || names.Length == 0 ? DefaultFields : names;
			List<string> unknownNames = new List<string>();
			List<UserFieldDefinition> definitions = new List<UserFieldDefinition>();

			// Blank names are dropped and duplicates are removed ignoring case, keeping the first
			// spelling. For example, {"displayname", "DisplayName", " ", "Foo"} gives one
			// DisplayName definition and unknown {"Foo"}.
			foreach (string name in wanted.Where(n => !string.IsNullOrWhiteSpace(n)).Distinct(StringComparer.OrdinalIgnoreCase))
			{
				UserFieldDefinition field;
				if (TryGet(name, out field))
				{
					definitions.Add(field);
				}
				else
				{
					unknownNames.Add(name);
				}
			}

			// Unknown names are returned in request order rather than thrown, leaving it to the
			// caller to decide whether they are an error.
			unknown = unknownNames.ToArray();
			return definitions.ToArray();
		}

		public static bool NeedsDirectory(IEnumerable<UserFieldDefinition> fields, UserAdvancedCriteria criteria, string sort)
		{
			UserFieldDefinition sortField;
			// DirectoryDataAsOf is Computed but reads r.Directory.ReadAt, so it is checked by
			// name; without that check it would always be null. The checks short-circuit, so the
			// criteria and sort tests run only when no selected field already requires directory
			// data. The sort counts only when the name UserSearchEngine.SortField returns is a
			// known Directory field.
			return fields.Any(f => f.Source == UserFieldSource.Directory || f.Name == "DirectoryDataAsOf")
				|| UserSearchEngine.CriteriaNeedDirectory(criteria)
				|| (TryGet(UserSearchEngine.SortField(sort), out sortField) && sortField.Source == UserFieldSource.Directory);
		}
	}
}
