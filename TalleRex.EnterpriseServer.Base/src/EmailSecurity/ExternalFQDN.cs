/*
 * Holds a list of names parsed from comma- or semicolon-separated text, lowercased, trimmed and
 * without duplicates. Items is created empty on first read, so it is never null to callers. Two
 * instances compare equal when they hold the same number of names and each name of one matches a
 * name of the other, ignoring case and order.
 */
namespace TalleRex.EnterpriseServer.Base.EmailSecurity
{
    [Serializable]
    public class ExternalFQDN
    {
        public ExternalFQDN()
        {
        }

        public ExternalFQDN(object data)
        {
            // Null data leaves the list unset, and the getter later supplies an empty one.
            // Example: "A.com;b.com,a.com" gives "a.com" and "b.com".
            Items = data != null ? data.ToString().Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(m => m.ToLower().Trim()).Distinct().ToList() : null;
        }

        private List<string> items;
        public List<string> Items
        {
            get { return items ?? (items = new List<string>()); }
            set => items = value;
        }

        /// <summary>
        /// Reads the field directly, so counting does not create the list.
        /// </summary>
        public int Count => items == null ? 0 : items.Count();

        public void Remove(string obj)
        {
            if (obj == null)
            { return; }

            // Matches exactly and case-sensitively, and removes only the first occurrence.
            Items.Remove(obj);
        }

        public void Add(string obj)
        {
            if (obj == null)
            { return; }

            // Unlike the constructor, this does not lowercase, trim or skip duplicates.
            Items.Add(obj);
        }

        public override string ToString()
        {
            return string.Join(", ", Items);
        }


        #region Compare

        public static bool operator ==(ExternalFQDN a, ExternalFQDN b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            if (a.Count != b.Count)
            { return false; }

            if (a.Count == 0)
            { return true; }

            // Example: {"A.com", "b.com"} and {"b.com", "a.com"} are equal, because case and order
            // are ignored.
            return a.Items.All(i => b.Items.Any(m => string.Compare(i, m, true) == 0));
        }

        public static bool operator !=(ExternalFQDN a, ExternalFQDN b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var item = obj as ExternalFQDN;
            if (item == null)
                return false;

            // Anything that is not an ExternalFQDN, including null, is unequal; otherwise the ==
            // rules apply.
            return this == item;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

    }
}
