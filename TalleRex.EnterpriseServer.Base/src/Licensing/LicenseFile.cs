/*
 * Holds a licence with customer details, granted quotas and a list of machine SIDs, and
 * LicenseManager reads, writes and checks it. GetLicenseFromString turns licence XML into a
 * LicenseFile. CheckLicense accepts the licence only on Windows and only when the local machine
 * SID is in ComputerSID. VerifySign separately checks the XML signature against an RSA key given
 * as XML and returns 0 or a negative code. The IsQuotasEquals overloads compare a licence quota
 * with a local one by id, or also by name.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using TalleRex.Base.OS.Contracts;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Providers.Base.Common.LogExtension.Attributes;

namespace TalleRex.EnterpriseServer.Base.Licensing
{
    public class LicenseFile
    {
        #region Properties

        public int Id { get; set; }

        [LogProperty]
        public string Name { get; set; }
                
        [LogProperty]
        public string Email { get; set; }
                
        [LogProperty]
        public string Address { get; set; }
                
        [LogProperty]
        public string Country { get; set; }
                
        [LogProperty]
        public string City { get; set; }
                
        [LogProperty]
        public string State { get; set; }
                
        [LogProperty]
        public string Phone { get; set; }
                
        [LogProperty]
        public string Fax { get; set; }
                
        [LogProperty]
        public string CompanyName { get; set; }
                
        [LogProperty]
        public string Website { get; set; }

        /// <summary>
        /// Holds one or more machine SIDs separated by ';'. LicenseForThisComputer trims each one
        /// and needs an exact match with the local SID.
        /// </summary>
        [LogProperty]
        public string ComputerSID { get; set; }

        public DateTime CreatedDate { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public string LicenseTemplate { get; set; }

        public LicenseFileQuota[] Quotas { get; set; }

        public string VerificationKey { get; set; }

        #endregion
    }

    public class LicenseFileQuota
    {
        public int QuotaId { get; set; }
        public int QuotaValue { get; set; }
        public string QuotaName { get; set; }
    }

    public class LicenseManager
    {
        /// <summary>
        /// Reads a LicenseFile from XML text through the shared XmlHelper; LicenseToString writes
        /// one through the same helper.
        /// </summary>
        public static LicenseFile GetLicenseFromString(string data)
        {
            return TalleRex.EnterpriseServer.Base.Common.XmlHelper.Deserialize<LicenseFile>(data);
        }

        public static string LicenseToString(LicenseFile licenseFile)
        {
            return TalleRex.EnterpriseServer.Base.Common.XmlHelper.Serialize(licenseFile);
        }

        /// <summary>
        /// Returns 0 when the licence lists this machine, else -3203. Because || stops at the first
        /// true operand, the SID lookup, which casts to a Windows interface, runs only after the
        /// Windows check passes.
        /// </summary>
        public static int CheckLicense(string licenseXml)
        {
            var license = GetLicenseFromString(licenseXml);

            if (!OperatingSystem.IsWindows() || !LicenseForThisComputer(license))
            {
                return -3203;
            }

            return 0;
        }

        /// <summary>
        /// Returns -1 for null or empty XML. It returns -3200 when no Signature element in the
        /// XML-DSig namespace can be loaded, -3201 when the signature fails against the key, and 0
        /// when it passes. Errors from reading the key or parsing the document fall outside the try
        /// block and reach the caller.
        /// </summary>
        public static int VerifySign(string licenseXml, string licenseKey)
        {
            if (string.IsNullOrEmpty(licenseXml))
                return -1;
            using (var rsaProvider = new RSACryptoServiceProvider())
            {
                rsaProvider.FromXmlString(licenseKey);
                var doc = new XmlDocument();
                doc.LoadXml(licenseXml);
                var signedXml = new SignedXml(doc);

                try
                {
                    var nodeList = doc.GetElementsByTagName(
                        "Signature",
                        "http://www.w3.org/2000/09/xmldsig#");

                    // Only the first Signature element is read. With none, the indexer gives null
                    // and LoadXml throws, which the catch turns into -3200.
                    var signatureNode = nodeList[0];
                    signedXml.LoadXml((XmlElement)signatureNode);
                }
                catch (Exception)
                {
                    return -3200;
                }

                if (!signedXml.CheckSignature(rsaProvider))
                    return -3201;

                return 0;
            }
        }

        public static string GetComputerSid()
        {
            // Runtime.OS must implement ILocalWindowsOperatingSystem, or the cast throws
            // InvalidCastException.
            return ((ILocalWindowsOperatingSystem)TalleRex.Base.OS.Runtime.OS).GetMachineSid();
        }

        public static Guid? GetComputerGuid()
        {
            return ((ILocalWindowsOperatingSystem)TalleRex.Base.OS.Runtime.OS).GetMachineGuid();
        }

        public static bool IsQuotasEquals(LicenseFileQuota q, int quotaId, int quotaGroupId)
        {
            if (IsServiceLevelQuota(quotaGroupId))
                return false;

            return q.QuotaId == quotaId;
        }

        public static bool IsServiceLevelQuota(int quotaGroupId)
        {
            // Group ids 47 and 50 are the only ones treated as service level, and such quotas
            // never match.
            return quotaGroupId == 47 || quotaGroupId == 50;
        }

        private static bool LicenseForThisComputer(LicenseFile license)
        {
            // Example: ComputerSID "A; B" splits and trims to "A" and "B", so a machine whose SID
            // is "B" passes. A null list is treated as empty text.
            return (license.ComputerSID ?? "").Split(';').Select(s => s.Trim()).Contains(GetComputerSid());
        }
        /// <summary>
        /// The form that also has the local quota's name: a licence quota matches by its id or by its name;
        /// quotas in the service-level groups never match.
        /// </summary>
        public static bool IsQuotasEquals(LicenseFileQuota q, int quotaId, string quotaName, int quotaGroupId)
        {
            if (IsServiceLevelQuota(quotaGroupId))
                return false;

            // A licence quota with a null or empty name can match only by id. Example: licence
            // quota {QuotaId 5, QuotaName "X"} against id 7 and name "X" gives true.
            return q.QuotaId == quotaId || (!string.IsNullOrEmpty(q.QuotaName) && q.QuotaName == quotaName);
        }
    }
}
