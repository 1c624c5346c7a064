/*
 * Turns a member's value into a List<string> through the shared MultiValuedProperty helper, which
 * the array getter also uses. A missing member or null value gives null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

namespace TalleRex.Providers.Base.Common.Runspace.Getters
{
    public class PsObjectMultiValuedPropertyToStringGetter : IPsObjectPropertyGetter
    {
        public object Get(PSObject item, string propertyName)
        {
            var values = MultiValuedProperty.Values(item.Members.FirstOrDefault(x => x.Name == propertyName)?.Value);

            if (values == null)
                return null;

            return values.ToList();
        }
    }

    internal static class MultiValuedProperty
    {
        /// <summary>
        /// The result is a deferred LINQ query, run only when the getters call ToList or ToArray.
        /// </summary>
        public static IEnumerable<string> Values(object value)
        {
            if (value == null)
                return null;

            var psObject = value as PSObject;
            object baseObject = psObject != null ? psObject.BaseObject : value;

            var values = baseObject as IEnumerable;
            // Strings are IEnumerable of char, so they are excluded here; otherwise "abc" would
            // come back as "a", "b", "c".
            if (values != null && !(baseObject is string))
            {
                // Nested PSObjects are unwrapped, nulls are dropped and entries that are blank
                // after trimming are removed.
                return values.Cast<object>()
                             .Where(x => x != null)
                             .Select(x =>
                             {
                                 var innerPsObject = x as PSObject;
                                 return (innerPsObject != null ? innerPsObject.BaseObject : x).ToString()
                                                                                              .Trim();
                             })
                             .Where(x => x.Length > 0);
            }

            // A single value is split on spaces using the string form of the value as passed in;
            // empty pieces are kept, so "a  b" gives "a", "", "b".
            return value.ToString()
                        .Split(new[] { ' ' })
                        .Select(x => x.Trim());
        }
    }
}
