/*
 * Reads one directory attribute of an account-management principal as text through its underlying
 * DirectoryEntry, and returns an empty string when the entry lacks that attribute.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;

namespace TalleRex.Providers.o365.Api
{
    public static class AccountManagementExtensions
    {
        public static string GetProperty(this Principal principal, string property)
        {
            var directoryEntry = principal.GetUnderlyingObject() as DirectoryEntry;
            if (directoryEntry.Properties.Contains(property))
                return directoryEntry.Properties[property].Value.ToString();
            return string.Empty;
        }

    }

}
