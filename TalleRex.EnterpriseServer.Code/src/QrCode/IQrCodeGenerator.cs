/*
 * Declares building a QR code string from an email signature and template items, and wrapping a
 * code string in a tag of a given size.
 */
using Microsoft.AspNetCore.Http;
using TalleRex.Providers.Base.HostedSolution;
using System.Collections;

namespace TalleRex.EnterpriseServer.Code.QrCode
{
    public interface IQrCodeGenerator
    {

        string GenerateQrCode(EmailSignature signature, Hashtable templateItems);

        string BuildQrCodeTag(string qrCode, int qrCodeSize);
    }
}
