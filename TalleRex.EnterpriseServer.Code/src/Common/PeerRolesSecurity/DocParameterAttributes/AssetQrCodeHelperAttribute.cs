/*
 * Parameter-only marker that locates the QR code serial argument for asset checks.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class AssetQrCodeHelperAttribute : AttributeValueHelperBase
    {
    }
}
