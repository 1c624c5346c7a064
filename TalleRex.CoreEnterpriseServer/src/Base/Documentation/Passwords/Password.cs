/*
 * A stored password entry with owner, description, value, version, object name, privacy flag,
 * audit stamps, an optional deletion time and attached tagged items.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.Documentation.Passwords
{
    public class Password
    {
        /// <summary>
        /// A fixed mask of eight asterisks, kept as a constant on the type.
        /// </summary>
        public const string MaskedValue = "********";
        public int Id { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string Description { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public bool IsPrivate { get; set; }
        public int CreatedBy { get; set; }
        public int UpdatedBy { get; set; }
        /// <summary>
        /// Holds the password text itself as a plain string.
        /// </summary>
        public string Value { get; set; }
        public string Version { get; set; }
        public string ObjectName { get; set; }
        public DateTime? DeletedAt { get; set; }
        public List<TaggedItems.TaggedItem> TagItemModels { get; set; }
    }
}
