/*
 * Plain data for a saved log search: its id, etag and name, plus properties holding the category,
 * display name, query and version.
 */
using System;
using System.Linq;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor
{
    public class SavedSearch
    {
        private string _name;

        public string Id { get; set; }
        
        public string Etag { get; set; }
        
        public string Name
        {
            get
            {
                // With no assigned name, the last path segment of Id is used; e.g. Id "x/y/z"
                // gives "z", and an Id without a slash is returned whole. The result is null when
                // both are null.
                return _name ?? Id?.Split('/').Last();
            }
            set { _name = value; }
        }

        public SavedSearchProperties Properties { get; set; }
    }

    public class SavedSearchProperties
    {
        public string Category { get; set; }

        public string DisplayName { get; set; }
        
        public string Query { get; set; }
        
        public int Version { get; set; }
    }
}
