/*
 * Parameter-only marker that locates the export types argument inspected by
 * CertificateExportAccessCheck.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class CertificateExportTypesHelperAttribute : AttributeValueHelperBase
    {
    }
}
