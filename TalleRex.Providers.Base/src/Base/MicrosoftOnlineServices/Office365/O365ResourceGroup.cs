/*
 * Serializable record of an id and a name, with optional DependOfId and ParentId links that stay
 * null when unset.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    [Serializable]
    public class O365ResourceGroup
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int? DependOfId { get; set; }

        public int? ParentId { get; set; }
    }
}
