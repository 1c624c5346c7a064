/*
 * Keeps a list of external host names that can be built from a comma- or semicolon-separated value
 * and turned back into a ", "-joined string. The backing list is created lazily: Items creates it
 * on first read, while Count reports zero without creating it. Equality compares the two lists as
 * case-insensitive sets of the same size, and Equals defers to the == operator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace TalleRex.CoreEnterpriseServer.Base.EmailSecurity
{
    [Serializable]
    public class ExternalFQDN
    {
        private List<string> items;

        public List<string> Items
        {
            get
            {
                // Also covers the case where a null was assigned through the setter or by the
                // object constructor, so callers always receive a list.
                if (items == null)
                {
                    items = new List<string>();
                }

                return items;
            }

            set { items = value; }
        }

        public void Remove(string obj)
        {
            if (obj == null)
            {
                return;
            }

            Items.Remove(obj);
        }

        public void Add(string obj)
        {
            if (obj == null)
            {
                return;
            }

            Items.Add(obj);
        }

        public int Count
        {
            get
            {
                // Reads the field rather than Items, so asking for the count does not allocate an
                // empty list.
                if (items == null)
                {
                    return 0;
                }

                return items.Count();
            }
        }

        public ExternalFQDN()
        {

        }
        public ExternalFQDN(object data)
        {
            // Splits on ',' or ';', drops empty pieces, then lower-cases, trims and de-duplicates.
            // For example, "B.com; b.com,c" becomes ["b.com", "c"]. A null argument leaves the
            // list null until Items is read.
            Items = data == null ? null : data.ToString().Split(new [] {',',';'}, StringSplitOptions.RemoveEmptyEntries).Select(m => m.ToLower().Trim()).Distinct().ToList();
        }

        public override string ToString()
        {
            return string.Join(", ", Items);
        }

        public static bool operator ==(ExternalFQDN a, ExternalFQDN b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            
            if ((object)a == null || (object)b == null)
            {
                return false;
            }

            if (a.Count != b.Count)
            {
                return false;
            }

            if (a.Count == 0)
            {
                return true;
            }
            
            // Each item of a must match some item of b ignoring case. This runs only after the
            // counts have been found equal.
            return a.Items.All(i => b.Items.Any(m => String.Compare(i, m, true) == 0));
        }

        public static bool operator !=(ExternalFQDN a, ExternalFQDN b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var aObj = obj as ExternalFQDN;

            if (aObj == null)
            {
                return false;
            }

            return this == aObj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
