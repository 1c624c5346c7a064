/*
 * Defines the shapes a user search returns: a total count, rows of field values, a cursor for the
 * next page, and metadata about data source, timing and truncation. It also defines records for
 * licenses, field descriptions, last logon data and organization ids.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.HostedSolution
{
    public class UserSearchResult
    {
        public int TotalCount { get; set; }
        public UserSearchRowValues[] Rows { get; set; }
        public string NextCursor { get; set; }
        public UserQueryMeta Meta { get; set; }
    }

    /// <summary>
    /// ItemTypeNameHandling None keeps type names off the row values, even when the serializer adds
    /// them elsewhere.
    /// </summary>
    [JsonDictionary(ItemTypeNameHandling = TypeNameHandling.None)]
    public class UserSearchRowValues : Dictionary<string, object>
    {
        /// <summary>
        /// Keys compare case-insensitively by ordinal, so "mail" and "Mail" address the same entry
        /// and adding both throws.
        /// </summary>
        public UserSearchRowValues() : base(StringComparer.OrdinalIgnoreCase) { }
    }

    public class UserSearchLicense
    {
        public Guid SkuId { get; set; }
        public string OfferId { get; set; }
        public string Name { get; set; }
        public bool IsExternal { get; set; }
        public string[] Tags { get; set; }
    }

    public class UserQueryMeta
    {
        public string DataSource { get; set; }
        /// <summary>
        /// Nullable, so the directory data time can be absent.
        /// </summary>
        public DateTime? DirectoryDataAsOf { get; set; }
        public int UsersWithDirectoryData { get; set; }
        public int UsersWithoutDirectoryData { get; set; }
        public long ElapsedMs { get; set; }
        public int TimeBudgetMs { get; set; }
        public bool Truncated { get; set; }
        public string TruncationReason { get; set; }
        public string[] NotFound { get; set; }
        public string[] Notes { get; set; }
    }

    public class UserFieldInfo
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Source { get; set; }
        public bool Filterable { get; set; }
        public bool Sortable { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Its dates are non-nullable DateTime values, so an unset one reads as DateTime.MinValue.
    /// </summary>
    public class UserWithLastLogonDate
    {
        public string AccountName { get; set; }
        public string UserPrincipalName { get; set; }
        public DateTime LastLogon { get; set; }
        public DateTime PasswordLastSet { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool Enabled { get; set; }
        public DateTime WhenCreated { get; set; }
    }

    public class UserWithOrganizationId
    {
        public string AccountName { get; set; }
        public string OrganizationId { get; set; }
    }
}
