/*
 * Saved search with id, etag, name and properties.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class SavedSearch
    {
        private string _name;
        
        public string Id { get; set; }
        public string Etag { get; set; }
        public string Name
        {
            // A name that was never set falls back to the last slash-separated segment of Id; e.g.
            // "a/b/c" gives "c", and a null Id gives null.
            get => _name ?? Id?.Split('/').Last();
            set => _name = value;
        }

        public SavedSearchProperties Properties { get; set; }
    }
}
