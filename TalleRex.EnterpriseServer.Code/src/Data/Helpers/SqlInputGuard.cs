using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.Data.Helpers
{
	/// <summary>
	/// Validation for values that can not be parameterized in SQL:
	/// ORDER BY expressions and table/column names.
	/// <para>
	/// Prefer comparison against an explicit allow-list
	/// (<see cref="AllowedColumnOrEmpty"/>, <see cref="AllowedSortOrEmpty"/>); pattern-based
	/// validation is a fallback for columns that are not part of an allow-list.
	/// </para>
	/// </summary>
	public static class SqlInputGuard
	{
		/// <summary>Character limit for a sort/identifier fragment.</summary>
		public const int MaxLength = 50;

		/// <summary>
		/// One optional qualifier followed by a name, e.g. "dbo.Users"; only ASCII letters, digits
		/// and underscore, with no leading digit.
		/// </summary>
		private const string IdentifierPattern = @"(?:[A-Za-z_][A-Za-z0-9_]*\.)?[A-Za-z_][A-Za-z0-9_]*";

		private static readonly Regex SortExpression = new Regex(
			@"^\s*(?<column>" + IdentifierPattern + @")(?:\s+(?<direction>ASC|DESC))?\s*$",
			RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		/// <summary>
		/// Case-sensitive matching has no effect here because the pattern already lists both letter
		/// cases.
		/// </summary>
		private static readonly Regex Column = new Regex(
			@"^" + IdentifierPattern + @"$",
			RegexOptions.CultureInvariant);

		/// <summary>
		/// An ORDER BY value: `ColumnName` or `qualifier.ColumnName`, optionally
		/// followed by ASC/DESC. Returns the normalized fragment (direction uppercased, ASC
		/// when omitted), or '' when the value does not match or exceeds <see cref="MaxLength"/>.
		/// `100; DELETE FROM x` is not a column, so it is rejected outright.
		/// </summary>
		public static string SortExpressionOrEmpty(string sortExpression)
		{
			if (string.IsNullOrWhiteSpace(sortExpression))
			{
				return string.Empty;
			}

			var match = SortExpression.Match(sortExpression);
			if (!match.Success)
			{
				return string.Empty;
			}

			// An omitted direction becomes ASC, so "Name" returns "Name ASC".
			var direction = match.Groups["direction"].Success
				? match.Groups["direction"].Value.ToUpperInvariant()
				: "ASC";

			var sort = match.Groups["column"].Value + " " + direction;

			// The length is checked after normalization, so the added " ASC" counts toward the 50
			// characters.
			return sort.Length <= MaxLength ? sort : string.Empty;
		}

		/// <summary>
		/// A bare column name (`ColumnName` or `schema.ColumnName`): unchanged, or '' when it is
		/// empty, too long or not an identifier at all.
		/// </summary>
		public static string ColumnOrEmpty(string column)
		{
			// Null, empty, longer than 50 characters or not an identifier all give ''.
			return !String.IsNullOrEmpty(column) && column.Length <= MaxLength && Column.IsMatch(column)
				? column
				: string.Empty;
		}

		/// <summary>
		/// Same validation as <see cref="SortExpressionOrEmpty(string)"/>, but the direction is
		/// only appended (uppercased) when it was given.
		/// </summary>
		public static string SortOrEmpty(string sortExpression)
		{
			if (string.IsNullOrWhiteSpace(sortExpression))
			{
				return string.Empty;
			}

			var match = SortExpression.Match(sortExpression);
			if (!match.Success)
			{
				return string.Empty;
			}

			// "name desc" becomes "name DESC"; plain "name" stays "name".
			var sort = match.Groups["column"].Value;
			if (match.Groups["direction"].Success)
			{
				sort += " " + match.Groups["direction"].Value.ToUpperInvariant();
			}

			return sort.Length <= MaxLength ? sort : string.Empty;
		}

		/// <summary>
		/// A separator-delimited column list: every part cleaned with <see cref="ColumnOrEmpty"/>,
		/// rejoined with the same separator. Returns '' as soon as a single part fails validation
		/// or the final string exceeds <see cref="MaxLength"/>.
		/// </summary>
		public static string ColumnListOrEmpty(string columns, char separator)
		{
			if (string.IsNullOrWhiteSpace(columns))
			{
				return string.Empty;
			}

			// Any empty or invalid part, including a trailing separator as in "a,b,", rejects the
			// whole list.
			var parts = columns.Split(separator);
			var cleaned = new string[parts.Length];
			for (var i = 0; i < parts.Length; i++)
			{
				var column = ColumnOrEmpty(parts[i].Trim());
				if (column.Length == 0)
				{
					return string.Empty;
				}

				cleaned[i] = column;
			}

			var joined = string.Join(separator.ToString(), cleaned);
			return joined.Length <= MaxLength ? joined : string.Empty;
		}

		/// <summary>
		/// True for column names that hold credential/secret material and must be excluded from
		/// any sort/filter exposure: names containing "pass" (unless they also contain one of the
		/// non-secret parts such as date or state) or one of the secret name parts (salt, hash,
		/// token, keys, ...).
		/// </summary>
		public static bool IsSecretColumnName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}

			var lower = name.ToLowerInvariant();
			// "password" counts as secret; "PasswordChangedDate" does not, because it contains
			// "date". The check is a plain substring match, so "passage" (contains "age") also
			// escapes the "pass" rule.
			if (lower.Contains("pass") && !PasswordButNotASecret.Any(lower.Contains))
			{
				// e.g. PasswordChangedDate or PasswordExpirationDate are not credential material themselves.
				return true;
			}

			// This still runs for "pass" names that were exempted, so a name like
			// "PasswordHashDate" is secret through "hash".
			return SecretNameParts.Any(lower.Contains);
		}

		/// <summary>
		/// Builds the Dynamic LINQ <c>OrderBy(string)</c> string from an OrderBy value
		/// ("col" / "col asc" / "col desc", comma separated, at most three columns), validating
		/// every column token as a public readable, non-indexed property of simple type of
		/// <paramref name="type"/> that is not a credential/secret column.
		/// Returns <c>""</c> when <paramref name="type"/> is null, the value is empty, the list
		/// exceeds three columns, or any single token fails.
		/// </summary>
		public static string DynamicOrderByOrEmpty(Type type, string orderBy)
		{
			if (type == null || string.IsNullOrWhiteSpace(orderBy))
			{
				return string.Empty;
			}

			var parts = orderBy.Split(',');
			// "a,b,c,d" is rejected entirely instead of being cut to three columns.
			if (parts.Length > 3)
			{
				return string.Empty;
			}

			var normalized = new List<string>();
			foreach (var part in parts)
			{
				var match = DynamicOrderTerm.Match(part);
				if (!match.Success)
				{
					return string.Empty;
				}

				var name = match.Groups["name"].Value;
				// The name is matched case-insensitively, but the property's own spelling is what
				// gets emitted, so the input text never goes into the expression.
				var prop = type.GetProperties().FirstOrDefault(p =>
					p.CanRead &&
					p.GetIndexParameters().Length == 0 &&
					string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) &&
					IsSimple(p.PropertyType) &&
					!SqlInputGuard.IsSecretColumnName(p.Name));
				if (prop == null)
				{
					// Unknown, non-simple or secret property: no throw, nothing applied.
					return string.Empty;
				}

				// Without a direction the term is emitted with none, leaving the default order to
				// Dynamic LINQ; "id DESC" becomes "Id desc".
				normalized.Add(prop.Name + (match.Groups["direction"].Success
					? " " + match.Groups["direction"].Value.ToLowerInvariant()
					: string.Empty));
			}

			return string.Join(", ", normalized);
		}

		private static bool IsSimple(Type type)
		{
			// int? and Guid? count as simple through their underlying type.
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
		}

		/// <summary>
		/// Returns the allow-list's own spelling of <paramref name="column"/> when it is an
		/// identifier (<= <see cref="MaxLength"/> chars) found in <paramref name="allowed"/>
		/// (case-insensitive), else ''.
		/// </summary>
		public static string AllowedColumnOrEmpty(string column, IEnumerable<string> allowed)
		{
			if (string.IsNullOrEmpty(column) || column.Length > MaxLength || !Column.IsMatch(column))
			{
				return string.Empty;
			}

			// Null and empty inputs are rejected before allowed is enumerated; allowed itself must
			// not be null.
			return allowed.FirstOrDefault(a => string.Equals(a, column, StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
		}

		/// <summary>
		/// Same as <see cref="SortExpressionOrEmpty(string)"/> but the column must also be one of
		/// <paramref name="allowed"/> — the column is re-emitted in the allow-list item's own
		/// spelling, so user input never reaches the generated SQL text.
		/// </summary>
		public static string AllowedSortOrEmpty(string sortExpression, IEnumerable<string> allowed)
		{
			if (string.IsNullOrWhiteSpace(sortExpression))
			{
				return string.Empty;
			}

			var match = SortExpression.Match(sortExpression);
			if (!match.Success)
			{
				return string.Empty;
			}

			var column = AllowedColumnOrEmpty(match.Groups["column"].Value, allowed);
			if (column.Length == 0)
			{
				return string.Empty;
			}

			var direction = match.Groups["direction"].Success
				? match.Groups["direction"].Value.ToUpperInvariant()
				: "ASC";

			// Unlike SortExpressionOrEmpty, there is no length check after the direction is
			// appended; the column length was already limited inside AllowedColumnOrEmpty.
			return column + " " + direction;
		}

		private static readonly string[] SecretNameParts =
		{
			"pwd",
			"secret",
			"token",
			"salt",
			"hash",
			"privatekey",
			"private_key",
			"pfx",
			"apikey",
			"api_key",
			"credential",
			"connectionstring",
			"sharedkey",
			"accesskey",
			"encryptionkey",
		};

		/// <summary>
		/// Parts that mark a "pass" column name as not holding secret material.
		/// </summary>
		private static readonly string[] PasswordButNotASecret =
		{
			"changed",
			"date",
			"state",
			"status",
			"expir",
			"require",
			"sync",
			"reset",
			"policy",
			"length",
			"age",
			"count",
			"enabled",
		};

		/// <summary>
		/// Unlike SortExpression, there is no qualifier part, so "a.Name" fails and rejects the
		/// whole OrderBy value.
		/// </summary>
		private static readonly Regex DynamicOrderTerm = new Regex(
			@"^\s*(?<name>[A-Za-z_][A-Za-z0-9_]*)(?:\s+(?<direction>asc|desc))?\s*$",
			RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
	}
}
