/*
 * Contract for sending the MFA-not-configured warning under one parent package id.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport;

public interface IUserMfaNotConfiguredTaskLogic
{
    void SendToUsersMfaNotConfiguredWarning(int parentPackageId);
}
