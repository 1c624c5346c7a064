/*
 * Carries one directory entry for import: display, account and principal names, primary and other
 * email addresses, directory path and Exchange account type.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.Providers.Base.HostedSolution.Import
{
    public class DirectoryEntryForImport
    {
        public string DisplayName { get; set; }
        public string AccountName { get; set; }
        public string UserPrincipalName { get; set; }
        public string PrimaryEmailAddress { get; set; }
        public List<string> EmailAddresses { get; set; }
        public string Path { get; set; }
        public ExchangeAccountType Type { get; set; }
    }
}
