/*
 * Describes one stored file: name, URL, size as a long and last-modified time with offset.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureStorageAccounts;

public class FileProperties
{
    public string Name { get; set; }

    public string Url { get; set; }

    public long Size { get; set; }

    public DateTimeOffset LastModified { get; set; }
}
