using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.StatisticsServers;

namespace TalleRex.EnterpriseServer.Code.StatisticsServers;

internal static class StatsSiteLoginBuilder
{
	private static readonly string[] TokenFields = ["token_auth"];

	/// <summary>
	/// The URL as it may be displayed. Token fields are dropped from the query. When the password is given, a query pair
	/// whose value is the password is dropped as well. When neither a token nor such a pair exists, the password is removed
	/// from the path instead.
	/// </summary>
	public static string Redact(string url, string password)
	{
		if (string.IsNullOrEmpty(url))
		{
			return url;
		}

		var (address, pairs) = Split(url);
		var hasToken = pairs.Any(f => IsToken(f.Key));

		if (string.IsNullOrEmpty(password))
		{
			// Rebuilding drops the fragment and re-escapes the kept pairs.
			return hasToken ? Rebuild(address, pairs.Where(f => !IsToken(f.Key))) : url;
		}

		var typed = pairs.Any(f => f.Value == password);

		if (!hasToken && !typed)
		{
			return RemoveFromPath(url, password);
		}

		return Rebuild(address, pairs.Where(f => f.Value != password && !IsToken(f.Key)));
	}

	private static bool IsToken(string field) => TokenFields.Contains(field, StringComparer.OrdinalIgnoreCase);

	private static string Rebuild(string address, IEnumerable<KeyValuePair<string, string>> kept)
	{
		var query = string.Join("&", kept.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));

		// When every pair is dropped, no bare '?' is left.
		return query.Length == 0 ? address : address + "?" + query;
	}

	/// <summary>
	/// The sign-in the URL implies, or null when the URL is empty. When no query value equals the password, the URL is used
	/// as a GET. Otherwise the sign-in is a POST to the address, with the field holding the password named separately and
	/// the remaining query pairs as the fields.
	/// </summary>
	public static StatsSiteLogin Build(string url, string password)
	{
		if (string.IsNullOrEmpty(url))
		{
			return null;
		}

		var (address, pairs) = Split(url);

		if (string.IsNullOrEmpty(password) || !pairs.Any(f => f.Value == password))
		{
			return new StatsSiteLogin { Url = url, Post = false };
		}

		// Only the first pair equal to the password becomes the password field. Others with the
		// same value stay in Fields.
		var passwordField = pairs.First(f => f.Value == password).Key;

		// Keys are distinct because the parser merges repeated keys, so ToDictionary cannot meet a
		// duplicate.
		return new StatsSiteLogin { Url = address, Post = true, Fields = pairs.Where(f => f.Key != passwordField).ToDictionary(f => f.Key, f => f.Value), PasswordField = passwordField, Password = password };
	}

	// Removes every occurrence of the password from the part of the URL that follows the host.
	private static string RemoveFromPath(string url, string password)
	{
		var host = url.IndexOf("://", StringComparison.Ordinal);
		var path = url.IndexOf('/', host < 0 ? 0 : host + 3);

		if (path < 0)
		{
			return url;
		}

		return url[..path] + url[path..].Replace(password, string.Empty);
	}

	// The URL's address (everything before the first '?', without any fragment) and the decoded key-value pairs of its query string.
	private static (string Url, List<KeyValuePair<string, string>> Pairs) Split(string url)
	{
		var fragment = url.IndexOf('#');
		var withoutFragment = fragment < 0 ? url : url[..fragment];

		var query = withoutFragment.IndexOf('?');

		if (query < 0)
		{
			return (withoutFragment, new List<KeyValuePair<string, string>>());
		}

		var pairs = new List<KeyValuePair<string, string>>();
		var values = global::System.Web.HttpUtility.ParseQueryString(withoutFragment[(query + 1)..]);

		// Keys without a value of their own come back as null keys and are dropped here. Repeated
		// keys arrive once, with their values joined by commas.
		foreach (var key in values.AllKeys.Where(k => k is not null))
		{
			pairs.Add(new KeyValuePair<string, string>(key!, values[key]));
		}

		return (withoutFragment[..query], pairs);
	}
}
