/*
 * Edits HTML signature templates using a hashtable of field names to values. ProcessTemplate takes
 * each field whose value is empty and removes short tr, div or span blocks that hold its #field#
 * token and no other field key. NormalizeTemplate turns stray single # signs into ## using a
 * pattern built from every field name and QRCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Base.Common;

public static class SignatureTemplateHelper
{
    /// <summary>
    /// {0} is the tag and {1} the #field# token. Before the token, only text and tags of other
    /// names may appear; after it, the match runs lazily to the first closing tag of the same name.
    /// </summary>
    private const string tagTemplate = @"<{0}[^>]*>(?:(?!<|{1})[\s\S])*(?:<(?!\/?{0})[^>]*>(?:(?!<|{1})[\s\S])*)*{1}[\s\S]*?<\/{0}>";
    private const string preceedTemplate = @"(?<!{0})";
    private const string followTemplate = @"(?!{0})";
    private const string QrCodeTag = "QRCode";
    /// <summary>
    /// Passed to TimeSpan.FromSeconds, so each regex may run up to 100 seconds.
    /// </summary>
    private const int regexTimeout = 100;
    private const string tagExpression = @"<[^>]*>";
    private const string entityExpression = @"&[a-z0-9#]+;";
    private const string whitespaceExpression = @"\s+";
    private static readonly string[] tags = { "tr", "div", "span" };
    private const int minStaticTextLength = 40;
    public static string ProcessTemplate(string template, IEnumerable hashtable)
    {
        // Values that are null become empty strings. Entries that are not DictionaryEntry make the
        // cast throw, and keys that give the same text make ToDictionary throw.
        var templateItems = hashtable.Cast<DictionaryEntry>().ToDictionary(d => d.Key.ToString(), d => d.Value?.ToString() ?? string.Empty);
        foreach (var item in templateItems.Where(i => string.IsNullOrEmpty(i.Value)))
        {
            foreach (var tag in tags)
            {
                // The other keys are passed so that a block shared with another field is kept.
                template = ProcessItem(item.Key, tag, template, templateItems.Keys.Where(k => !k.Equals(item.Key, StringComparison.InvariantCulture)).ToArray());
            }
        }

        return template;
    }

    public static string NormalizeTemplate(string template, IEnumerable hashtable)
    {
        try
        {
            //number signs are the only mandatory attribute in the signature
            //let's check that they are in place and sanitize them if they are malformed;
            //it would allow us to get the template successfully processed and sent;
            var expression = BuildExpression(hashtable.Cast<DictionaryEntry>().ToDictionary(d => d.Key.ToString(), d => d.Value?.ToString() ?? string.Empty));
            // Matches a single # that has no # on either side and does not touch any field name or
            // QRCode. Any failure, including a timeout, returns the template unchanged.
            return Regex.Replace(template, expression, "##", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(regexTimeout));
        }
        catch (Exception)
        {
            return template;
        }
    }

    private static int GetVisibleTextLength(string blockHtml, string fieldToken)
    {
        var timeout = TimeSpan.FromSeconds(regexTimeout);
        // Escaped because field names may contain regex characters.
        var visible = Regex.Replace(blockHtml, Regex.Escape(fieldToken), string.Empty, RegexOptions.IgnoreCase, timeout);
        visible = Regex.Replace(visible, tagExpression, " ", RegexOptions.IgnoreCase, timeout);
        visible = Regex.Replace(visible, entityExpression, " ", RegexOptions.IgnoreCase, timeout);
        visible = Regex.Replace(visible, whitespaceExpression, " ", RegexOptions.None, timeout);
        // Example: "<div>Tel: #Phone#</div>" reduces to "Tel:" (4 characters), which is under 40,
        // so the block is dropped.
        return visible.Trim().Length;
    }

    private static string BuildExpression(Dictionary<string, string> templateItems)
    {
        var result = GetExpressionItem("#", @"[#]");
        foreach (var item in templateItems)
        {
            result = GetExpressionItem(item.Key, result);
        }

        result = GetExpressionItem(QrCodeTag, result);
        return result;
    }

    private static string GetExpressionItem(string item, string initialString)
    {
        return string.Format(global::System.Globalization.CultureInfo.InvariantCulture, preceedTemplate, item) + initialString +
               string.Format(global::System.Globalization.CultureInfo.InvariantCulture, followTemplate, item);
    }

    private static string ProcessItem(string field, string tag, string template, string[] keys)
    {
        var matches = Regex.Matches(
            template,
            string.Format(global::System.Globalization.CultureInfo.InvariantCulture, tagTemplate, tag, "#" + field + "#"),
            RegexOptions.IgnoreCase,
            TimeSpan.FromSeconds(regexTimeout));

        var currentField = "#" + field + "#";
        foreach (Match match in matches)
        {
            // Keys are bare names and Contains is case-sensitive, so any text equal to another
            // field name keeps the block.
            if (Array.Find(keys, k => match.Value.Contains(k)) == null)
            {
                var visible = GetVisibleTextLength(match.Value, currentField);

                if (visible < minStaticTextLength)
                {
                    // Replace removes every identical occurrence of the block, not just this
                    // match.
                    template = template.Replace(match.Value, string.Empty);
                }
            }
        }

        return template;
    }
}
