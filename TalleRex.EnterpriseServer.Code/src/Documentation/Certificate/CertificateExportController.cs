/*
 * Packs stored certificates into a zip archive and returns its bytes. Each requested id is loaded,
 * given a unique file-safe name, and written as PEM text files, chosen by the export types, into a
 * fresh folder under the system temp path. The folder is then zipped, and the folder and zip are
 * deleted in a finally block. A failure on one certificate is passed to the task manager and
 * skipped, so the archive holds whichever certificates succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Documentation.Certificate;

public class CertificateExportController : ICertificateExportController
{
    private readonly ICertificatesController _certificateController;
    private readonly ITaskManager _taskManager;

    private const string TempFolderPrefix = "CertExport_{0}";
    private const string CrtFileExtension = "{0}.crt";
    private const string KeyFileExtension = "{0}.key";
    private const string KeyRsaFileExtension = "{0}_RSA.key";
    private const string PemFileExtension = "{0}.pem";
    private const string ZipFileExtension = "{0}.zip";

    public CertificateExportController(ICertificatesController certificateController, ITaskManager taskManager)
    {
        _certificateController = certificateController;
        _taskManager = taskManager;
    }

    public byte[] ExportCertificates(int[] ids, CertificatesExportTypes[] types)
    {
        _taskManager.StartTask("Certificates", "EXPORT_CERTIFICATES");

        // The task is already started when null or empty arrays make this throw.
        if (ids == null || ids.Length == 0 || types == null || types.Length == 0)
        {
            throw new Exception("Invalid input parameters.");
        }

        var tempFolder = string.Format(TempFolderPrefix, Guid.NewGuid());
        var tempFolderPath = Path.Combine(Path.GetTempPath(), tempFolder);
        // Because tempFolderPath is absolute, Path.Combine returns it unchanged, so the zip
        // becomes ".../CertExport_<guid>.zip". That makes it a sibling of the folder rather than a
        // file inside the directory being zipped.
        var tempZipFilePath = Path.Combine(Path.GetTempPath(), string.Format(ZipFileExtension, tempFolderPath));
        // Collects the names used so far, so each certificate file name in the archive is
        // distinct.
        var certificationDescriptions = new List<string>();

        try
        {
            CreateTempFolder(tempFolderPath);
            foreach (var id in ids)
            {
                try
                {
                    var certificate = _certificateController.GetCertificateById(id);
                    var data = _certificateController.GetCertificateValueById(id, false);
                    // Two certificates both described "Web" become "Web" and "Web(1)".
                    var uniqueDescription = GetUniqueCertificateDescription(certificate.Description, certificationDescriptions);

                    ExportCertificate(uniqueDescription, data, types, tempFolderPath);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
            ZipFile.CreateFromDirectory(tempFolderPath, tempZipFilePath);
            return File.ReadAllBytes(tempZipFilePath);
        }
        finally
        {
            DeleteTempData(tempFolderPath);
            DeleteTempData(tempZipFilePath);
        }
    }

    private void ExportCertificate(string certificateDescription, byte[] certificateValue, CertificatesExportTypes[] types, string tempFolderPath)
    {
        // The PKCS#12 data is opened with no password. Exportable is needed so the private key can
        // be exported as PKCS#8 and PKCS#1 below.
        var collection = X509CertificateLoader.LoadPkcs12Collection(certificateValue, null, X509KeyStorageFlags.Exportable);

        try
        {
            // OrderByDescending on a bool puts key-bearing certificates first, and the stable sort
            // keeps the rest in collection order. The key owner therefore leads the PEM chain.
            var chain = collection.OfType<X509Certificate2>().OrderByDescending(c => c.HasPrivateKey).ToArray();
            var certPem = string.Concat(chain.Select(c => PemEncode("CERTIFICATE", c.Export(X509ContentType.Cert))));

            if (types.Contains(CertificatesExportTypes.Crt))
            {
                File.WriteAllText(Path.Combine(tempFolderPath, string.Format(CrtFileExtension, certificateDescription)), certPem);
            }

            // Crt-only requests return here, so no private key is read.
            if (!types.Contains(CertificatesExportTypes.Key) && !types.Contains(CertificatesExportTypes.Pem))
            {
                return;
            }

            var primary = chain.FirstOrDefault(c => c.HasPrivateKey);
            // Only RSA keys are handled. When no certificate has an RSA key, no .key or .pem file
            // is written, though the .crt file may already exist.
            using var rsa = primary?.GetRSAPrivateKey();

            if (rsa == null)
            {
                return;
            }

            var privatePem = PemEncode("PRIVATE KEY", rsa.ExportPkcs8PrivateKey());

            if (types.Contains(CertificatesExportTypes.Key))
            {
                File.WriteAllText(Path.Combine(tempFolderPath, string.Format(KeyFileExtension, certificateDescription)), privatePem);
                // Adds a PKCS#1 copy of the same key beside the PKCS#8 one, for tools that expect
                // the "RSA PRIVATE KEY" form.
                var privateRsaPem = PemEncode("RSA PRIVATE KEY", rsa.ExportRSAPrivateKey());
                File.WriteAllText(Path.Combine(tempFolderPath, string.Format(KeyRsaFileExtension, certificateDescription)), privateRsaPem);
            }

            if (types.Contains(CertificatesExportTypes.Pem))
            {
                // The combined file holds the private key first, followed by every certificate in
                // the chain.
                File.WriteAllText(Path.Combine(tempFolderPath, string.Format(PemFileExtension, certificateDescription)), privatePem + certPem);
            }
        }
        finally
        {
            // Runs on every exit path, including the early returns, and disposes each loaded
            // certificate.
            foreach (var item in collection)
            {
                item.Dispose();
            }
        }
    }

    private static string PemEncode(string label, byte[] data)
    {
        // InsertLineBreaks wraps the Base64 text at 76 characters per line, as PEM readers expect.
        var base64 = Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks);
        return $"-----BEGIN {label}-----\n{base64}\n-----END {label}-----\n";
    }

    private void CreateTempFolder(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    /// <summary>
    /// Removes either a directory tree or a single file; a path that does not exist is ignored.
    /// </summary>
    private void DeleteTempData(string path)
    {
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
        else if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Adds the chosen name to the shared list as a side effect. Uniqueness is checked on the raw
    /// description, and sanitizing happens only afterwards.
    /// </summary>
    private string GetUniqueCertificateDescription(string description, List<string> certificationDescriptions)
    {
        var counter = 0;
        var currentDescription = description;

        while (certificationDescriptions.Contains(currentDescription))
        {
            counter++;
            currentDescription = $"{description}({counter})";
        }

        certificationDescriptions.Add(currentDescription);

        return FileUtils.SanitizeFileName(currentDescription);
    }
}
