using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // Reads TalleRex.EnterpriseServer.Code's DataProvider sources and TalleRex.EnterpriseServer.DataBase's migrations (no SQL Server): every parameter that a stored
    // procedure's latest CREATE/ALTER requires (no default, not a table-valued READONLY one) must be passed by
    // each DataProvider method that calls that procedure.
    public class DataProviderProcedureParametersTests
    {
        [Fact]
        public void EveryRequiredProcedureParameterIsPassed()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "TalleRex.slnx"))) root = Path.GetDirectoryName(root);
            var procedures = Procedures(Path.Combine(root, "TalleRex.EnterpriseServer.DataBase"));

            var methods = new List<(string Name, string Text)>();
            foreach (var file in Directory.GetFiles(Path.Combine(root, "TalleRex.EnterpriseServer.Code/src/Data"), "DataProvider*.cs"))
            {
                var text = File.ReadAllText(file);
                var starts = Regex.Matches(text, @"\n[ \t]+(?:public|private|internal|static)[^\n;=(]*?\b(\w+)\s*\(").ToList();
                for (var i = 0; i < starts.Count; i++)
                    methods.Add((starts[i].Groups[1].Value, text.Substring(starts[i].Index, (i + 1 < starts.Count ? starts[i + 1].Index : text.Length) - starts[i].Index)));
            }
            var passedBy = methods.GroupBy(m => m.Name).ToDictionary(g => g.Key, g => Passed(string.Concat(g.Select(m => m.Text))));

            var missing = new SortedSet<string>();
            foreach (var (name, text) in methods)
            {
                var passed = new HashSet<string>(Passed(text), StringComparer.OrdinalIgnoreCase);
                foreach (var helper in passedBy.Keys.Where(h => h != name && Regex.IsMatch(text, @"\b" + h + @"\(")))
                    passed.UnionWith(passedBy[helper]);
                foreach (Match call in Regex.Matches(text, @"ObjectQualifier\s*\+\s*""(\w+)"""))
                    if (procedures.TryGetValue(call.Groups[1].Value, out var required) && required.Any(p => !passed.Contains(p)))
                        missing.Add(name);
            }

            Assert.Empty(missing);
        }

        static IEnumerable<string> Passed(string text) =>
            Regex.Matches(text, @"SqlParameter\(\s*""@(\w+)""").Select(m => m.Groups[1].Value)
                .Concat(Regex.Matches(text, @"AddObjectParameters\([^;]*?new\[\]\s*\{([^}]*)\}").SelectMany(m => Regex.Matches(m.Groups[1].Value, @"""(\w+)""").Select(n => n.Groups[1].Value)));

        // Procedure name -> its required parameters, from the highest migration version that creates or alters it.
        static Dictionary<string, string[]> Procedures(string folder)
        {
            var project = File.ReadAllText(Path.Combine(folder, "TalleRex.EnterpriseServer.DataBase.csproj"));
            var left = new HashSet<string>(Regex.Matches(project, @"<Compile Remove=""([^""]+)""").Select(m => Path.GetFullPath(Path.Combine(folder, m.Groups[1].Value))));
            var found = new Dictionary<string, (int Version, string[] Required)>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in Directory.GetFiles(Path.Combine(folder, "src"), "*.cs", SearchOption.AllDirectories).Where(f => !left.Contains(Path.GetFullPath(f))))
            {
                var text = Regex.Replace(File.ReadAllText(file), @"""\s*\+\s*""", "").Replace("\\r\\n", "\n").Replace("\\t", "\t");
                var version = Regex.Match(text, @"\[\s*Migration(?:Attribute)?\s*\([^\d\]]*?(\d+)");
                var number = version.Success ? int.Parse(version.Groups[1].Value) : 0;
                foreach (Match procedure in Regex.Matches(text, @"\b(?:CREATE|ALTER)\s+(?:OR\s+ALTER\s+)?PROC(?:EDURE)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?", RegexOptions.IgnoreCase))
                {
                    var rest = text.Substring(procedure.Index + procedure.Length);
                    var end = Regex.Match(rest, @"(?im)^\s*AS\b|\)\s*AS\b|\bAS\s*$|\bAS\s+BEGIN\b");
                    var head = Regex.Replace(rest.Substring(0, end.Success ? end.Index : Math.Min(2000, rest.Length)), @"--[^\n]*|/\*.*?\*/", "", RegexOptions.Singleline);
                    var required = Regex.Split(head, @",(?![^()]*\))").Select(p => Regex.Match(p, @"@(\w+)(.*)", RegexOptions.Singleline))
                        .Where(m => m.Success && !m.Groups[2].Value.Contains('=') && !Regex.IsMatch(m.Groups[2].Value, @"\bREADONLY\b", RegexOptions.IgnoreCase))
                        .Select(m => m.Groups[1].Value).ToArray();
                    if (!found.TryGetValue(procedure.Groups[1].Value, out var known) || known.Version <= number)
                        found[procedure.Groups[1].Value] = (number, required);
                }
            }
            return found.ToDictionary(p => p.Key, p => p.Value.Required, StringComparer.OrdinalIgnoreCase);
        }
    }
}
