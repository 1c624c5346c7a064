using System.Linq;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    /// <summary>
    /// Saved search; Name falls back to the last segment of Id.
    /// </summary>
    public class SavedSearch
    {
        #region Properties

        public string Id { get; set; }

        private string _name;

        public string Name
        {
            get
            {
                string result = _name;
                if (result == null)
                {
                    string id = Id;
                    if (id == null)
                    {
                        return null;
                    }

                    // "/a/b/search1" gives "search1"; an Id ending in "/" gives an empty name.
                    result = id.Split(new[] { '/' }, System.StringSplitOptions.None).Last();
                }

                return result;
            }
            set
            {
                _name = value;
            }
        }

        public string Etag { get; set; }
        public SavedSearchProperties Properties { get; set; }

        #endregion
    }
}
