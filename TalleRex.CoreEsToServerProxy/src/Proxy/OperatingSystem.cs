using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.Core;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.OS;
using TalleRex.Providers.Common;
using TalleRex.Providers;
using TalleRex.Base.OS;
using System; 

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Every member follows one pattern: it blocks the calling thread on the async request through
    /// AsyncHelpers.RunSync, turns an unsuccessful response into a plain Exception carrying only
    /// response.Error, and otherwise returns response.Data as is. Callers cannot tell failure kinds
    /// apart by exception type, only by the message text.
    /// </summary>
    public class OperatingSystem: ServiceProxy
    {
        /// <summary>
        /// Creates a folder that will contain all products packaged
        /// </summary>
        /// <param name="initialPath">Desired path if an specific path is desired</param>
        /// <returns>Returns the physical path created</returns>
        public string CreatePackageFolder(string initialPath)
        {
            // The initial path is sent as is, and the path that was actually created comes back in
            // Data, which may differ from the one requested.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, string>(EnviromentHelper.CreatePackageFolder, initialPath, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Check if a file exists
        /// </summary>
        /// <param name="path">Path of the file to check</param>
        /// <returns>True if the file exists, otherwise False</returns>
        public bool FileExists(string path)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, string>(EnviromentHelper.OSFileExists, path, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            // The endpoint answers with a string, not a bool. ToBool converts it, so the result
            // depends on how ToBool reads that text. Changing the response type to bool means
            // changing the first type argument as well.
            return response.Data.ToBool();
        }

        /// <summary>
        /// Check if a directory exists
        /// </summary>
        /// <param name="path">Path of the directory to check</param>
        /// <returns>True if the directory exists, otherwise False</returns>
        public bool DirectoryExists(string path)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, string>(EnviromentHelper.OSDirectoryExists, path, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            // The answer arrives as a string in the same way as FileExists and is converted with
            // ToBool. Keep both methods consistent if the conversion changes.
            return response.Data.ToBool();
        }

        /// <summary>
        /// Returns file information
        /// </summary>
        /// <param name="path">Path of the file to obtain the information</param>
        /// <returns>Information of the file</returns>
        public SystemFile GetFile(string path)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SystemFile, string>(EnviromentHelper.OSGetFile, path, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns a files information of a directory
        /// </summary>
        /// <param name="path">Path of the participant files</param>
        /// <returns>List of participant files</returns>
        public SystemFile[] GetFiles(string path)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SystemFile[], string>(EnviromentHelper.OSGetFiles, path, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns a list of directories that are participating in a folders tree recursively
        /// </summary>
        /// <param name="rootFolder">Root folder that belongs the folders tree</param>
        /// <param name="path">Starting path to search for folders and subfolders</param>
        /// <returns>List of directories</returns>
        public SystemFile[] GetDirectoriesRecursive(string rootFolder, string path)
        {
            // The anonymous object's property names, rootFolder and path, are the request field
            // names. Renaming the method parameters silently renames the fields sent to the
            // server.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SystemFile[], object>(EnviromentHelper.GetDirectoriesRecursive, new { rootFolder, path }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns a list of files participating in a folders and subfolders tree
        /// </summary>
        /// <param name="rootFolder">Root folder that belongs the folders tree</param>
        /// <param name="path">Starting path to search for files</param>
        /// <returns>List of files</returns>
        public SystemFile[] GetFilesRecursive(string rootFolder, string path)
        {
            // The request is built the same way as GetDirectoriesRecursive, so the parameter names
            // must keep matching what the endpoint expects.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SystemFile[], object>(EnviromentHelper.GetFilesRecursive, new { rootFolder, path }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns a list of files business participating in a folders and subfolders tree that meet the specified criteria
        /// </summary>
        /// <param name="rootFolder">Root folder that belongs the folders tree</param>
        /// <param name="path">Path where the search for files</param>
        /// <param name="pattern">Pattern of file names to return.</param>
        /// <returns>List of files that match the search pattern</returns>
        public SystemFile[] GetFilesRecursiveByPattern(string rootFolder, string path, string pattern)
        {
            // The pattern travels as a third named field next to rootFolder and path. Its matching
            // rules are applied by the server, not here.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SystemFile[], object>(EnviromentHelper.GetFilesRecursiveByPattern, new { rootFolder, path, pattern }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns content of a file in bytes
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <returns>Content in array of bytes of the file specified</returns>
        public byte[] GetFileBinaryContent(string path)
        {
            // The content endpoints use SendPostContentRequestAsync, which returns the body as raw
            // bytes rather than a deserialised value. That is why Data is a byte array here and
            // not a string.
            var response = AsyncHelpers.RunSync(() => this.SendPostContentRequestAsync<string>(EnviromentHelper.GetFileBinaryContent, path, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns content of a file in bytes using especified encoding
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <param name="encoding">Encoding desired</param>
        /// <returns>Content in array of bytes of the file specified</returns>
        public byte[] GetFileBinaryContentUsingEncoding(string path, string encoding)
        {
            // The path and encoding are sent as one anonymous object. The property names become
            // the field names in the request, so renaming the parameters changes what the server
            // receives.
            var response = AsyncHelpers.RunSync(() => this.SendPostContentRequestAsync(EnviromentHelper.GetFileBinaryContentUsingEncoding, new { path, encoding }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns a chunk of a file in bytes
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <param name="offset">Initial position into the file to determine the size of the chunk</param>
        /// <param name="length">Maximum number of bytes to read from the file.</param>
        /// <returns>Content in array of bytes of the file specified</returns>
        public byte[] GetFileBinaryChunk(string path, long offset, Int32 length)
        {
            // The offset is a long so positions past 2 GB can be reached. The length is an Int32,
            // which caps one chunk at Int32.MaxValue bytes. For example, an offset of
            // 3,000,000,000 with a length of 1,048,576 asks for 1 MB starting about 2.8 GB into
            // the file.
            var response = AsyncHelpers.RunSync(() => this.SendPostContentRequestAsync(EnviromentHelper.GetFileBinaryChunk, new { path, offset, length }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns the text content of a file (Just the text not binary)
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <returns>The text content into the file</returns>
        public string GetFileTextContent(string path)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, string>(EnviromentHelper.GetFileTextContent, path, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Creates an empty file at path specified
        /// </summary>
        /// <param name="path">Path of the file</param>
        public void CreateFile(string path)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string>(EnviromentHelper.OSCreateFile, path, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Creates a new directory at path especified
        /// </summary>
        /// <param name="path">Path of the directory</param>
        public void CreateDirectory(string path)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string>(EnviromentHelper.OSCreateDirectory, path, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Changes the attributes of a file
        /// </summary>
        /// <param name="path">Path of the file to modify</param>
        /// <param name="createdTime">Creation date</param>
        /// <param name="changedTime">Last modified date</param>
        public void ChangeFileAttributes(string path, DateTime createdTime, DateTime changedTime)
        {
            // This call uses PATCH instead of POST. Both DateTime values are serialised as part of
            // the anonymous body, so their kind (local or UTC) is carried in whatever form the
            // serializer writes.
            var response = AsyncHelpers.RunSync(() => this.SendPatchRequestAsync(EnviromentHelper.ChangeFileAttributes, new { path, createdTime, changedTime }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Delete a file
        /// </summary>
        /// <param name="path">Path of the file</param>
        public void DeleteFile(string path)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string>(EnviromentHelper.OSDeleteFile, path, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Deletes an array of files
        /// </summary>
        /// <param name="files">Files to delete</param>
        public void DeleteFiles(string[] files)
        {
            // The whole files array goes in a single request.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.OSDeleteFiles, files, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Deletes an array of directories
        /// </summary>
        /// <param name="directories">Directories to delete</param>
        public void DeleteEmptyDirectories(string[] directories)
        {
            // The directory list is sent in one request.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.DeleteEmptyDirectories, directories, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Updates the content of a file
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <param name="content">Contentn in binary to update</param>
        public void UpdateFileBinaryContent(string path, byte[] content)
        {
            // The byte array travels inside the serialised body next to the path, not as a raw
            // content stream. Large contents therefore grow with the serialisation of the array.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.UpdateFileBinaryContent, new { path, content }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Updates the content of a file using the specified encoding
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <param name="content">Contentn in binary to update</param>
        /// <param name="encoding">Encoding desired</param>
        public void UpdateFileBinaryContentUsingEncoding(string path, byte[] content, string encoding)
        {
            // Works like UpdateFileBinaryContent, with an extra encoding field named exactly as
            // the parameter.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.UpdateFileBinaryContentUsingEncoding, new { path, content, encoding }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Appends a binary chunk to the end of the file
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <param name="chunk">Binary chunk to append to the file</param>
        public void AppendFileBinaryContent(string path, byte[] chunk)
        {
            // The chunk is sent in the serialised body. Calling this several times in order, with
            // the chunks in sequence, is what rebuilds a file piece by piece.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.AppendFileBinaryContent, new { path, chunk }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Updates the text content of the file
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <param name="content">Text content to update</param>
        public void UpdateFileTextContent(string path, string content)
        {
            // The text content is sent under the field name content, together with path.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.UpdateFileTextContent, new { path, content }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Performs a move operation of a file to another location
        /// </summary>
        /// <param name="sourcePath">Source directory</param>
        /// <param name="destinationPath">Destination directory</param>
        public void MoveFile(string sourcePath, string destinationPath)
        {
            // The source and destination travel as named fields, so swapping the parameter order
            // at a call site is not caught by their types.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.OSMoveFile, new { sourcePath, destinationPath }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Performs a copy operation of a file to another location
        /// </summary>
        /// <param name="sourcePath">Source directory</param>
        /// <param name="destinationPath">Destination directory</param>
        public void CopyFile(string sourcePath, string destinationPath)
        {
            // Same body shape as MoveFile. Both arguments are strings, so a swapped order still
            // compiles.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.OSCopyFile, new { sourcePath, destinationPath }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Compress the specified array of files into a zip file.
        /// </summary>
        /// <param name="zipFile">Zip file</param>
        /// <param name="rootPath">Path of the all files selected</param>
        /// <param name="files">Array of files to zip</param>
        public void ZipFiles(string zipFile, string rootPath, string[] files)
        {
            // The root path travels with the list of files so the server can place the entries
            // inside the archive. All three names are request field names.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.OSZipFiles, new { zipFile, rootPath, files }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Extracts the content of a zip file
        /// </summary>
        /// <param name="zipFile">Path of the zip file to extract the content</param>
        /// <param name="destFolder">Destination path</param>
        /// <returns>Locations of the files created</returns>
        public string[] UnzipFiles(string zipFile, string destFolder)
        {
            // Returns the locations the server reports as created by the extraction.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string[], object>(EnviromentHelper.OSUnzipFiles, new { zipFile, destFolder }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Creates a new access database at path
        /// </summary>
        /// <param name="databasePath">Path of the database</param>
        public void CreateAccessDatabase(string databasePath)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string>(EnviromentHelper.CreateAccessDatabase, databasePath, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Returns the granted permission bits for the given user(s) on the specified path
        /// </summary>
        /// <param name="path">Path of the directory</param>
        /// <param name="users">Users to check permissions</param>
        /// <param name="usersOU">Organizational Unit of the users</param>
        /// <returns>List of users with the permission bits</returns>
        public UserPermission[] GetGroupPermissions(string path, UserPermission[] users, string usersOU)
        {
            // The users array is sent and a UserPermission array is returned. The result is
            // whatever the server returns, not the input array updated in place.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<UserPermission[], object>(EnviromentHelper.GetGroupPermissions, new { path, users, usersOU }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Grants or revoke the specified permission from a user(s) to an specific directory
        /// </summary>
        /// <param name="path">Path of the directory</param>
        /// <param name="users">Users to grant permissions</param>
        /// <param name="usersOU">Organizational Unit of the users</param>
        /// <param name="resetChildPermissions">Reset permissions to the current child's</param>
        public void GrantGroupPermissions(string path, UserPermission[] users, string usersOU, bool resetChildPermissions)
        {
            // The resetChildPermissions flag travels with the request, and its effect on child
            // items is applied by the server.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.GrantGroupPermissions, new { path, users, usersOU, resetChildPermissions }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Sets a quota on the Path specified.
        /// </summary>
        /// <param name="path">Full path of the folder</param>
        /// <param name="quotaType">Type of quota</param>
        /// <param name="quotaLimit">Quota limit in MB</param>
        /// <param name="mode">Action mode: 0 = Copy, 1 = Update, 2 = Insert</param>
        /// <param name="wmiUserName">Windows user.</param>
        /// <param name="wmiPassword">Windows password.</param>
        public void SetQuotaLimitOnFolder(string path, QuotaType quotaType, string quotaLimit, Int32 mode, string wmiUserName, string wmiPassword)
        {
            // The quota limit is passed as a string and the mode as a raw integer (0 = Copy, 1 =
            // Update, 2 = Insert, per the parameter notes). Neither is validated here. The WMI
            // credentials go in the same body as the other fields.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(
                EnviromentHelper.SetQuotaLimitOnFolder,
                new { path, quotaType, quotaLimit, mode, wmiUserName, wmiPassword }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Returns a quota limit of a folder
        /// </summary>
        /// <param name="folderPath">Folder path</param>
        /// <param name="wmiUserName">Windows user.</param>
        /// <param name="wmiPassword">Windows password.</param>
        /// <returns>A quota limit of a folder</returns>
        public Quota GetQuotaOnFolder(string folderPath, string wmiUserName, string wmiPassword)
        {
            // The WMI user name and password are sent in the body together with the folder path.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<Quota, object>(EnviromentHelper.GetQuotaOnFolder, new { folderPath, wmiUserName, wmiPassword }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Deletes a folder and all its content recursively
        /// </summary>
        /// <param name="rootPath">Folder to be deleted</param>
        public void DeleteDirectoryRecursive(string rootPath)
        {
            // A single call removes the folder and everything under it. The client sends no
            // confirmation and has no dry-run step.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string>(EnviromentHelper.DeleteDirectoryRecursive, rootPath, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Checks if the file Server role services are installed
        /// </summary>
        /// <returns>True if the file services are already installed on the system</returns>
        public bool CheckFileServicesInstallation()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.OSCheckFileServicesInstallation, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            // The installation check comes back as text and is converted with ToBool. This only
            // runs after IsSuccess has been confirmed, so a failed request throws instead of
            // reporting false.
            return response.Data.ToBool();
        }

        /// <summary>
        /// Initiates the installation of the FSRM service
        /// </summary>
        /// <returns>True if the installation start completed successfully</returns>
        public bool InstallFsrmService()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.InstallFsrmService, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            // The result only reports whether the start of the installation succeeded, as the
            // endpoint returns it, converted from text with ToBool. A failed request throws before
            // any conversion takes place.
            return response.Data.ToBool();
        }

        /// <summary>
        /// Creates a symbolic link between a file or folder to another
        /// </summary>
        /// <param name="link">Symbolic link file name</param>
        /// <param name="target">Target file name which can be a file (for file links) or a directory (for junctions and directory links)</param>
        /// <param name="mode">Link type</param>
        public void Link(string link, string target, FileLinkType mode)
        {
            // The mode chooses the link type. It is serialised in the form the serializer uses for
            // FileLinkType values.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.Link, new { link, target, mode }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Delete a symbolic link
        /// </summary>
        /// <param name="link">Symbolic link file name</param>
        public void Unlink(string link)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string>(EnviromentHelper.Unlink, link, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Returns the tree of folders and a list of files that are contained in the path of a root folder
        /// </summary>
        /// <param name="path">Root folder path</param>
        /// <returns>A list of tree with folders and listed files</returns>
        public FolderGraph GetFolderGraph(string path)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<FolderGraph, string>(EnviromentHelper.GetFolderGraph, path, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Execute a sync actions array
        /// </summary>
        /// <param name="actions">Sync actions to execute</param>
        public void ExecuteSyncActions(FileSyncAction[] actions)
        {
            // The whole actions array is sent in one request. Whether it runs in order or stops
            // partway is decided by the server.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.ExecuteSyncActions, actions, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Gets the list of installed odbc drivers
        /// </summary>
        /// <returns>List of drivers</returns>
        public string[] GetInstalledOdbcDrivers()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string[]>(EnviromentHelper.GetInstalledOdbcDrivers, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Gets an array of DSN names registered in the system
        /// </summary>
        /// <returns>List of DSN names</returns>
        public string[] GetDSNNames()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string[]>(EnviromentHelper.GetDSNNames, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns an DSN information by its name
        /// </summary>
        /// <param name="dsnName">Registered DSN name in the system</param>
        /// <returns>DSN information</returns>
        public SystemDSN GetDSN(string dsnName)
        {
            // The DSN name is put into the request route by GetDSN, not into a body. This differs
            // from CreateDSN and UpdateDSN, which post the whole object.
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<SystemDSN>(EnviromentHelper.GetDSN(dsnName), true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Creates an DSN in the system
        /// </summary>
        /// <param name="dsn">DSN information</param>
        public void CreateDSN(SystemDSN dsn)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SystemDSN>(EnviromentHelper.CreateDSN, dsn, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Updates an DSN in the system
        /// </summary>
        /// <param name="dsn">DSN information</param>
        public void UpdateDSN(SystemDSN dsn)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SystemDSN>(EnviromentHelper.UpdateDSN, dsn, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Deletes an DSN from the system
        /// </summary>
        /// <param name="dsnName">Name of the DSN</param>
        public void DeleteDSN(string dsnName)
        {
            // Deleting uses the DELETE verb, with the name carried in the route built by
            // DeleteDSN.
            var response = AsyncHelpers.RunSync(() => this.SendDeleteRequestAsync(EnviromentHelper.DeleteDSN(dsnName), true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Returns a list of terminal services sessions
        /// </summary>
        /// <returns>List of terminal services sessions</returns>
        public TerminalSession[] GetTerminalServicesSessions()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<TerminalSession[]>(EnviromentHelper.GetTerminalServicesSessions, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Closes and disconnect a terminal service session
        /// </summary>
        /// <param name="sessionId">Terminal services session</param>
        public void CloseTerminalServicesSession(int sessionId)
        {
            // The session is closed through a GET request, with the id placed in the route.
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync(EnviromentHelper.CloseTerminalServicesSession(sessionId), true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Gets a list of system processes
        /// </summary>
        /// <returns>List of system processes</returns>
        public SystemProcess[] GetSystemProcesses()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<SystemProcess[]>(EnviromentHelper.GetSystemProcesses, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Terminates a system process
        /// </summary>
        /// <param name="pid">Process Id</param>
        public void TerminateSystemProcess(int pid)
        {
            // The process id goes into the route of a GET request. Ending the process happens as a
            // side effect of that request.
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync(EnviromentHelper.TerminateSystemProcess(pid), true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Returns all the services installed in the system
        /// </summary>
        /// <returns>List of services</returns>
        public SystemService[] GetSystemServices()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<SystemService[]>(EnviromentHelper.GetSystemServices, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Starts or stops a system service
        /// </summary>
        /// <param name="id">id of system service</param>
        /// <param name="status">Desired status to set on the service</param>
        public void ChangeSystemServiceStatus(string id, SystemServiceStatus status)
        {
            // The id and status go into the route built by ChangeSystemServiceStatus and are also
            // sent again as the PATCH body. If either is renamed or reordered here, the route and
            // the body must stay in step.
            var response = AsyncHelpers.RunSync(() => this.SendPatchRequestAsync(EnviromentHelper.ChangeSystemServiceStatus(id, status), new { id, status }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Returns a list of products that meet the given criteria
        /// </summary>
        /// <returns>List of available products retrieved</returns>
        public WPIProduct[] GetWPIProducts(string tabId, string keywordId)
        {
            // Both filters go into the route built by GetWPIProducts, so they are not sent as a
            // body.
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<WPIProduct[]>(EnviromentHelper.GetWPIProducts(tabId, keywordId), true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns a list of products that meet the given filter
        /// </summary>
        /// <returns>Available products of the filter</returns>
        public WPIProduct[] GetWPIProductsFiltered(string filter)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<WPIProduct[], string>(EnviromentHelper.GetWPIProductsFiltered, filter, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns the product that matches the specified product id
        /// </summary>
        /// <returns>The available product with the specified id</returns>
        public WPIProduct GetWPIProductById(string productdId)
        {
            // The product id is embedded in the route.
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<WPIProduct>(EnviromentHelper.GetWPIProductById(productdId), true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns a list of pages of the products created
        /// </summary>
        /// <returns>List of pages of all the products availables</returns>
        public WPITab[] GetWPITabs()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<WPITab[]>(EnviromentHelper.GetWPITabs, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// This method loads all the information from the WPI server
        /// </summary>
        /// <param name="feedUrls">URL's of WPI feed XML separeted by comma</param>
        public void InitWPIFeeds(string feedUrls)
        {
            // The feed URLs are sent as one comma-separated string. The client does not split or
            // check them.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string>(EnviromentHelper.InitWPIFeeds, feedUrls, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Returns a list of the products that are classified by keywords
        /// </summary>
        /// <returns>List of keywords availables in the system</returns>
        public WPIKeyword[] GetWPIKeywords()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<WPIKeyword[]>(EnviromentHelper.GetWPIKeywords, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns a list of file businesses describing all the product's dependencies that are already installed and thos who are not
        /// </summary>
        /// <param name="products">An array of product ID's</param>
        /// <returns>List of products analized of the dependencies sorted corretly and the status for each product and the dependencies</returns>
        public WPIProduct[] GetWPIProductsWithDependencies(string[] products)
        {
            // The array of product ids is posted as is. The order and the dependency status come
            // back from the server.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<WPIProduct[], string[]>(EnviromentHelper.GetWPIProductsWithDependencies, products, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// This method init the installation of an array of products describind the products by its productId and Version
        /// </summary>
        public void InstallWPIProducts(string[] products)
        {
            // Installation starts on the server. Use GetWPIStatus to follow its progress and
            // CancelInstallWPIProducts to stop it.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string[]>(EnviromentHelper.InstallWPIProducts, products, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Cancels a products installation
        /// </summary>
        public void CancelInstallWPIProducts()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync(EnviromentHelper.CancelInstallWPIProducts, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Takes the information of the current operation to perform in the products
        /// </summary>
        /// <returns>Current status action of the products</returns>
        public string GetWPIStatus()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.GetWPIStatus, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Return the current location of the log files of the Web Platform Installer
        /// </summary>
        /// <returns>The current location of the log files</returns>
        public string WpiGetLogFileDirectory()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string>(EnviromentHelper.WpiGetLogFileDirectory, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Return an array of logs of the Web Platform Installer
        /// </summary>
        /// <returns>An array of logs of the Web Platform Installer</returns>
        public SettingPair[] WpiGetLogsInDirectory(string path)
        {
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<SettingPair[], string>(EnviromentHelper.WpiGetLogsInDirectory, path, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Return the available logs of the operating system
        /// </summary>
        /// <returns>List of available logs</returns>
        public string[] GetLogNames()
        {
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<string[]>(EnviromentHelper.GetLogNames, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Return all entries of an specific log of the operating system
        /// </summary>
        /// <param name="logName">System log name</param>
        /// <returns>List of log entries</returns>
        public SystemLogEntry[] GetLogEntries(string logName)
        {
            // The log name goes into the route.
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<SystemLogEntry[]>(EnviromentHelper.GetLogEntries(logName), true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Returns a range of entries of an specific log of the operating system
        /// </summary>
        /// <param name="logName">System name of the log</param>
        /// <param name="startRow">Start row of the range to return</param>
        /// <param name="maximumRows">Maximum amount of rows to return</param>
        /// <returns>Return a range of log entries</returns>
        public SystemLogEntriesPaged GetLogEntriesPaged(string logName, int startRow, Int32 maximumRows)
        {
            // The log name, startRow and maximumRows all go into the route built by
            // GetLogEntriesPaged. The client does not check the range.
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync<SystemLogEntriesPaged>(EnviromentHelper.GetLogEntriesPaged(logName, startRow, maximumRows), true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Clears all the log entries in the System Event log.
        /// </summary>
        /// <param name="logName">System name of the log</param>
        public void ClearLog(string logName)
        {
            // Clearing a log is requested through GET, with the name placed in the route.
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync(EnviromentHelper.ClearLog(logName), true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Performs a system reboot
        /// </summary>
        public void RebootSystem()
        {
            // The call returns once the server reports success. If the reboot has already begun,
            // the response may not arrive.
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync(EnviromentHelper.RebootSystem, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Executes the specified command in the console
        /// </summary>
        /// <param name="path">File or command line to execute it</param>
        /// <param name="args">Aditional parameters</param>
        /// <param name="outputFile">Output file to write the command output</param>
        /// <param name="append">Appends the output to the outputfile.</param>
        /// <returns>Console output</returns>
        public string Execute(string path, string args, string outputFile = null, bool append = false)
        {
            // The default outputFile of null and append of false are still serialised and sent.
            // The returned string is the console output reported by the server.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, object>(EnviromentHelper.Execute, new { path, args, outputFile, append }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Gets the route tracked to a remote host
        /// </summary>
        /// <param name="host">Remote host</param>
        /// <returns>Tracked route to the remote host</returns>
        public TraceRouteResult TraceRoute(string host)
        {
            // The host is posted as a plain string body.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TraceRouteResult, string>(EnviromentHelper.TraceRoute, host, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);

            return response.Data;
        }

        /// <summary>
        /// Sets the global proxy on the operating system
        /// </summary>
        /// <param name="httpProxy">Setting for http proxy</param>
        /// <param name="httpsProxy">Setting for https proxy</param>
        /// <param name="ftpProxy">Setting for ftp proxy</param>
        /// <param name="socksProxy">Setting for socks proxy</param>
        /// <param name="bypassList">Proxy bypass list</param>
        public void SetProxy(ProxySettings httpProxy, ProxySettings httpsProxy, ProxySettings ftpProxy, ProxySettings socksProxy, string bypassList)
        {
            // All four proxy settings and the bypass list are sent together in one body, so every
            // call sets all of them at once.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(EnviromentHelper.SetProxy, new { httpProxy, httpsProxy, ftpProxy, socksProxy, bypassList }, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Requests the current global proxy on the operating system
        /// </summary>
        public void GetProxy()
        {
            // The response is checked for success but its Data is never read, so this call only
            // tells the caller whether the request succeeded. The method returns no proxy
            // settings.
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync(EnviromentHelper.GetProxy, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }

        /// <summary>
        /// Check if the client has a valid authentication
        /// </summary>
        public void AuthenticationCheck()
        {
            // Success here means the request was accepted. Any failure surfaces as an exception
            // carrying the server's error text.
            var response = AsyncHelpers.RunSync(() => this.SendGetRequestAsync(EnviromentHelper.AuthenticationCheck, true));

            if (!response.IsSuccess)
                throw new Exception(response.Error);
        }
    }
}
