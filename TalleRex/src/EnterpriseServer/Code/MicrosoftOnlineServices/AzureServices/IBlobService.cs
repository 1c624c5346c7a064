/*
 * Declares blob storage of files. Uploads, deletes and metadata updates address a file by property
 * name, Guid, file name and album name. One DeleteFile overload takes a single external path
 * instead.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices
{
    public enum DocumentType
    {
        All,
        Pdf,
        Doc,
        Jpg
    }

    public interface IBlobService
    {
        string UpLoadFile(string propertyName, Stream stream, Guid id, string name, string albumName, IDictionary<string, string> metadata = null);

        bool DeleteFile(string propertyName, Guid id, string name, string albumName);

        bool DeleteFile(string externalPath);

        void UpdateMetaData(IDictionary<string, string> metadata, string propertyName, Guid id, string name, string albumName);
    }
}
