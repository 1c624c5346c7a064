using System;
using System.Linq;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserSearch
{
    /// <summary>A field users can be searched by: how to read one user's value for it, and what kind of value it is.</summary>
    public class UserFieldDefinition
    {
        /// <summary>
        /// Read is stored as given and invoked per row; it must cope with a null Directory, Manager
        /// or LicenseSkuIds.
        /// </summary>
        public UserFieldDefinition(string name, string type, UserFieldSource source, bool sortable, string description, Func<UserSearchRow, object?> read)
        {
            Name = name;
            Type = type;
            Source = source;
            Sortable = sortable;
            Description = description;
            Read = read;
        }

        /// <summary>The field's name.</summary>
        public string Name { get; }

        /// <summary>The kind of value the field holds.</summary>
        public string Type { get; }

        /// <summary>The data source the field reads from.</summary>
        public UserFieldSource Source { get; }

        /// <summary>True when the field can order results.</summary>
        public bool Sortable { get; }

        /// <summary>The field's description.</summary>
        public string Description { get; }

        /// <summary>The field's value for one user.</summary>
        public Func<UserSearchRow, object?> Read { get; }
    }
}
