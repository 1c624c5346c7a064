/*
 * Lists and probes Chocolatey package sources by one of two routes: a source that looks like a
 * NuGet v3 service index is read over HTTP, and any other source is passed to choco.exe search.
 * Both public entry points trim the source and pick the route with IsNuGetV3ServiceIndexUrl, and a
 * blank source gives false or an empty list without any call. The HTTP route first reads the
 * service index to find the search service, then pages through its JSON results. The command route
 * runs choco with limit output and parses "id|version" lines. Both routes produce ChocoPackage
 * name/version pairs, and the HTTP route catches its failures, returning false or the packages
 * read so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using TalleRex.EnterpriseServer.Code.Common;


namespace TalleRex.EnterpriseServer.Code.RemoteDesktopServices
{
    public class ChocoHelper
    {
	    private const string ChocoCmd = "choco.exe";

	    /// <summary>
	    /// One client with a two-minute timeout and a fixed User-Agent is built once and shared by
	    /// every HTTP call in this class.
	    /// </summary>
	    private static HttpClient CreateNuGetV3HttpClient()
	    {
		    HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
		    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "TalleRex/ChocoFeedSync");
		    return httpClient;
	    }

		private static readonly HttpClient NuGetV3Http = CreateNuGetV3HttpClient();

	    /// <summary>
	    /// True when the source answers with at least one package: for v3 an index whose search
	    /// returns a non-empty data array, otherwise a choco search that prints a package line
	    /// before any load error.
	    /// </summary>
	    public static bool IsExistSource(string source)
	    {
		    if (string.IsNullOrWhiteSpace(source))
		    {
			    return false;
		    }

		    string trimmed = source.Trim();
		    if (IsNuGetV3ServiceIndexUrl(trimmed))
		    {
			    return IsExistSourceNuGetV3(trimmed);
		    }

		    return IsExistSourceChocoSearch(trimmed);
	    }

	    /// <summary>
	    /// Returns up to count packages starting at zero-based position start; the v3 route pages
	    /// by skip/take while the choco route pages in fixed blocks of 30.
	    /// </summary>
	    public static IList<ChocoPackage> GetPackages(string source, int start, int count)
	    {
		    if (string.IsNullOrWhiteSpace(source))
		    {
			    return new List<ChocoPackage>();
		    }

		    string trimmed = source.Trim();
		    if (IsNuGetV3ServiceIndexUrl(trimmed))
		    {
			    return GetPackagesNuGetV3(trimmed, start, count);
		    }

		    return GetPackagesChocoSearch(trimmed, start, count);
	    }

	    // Detects NuGet v3 service index URLs
	    private static bool IsNuGetV3ServiceIndexUrl(string source)
	    {
		    // The second test catches index files deeper under a v3 path, such as
		    // "/v3/feed/index.json", which the first test misses.
		    return source.Contains("/v3/index.json", StringComparison.OrdinalIgnoreCase)
		           || (source.EndsWith("index.json", StringComparison.OrdinalIgnoreCase)
		               && source.Contains("/v3/", StringComparison.OrdinalIgnoreCase));
	    }

	    // Used for feeds that are not NuGet v3 service indexes
	    private static bool IsExistSourceChocoSearch(string source)
	    {
		    IList<string> result = CmdUtils.Execute(
			    GetChocoPath(),
			    "search --source=" + QuoteChocolateySourceArg(source) +
			    " --page-size=1 -r -y --no-progress");

		    foreach (string line in result)
		    {
			    if (string.IsNullOrWhiteSpace(line))
			    {
				    continue;
			    }
			    // A load error seen before any package line means the source is unusable, even if
			    // later lines would parse.
			    if (line.Contains("Unable to load", StringComparison.OrdinalIgnoreCase))
			    {
				    return false;
			    }
			    if (IsLimitOutputPackageLine(line))
			    {
				    return true;
			    }
		    }

		    return false;
	    }

	    private static bool IsExistSourceNuGetV3(string serviceIndexUrl)
	    {
		    try
		    {
			    if (!TryResolveNuGetV3SearchService(serviceIndexUrl, out string searchServiceRoot))
			    {
				    return false;
			    }

			    // An empty query with skip 0 and take 1 is the cheapest search that proves the
			    // service returns data.
			    string json = HttpGetString(BuildNuGetV3SearchUrl(searchServiceRoot, "", 0, 1));
			    using var doc = JsonDocument.Parse(json);
			    if (!doc.RootElement.TryGetProperty("data", out JsonElement data) || data.ValueKind != JsonValueKind.Array)
			    {
				    return false;
			    }

			    return data.GetArrayLength() > 0;
		    }
		    catch
		    {
			    return false;
		    }
	    }

	    private static IList<ChocoPackage> GetPackagesChocoSearch(string source, int start, int count)
	    {
		    List<ChocoPackage> packages = new List<ChocoPackage>();

		    const int page = 30;
		    // The starting page is start/30, rounded down; the entries before start on that page
		    // are dropped and the result is cut down to count.
		    for (int pageIndex = start/30, loaded = 0; loaded < start % page + count; pageIndex++, loaded += page)
		    {
			    IList<ChocoPackage> part = ParsePackagesFromLimitOutput(
				    CmdUtils.Execute(
					    GetChocoPath(),
					    $"search --source={QuoteChocolateySourceArg(source)} --page={pageIndex} --page-size={page} -r -y --no-progress"),
				    page);

			    if (!part.Any())
			    {
				    break;
			    }
			    packages.AddRange(part);
		    }

		    // Example: start 45, count 10 gives a first page index of 1 and a target of 15 + 10 =
		    // 25 entries, so one page of 30 is fetched, then 15 are skipped and 10 kept; a short
		    // or empty page ends the loop early.
		    return packages.Skip(start % page).Take(count).ToList();
	    }

	    private static IList<ChocoPackage> GetPackagesNuGetV3(string serviceIndexUrl, int start, int count)
	    {
		    List<ChocoPackage> packages = new List<ChocoPackage>();
		    try
		    {
			    if (!TryResolveNuGetV3SearchService(serviceIndexUrl, out string searchServiceRoot))
			    {
				    return packages;
			    }

			    int skip = start;
			    int remaining = count;
			    // Requests are capped at 100 per call, so count 250 asks for 100, 100 and 50; a
			    // page shorter than asked means the feed is exhausted, and an exception ends the
			    // loop keeping what was already added.
			    while (remaining > 0)
			    {
				    int take = Math.Min(100, remaining);
				    IList<ChocoPackage> page = SearchNuGetV3Page(searchServiceRoot, skip, take);
				    if (page.Count == 0)
				    {
					    break;
				    }

				    packages.AddRange(page);

				    if (page.Count < take)
				    {
					    break;
				    }
				    skip += page.Count;
				    remaining -= page.Count;
			    }
		    }
		    catch
		    {
		    }

		    return packages;
	    }

	    private static bool TryResolveNuGetV3SearchService(string serviceIndexUrl, out string searchServiceRoot)
	    {
		    searchServiceRoot = null;
		    string indexJson;
		    try
		    {
			    indexJson = HttpGetString(serviceIndexUrl);
		    }
		    catch
		    {
			    return false;
		    }

		    // Parse errors here are not caught locally; both callers wrap this call in their own
		    // try and turn any exception into false or an empty result.
		    using var indexDoc = JsonDocument.Parse(indexJson);
		    if (!indexDoc.RootElement.TryGetProperty("resources", out JsonElement resources)
		        || resources.ValueKind != JsonValueKind.Array)
		    {
			    return false;
		    }

		    foreach (JsonElement res in resources.EnumerateArray())
		    {
			    if (!res.TryGetProperty("@type", out JsonElement typeElem)
			        || !res.TryGetProperty("@id", out JsonElement idElem)
			        || idElem.ValueKind != JsonValueKind.String)
			    {
				    continue;
			    }

			    if (!ResourceTypeIsSearchQueryService(typeElem))
			    {
				    continue;
			    }

			    // The first resource whose type matches decides the result, so an empty @id there
			    // gives false without checking later resources.
			    searchServiceRoot = idElem.GetString();
			    return !string.IsNullOrEmpty(searchServiceRoot);
		    }

		    return false;
	    }

	    private static bool ResourceTypeIsSearchQueryService(JsonElement typeElem)
	    {
		    switch (typeElem.ValueKind)
		    {
			    case JsonValueKind.Array:
				    return typeElem.EnumerateArray()
					    .Any(t => t.ValueKind == JsonValueKind.String
					              && (t.GetString()?.StartsWith("SearchQueryService", StringComparison.Ordinal) ?? false));
			    case JsonValueKind.String:
				    return typeElem.GetString()?.StartsWith("SearchQueryService", StringComparison.Ordinal) ?? false;
			    default:
				    return false;
		    }
	    }

	    private static string BuildNuGetV3SearchUrl(string searchServiceRoot, string query, int skip, int take)
	    {
		    // The query string is appended with "?" or "&" depending on whether the root already
		    // has one; a root ending "/query" gives "/query?q=&skip=0&take=1&prerelease=false".
		    string sep = searchServiceRoot.Contains('?', StringComparison.Ordinal) ? "&" : "?";
		    return $"{searchServiceRoot}{sep}q={Uri.EscapeDataString(query ?? "")}&skip={skip}&take={take}&prerelease=false";
	    }

	    private static IList<ChocoPackage> SearchNuGetV3Page(string searchServiceRoot, int skip, int take)
	    {
		    string json = HttpGetString(BuildNuGetV3SearchUrl(searchServiceRoot, "", skip, take));
		    using var doc = JsonDocument.Parse(json);
		    if (!doc.RootElement.TryGetProperty("data", out JsonElement data) || data.ValueKind != JsonValueKind.Array)
		    {
			    return new List<ChocoPackage>();
		    }

		    List<ChocoPackage> list = new List<ChocoPackage>();
		    foreach (JsonElement item in data.EnumerateArray())
		    {
			    if (!item.TryGetProperty("id", out JsonElement idP)
			        || idP.ValueKind != JsonValueKind.String
			        || !item.TryGetProperty("version", out JsonElement verP)
			        || verP.ValueKind != JsonValueKind.String)
			    {
				    continue;
			    }

			    list.Add(new ChocoPackage { Name = idP.GetString(), Version = verP.GetString() });
		    }

		    return list;
	    }

	    private static string HttpGetString(string url)
	    {
		    // Blocks on the async calls so the synchronous callers can use it; a non-success
		    // status throws through EnsureSuccessStatusCode.
		    using var req = new HttpRequestMessage(HttpMethod.Get, url);
		    using HttpResponseMessage resp = NuGetV3Http.SendAsync(req).GetAwaiter().GetResult();
		    resp.EnsureSuccessStatusCode();
		    return resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
	    }

	    private static string QuoteChocolateySourceArg(string source)
	    {
		    // CreateProcess passes a single argv; quote and escape inner quotes and backslashes per Windows CRT rules.
		    StringBuilder quoted = new StringBuilder("\"");
		    // Backslashes are held back until the next character shows whether they precede a
		    // quote, since only then must they be doubled.
		    int backslashes = 0;
		    foreach (char ch in source)
		    {
			    if (ch == '\\')
			    {
				    backslashes++;
				    continue;
			    }
			    // Before a quote the pending run is doubled plus one to escape the quote, e.g. a"b
			    // becomes a\"b; before any other character the run is kept as is.
			    quoted.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
			    quoted.Append(ch);
			    backslashes = 0;
		    }
		    // A trailing run is doubled so it does not escape the closing quote: a source ending
		    // in one backslash ends with two before the quote.
		    quoted.Append('\\', backslashes * 2);
		    return quoted.Append('"').ToString();
	    }

	    // Package lines are "pkg.id|version".
	    private static bool IsLimitOutputPackageLine(string line)
	    {
		    int p = line.IndexOf('|');
		    // Accepts exactly one '|' with text on both sides: "git|2.4" passes, "|2.4", "git|"
		    // and "a|b|c" do not.
		    return p > 0 && p < line.Length - 1 && line.IndexOf('|', p + 1) < 0;
	    }

	    private static IList<ChocoPackage> ParsePackagesFromLimitOutput(IList<string> result, int maxCount)
	    {
		    List<ChocoPackage> list = new List<ChocoPackage>();
		    foreach (string line in result)
		    {
			    if (string.IsNullOrWhiteSpace(line))
			    {
				    continue;
			    }

			    // A load error stops parsing but keeps the packages already collected.
			    if (line.Contains("Unable to load", StringComparison.OrdinalIgnoreCase))
			    {
				    break;
			    }

			    if (!IsLimitOutputPackageLine(line))
			    {
				    continue;
			    }

			    // The line was checked to hold exactly one '|', so the split yields a non-empty
			    // name and version.
			    int p = line.IndexOf('|');
			    list.Add(new ChocoPackage
			    {
				    Name = line.Substring(0, p),
				    Version = line.Substring(p + 1)
			    });

			    if (list.Count >= maxCount)
			    {
				    break;
			    }
		    }

		    return list;
	    }

	    private static string GetChocoPath()
	    {
		    // If ChocolateyInstall is unset the variable reads as null and the path becomes just
		    // "\choco.exe".
		    return Environment.GetEnvironmentVariable("ChocolateyInstall") + "\\" + ChocoCmd;
	    }
	}
}
