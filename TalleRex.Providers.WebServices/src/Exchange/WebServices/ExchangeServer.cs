// The "ExchangeServer" service that TalleRex.Server's ExchangeServerController creates with `new ExchangeServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Collections.Generic;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using ImportInfo = TalleRex.Providers.Base.HostedSolution.ImportInfo;
using ExchangeMailboxRule = TalleRex.Providers.Base.HostedSolution.ExchangeMailboxRule;
using ExchangeItemStatistics = TalleRex.Providers.Base.HostedSolution.ExchangeItemStatistics;
using TalleRex.Providers.Base.HostedSolution.Journaling;
using TalleRex.Providers.Base.HostedSolution.SbrAgent;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.Exchange.WebServices
{
    public class ExchangeServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.HostedSolution.IExchangeServer ExchangeServerProvider
        {
            get { return (TalleRex.Providers.HostedSolution.IExchangeServer)Provider; }
        }

        public void WipeDataFromDevice(String id)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' WipeDataFromDevice", ProviderSettings.ProviderName);
                ExchangeServerProvider.WipeDataFromDevice(id);
                TalleRex.Core.Log.WriteEnd("'{0}' WipeDataFromDevice", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' WipeDataFromDevice", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CancelRemoteWipeRequest(String id)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CancelRemoteWipeRequest", ProviderSettings.ProviderName);
                ExchangeServerProvider.CancelRemoteWipeRequest(id);
                TalleRex.Core.Log.WriteEnd("'{0}' CancelRemoteWipeRequest", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CancelRemoteWipeRequest", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RemoveDevice(String id)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveDevice", ProviderSettings.ProviderName);
                ExchangeServerProvider.RemoveDevice(id);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveDevice", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveDevice", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject ExportMailBox(String organizationId, String batchName, String accountName, String storagePath, Boolean isArchive, Int32 badItemLimit, Int32 largeItemLimit)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExportMailBox", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.ExportMailBox(organizationId, batchName, accountName, storagePath, isArchive, badItemLimit, largeItemLimit);
                TalleRex.Core.Log.WriteEnd("'{0}' ExportMailBox", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExportMailBox", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMailboxExportRequestStatistics GetMailBoxExportRequestStatistics(Guid requestId, String requestQueue)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailBoxExportRequestStatistics", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMailBoxExportRequestStatistics(requestId, requestQueue);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailBoxExportRequestStatistics", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailBoxExportRequestStatistics", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMailboxExportRequest IsExportRequestCompleted(String batchName, String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' IsExportRequestCompleted", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.IsExportRequestCompleted(batchName, accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' IsExportRequestCompleted", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' IsExportRequestCompleted", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject SetMailBoxArchiving(String organizationId, String accountName, Boolean archive, Int64 archiveQuotaKB, Int64 archiveWarningQuotaKB, String RetentionPolicy)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetMailBoxArchiving", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.SetMailBoxArchiving(organizationId, accountName, archive, archiveQuotaKB, archiveWarningQuotaKB, RetentionPolicy);
                TalleRex.Core.Log.WriteEnd("'{0}' SetMailBoxArchiving", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetMailBoxArchiving", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject SetRetentionPolicyTag(String Identity, ExchangeRetentionPolicyTagType Type, Int32 AgeLimitForRetention, ExchangeRetentionPolicyTagAction RetentionAction)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetRetentionPolicyTag", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.SetRetentionPolicyTag(Identity, Type, AgeLimitForRetention, RetentionAction);
                TalleRex.Core.Log.WriteEnd("'{0}' SetRetentionPolicyTag", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetRetentionPolicyTag", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject RemoveRetentionPolicyTag(String Identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveRetentionPolicyTag", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.RemoveRetentionPolicyTag(Identity);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveRetentionPolicyTag", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveRetentionPolicyTag", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject SetRetentionPolicy(String Identity, String[] RetentionPolicyTagLinks)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetRetentionPolicy", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.SetRetentionPolicy(Identity, RetentionPolicyTagLinks);
                TalleRex.Core.Log.WriteEnd("'{0}' SetRetentionPolicy", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetRetentionPolicy", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject RemoveRetentionPolicy(String Identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveRetentionPolicy", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.RemoveRetentionPolicy(Identity);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveRetentionPolicy", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveRetentionPolicy", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject SetPicture(String accountName, byte[] picture)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetPicture", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.SetPicture(accountName, picture);
                TalleRex.Core.Log.WriteEnd("'{0}' SetPicture", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetPicture", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public BytesResult GetPicture(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPicture", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetPicture(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetPicture", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPicture", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject RemoveMailboxRule(String organizationId, String accountName, String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveMailboxRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.RemoveMailboxRule(organizationId, accountName, identity);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveMailboxRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveMailboxRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject UpdateMailboxRule(String organizationId, String accountName, ExchangeMailboxRule rule, String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateMailboxRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.UpdateMailboxRule(organizationId, accountName, rule, identity);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateMailboxRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateMailboxRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ResultObject MoveMailboxRule(String organizationId, String accountName, String ruleIdentity, Boolean moveUp)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' MoveMailboxRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.MoveMailboxRule(organizationId, accountName, ruleIdentity, moveUp);
                TalleRex.Core.Log.WriteEnd("'{0}' MoveMailboxRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' MoveMailboxRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String CreateMailboxRule(String organizationId, String accountName, ExchangeMailboxRule rule)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateMailboxRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.CreateMailboxRule(organizationId, accountName, rule);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateMailboxRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateMailboxRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MailboxrRuleMessageClassification[] GetMessageClassification()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMessageClassification", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMessageClassification();
                TalleRex.Core.Log.WriteEnd("'{0}' GetMessageClassification", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMessageClassification", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMailboxRuleInstance[] GetMailboxRules(String organizationid, String accountName, String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailboxRules", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMailboxRules(organizationid, accountName, identity);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailboxRules", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailboxRules", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean EnableMailboxRule(String accountName, String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EnableMailboxRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.EnableMailboxRule(accountName, identity);
                TalleRex.Core.Log.WriteEnd("'{0}' EnableMailboxRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EnableMailboxRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean DisableMailboxRule(String accountName, String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DisableMailboxRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.DisableMailboxRule(accountName, identity);
                TalleRex.Core.Log.WriteEnd("'{0}' DisableMailboxRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DisableMailboxRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetMailboxSignature(String identity, String signatureHtml, String signatureText)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetMailboxSignature", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetMailboxSignature(identity, signatureHtml, signatureText);
                TalleRex.Core.Log.WriteEnd("'{0}' SetMailboxSignature", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetMailboxSignature", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TransportAgent GetSbrTransportAgent()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSbrTransportAgent", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetSbrTransportAgent();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSbrTransportAgent", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSbrTransportAgent", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public TransportAgent[] GetTransportAgents()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetTransportAgents", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetTransportAgents();
                TalleRex.Core.Log.WriteEnd("'{0}' GetTransportAgents", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetTransportAgents", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CopySbrDll()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CopySbrDll", ProviderSettings.ProviderName);
                ExchangeServerProvider.CopySbrDll();
                TalleRex.Core.Log.WriteEnd("'{0}' CopySbrDll", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CopySbrDll", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void EditSbrConfig(String esUrl, String apiKey, Int32 logLevel, Int32 refreshInterval)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EditSbrConfig", ProviderSettings.ProviderName);
                ExchangeServerProvider.EditSbrConfig(esUrl, apiKey, logLevel, refreshInterval);
                TalleRex.Core.Log.WriteEnd("'{0}' EditSbrConfig", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EditSbrConfig", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void InstallTransportAgent()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallTransportAgent", ProviderSettings.ProviderName);
                ExchangeServerProvider.InstallTransportAgent();
                TalleRex.Core.Log.WriteEnd("'{0}' InstallTransportAgent", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallTransportAgent", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UninstallTransportAgent()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UninstallTransportAgent", ProviderSettings.ProviderName);
                ExchangeServerProvider.UninstallTransportAgent();
                TalleRex.Core.Log.WriteEnd("'{0}' UninstallTransportAgent", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UninstallTransportAgent", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void EnableTransportAgent()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EnableTransportAgent", ProviderSettings.ProviderName);
                ExchangeServerProvider.EnableTransportAgent();
                TalleRex.Core.Log.WriteEnd("'{0}' EnableTransportAgent", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EnableTransportAgent", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DisableTransportAgent()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DisableTransportAgent", ProviderSettings.ProviderName);
                ExchangeServerProvider.DisableTransportAgent();
                TalleRex.Core.Log.WriteEnd("'{0}' DisableTransportAgent", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DisableTransportAgent", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RestartExchangeTransport()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RestartExchangeTransport", ProviderSettings.ProviderName);
                ExchangeServerProvider.RestartExchangeTransport();
                TalleRex.Core.Log.WriteEnd("'{0}' RestartExchangeTransport", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RestartExchangeTransport", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String[] GetSbrAddresses()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSbrAddresses", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetSbrAddresses();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSbrAddresses", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSbrAddresses", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean CheckRecipientExist(String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckRecipientExist", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.CheckRecipientExist(identity);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckRecipientExist", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckRecipientExist", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeDynamicDistributionGroup[] GetDynamicDistributionGroups(String organizationId, String organizationDistinguishedName, String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDynamicDistributionGroups", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetDynamicDistributionGroups(organizationId, organizationDistinguishedName, identity);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDynamicDistributionGroups", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDynamicDistributionGroups", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String CreateDynamicDistributionGroup(String organizationId, String organizationDistinguishedName, ExchangeDynamicDistributionGroup group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateDynamicDistributionGroup", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.CreateDynamicDistributionGroup(organizationId, organizationDistinguishedName, group);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateDynamicDistributionGroup", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateDynamicDistributionGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean UpdateDynamicDistributionGroup(String organizationId, String organizationDistinguishedName, ExchangeDynamicDistributionGroup group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDynamicDistributionGroup", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.UpdateDynamicDistributionGroup(organizationId, organizationDistinguishedName, group);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDynamicDistributionGroup", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDynamicDistributionGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean RemoveDynamicDistributionGroup(String organizationId, String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveDynamicDistributionGroup", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.RemoveDynamicDistributionGroup(organizationId, identity);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveDynamicDistributionGroup", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveDynamicDistributionGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDynamicDistributionGroupMailTip", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetDynamicDistributionGroupMailTip(identity);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDynamicDistributionGroupMailTip", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDynamicDistributionGroupMailTip", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean UpdateDynamicDistributionGroupMailTip(ExchangeDynamicDistributionGroupMailTip group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDynamicDistributionGroupMailTip", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.UpdateDynamicDistributionGroupMailTip(group);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDynamicDistributionGroupMailTip", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDynamicDistributionGroupMailTip", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDynamicDistributionGroupDeliveryManagement", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetDynamicDistributionGroupDeliveryManagement(identity);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDynamicDistributionGroupDeliveryManagement", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDynamicDistributionGroupDeliveryManagement", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean UpdateDynamicDistributionGroupDeliveryManagement(ExchangeDynamicDistributionGroupDeliveryManagement group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDynamicDistributionGroupDeliveryManagement", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.UpdateDynamicDistributionGroupDeliveryManagement(group);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDynamicDistributionGroupDeliveryManagement", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDynamicDistributionGroupDeliveryManagement", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(String organizationId, String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDynamicDistributionGroupDelegation", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetDynamicDistributionGroupDelegation(organizationId, identity);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDynamicDistributionGroupDelegation", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDynamicDistributionGroupDelegation", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean UpdateDynamicDistributionGroupDelegation(String organizationId, ExchangeDynamicDistributionGroupDelegation group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDynamicDistributionGroupDelegation", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.UpdateDynamicDistributionGroupDelegation(organizationId, group);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDynamicDistributionGroupDelegation", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDynamicDistributionGroupDelegation", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDynamicDistributionGroupMessageApproval", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetDynamicDistributionGroupMessageApproval(identity);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDynamicDistributionGroupMessageApproval", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDynamicDistributionGroupMessageApproval", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean UpdateDynamicDistributionGroupMessageApproval(ExchangeDynamicDistributionGroupMessageApproval group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDynamicDistributionGroupMessageApproval", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.UpdateDynamicDistributionGroupMessageApproval(group);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDynamicDistributionGroupMessageApproval", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDynamicDistributionGroupMessageApproval", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDynamicDistributionGroupEmailOptions", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetDynamicDistributionGroupEmailOptions(identity);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDynamicDistributionGroupEmailOptions", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDynamicDistributionGroupEmailOptions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean UpdateDynamicDistributionGroupEmailOptions(ExchangeDynamicDistributionGroupEmailOptions group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateDynamicDistributionGroupEmailOptions", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.UpdateDynamicDistributionGroupEmailOptions(group);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateDynamicDistributionGroupEmailOptions", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateDynamicDistributionGroupEmailOptions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMailboxUsageLimitOnly GetExchangeMailboxUsageAndLimitOnly(String mailboxName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetExchangeMailboxUsageAndLimitOnly", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetExchangeMailboxUsageAndLimitOnly(mailboxName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetExchangeMailboxUsageAndLimitOnly", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetExchangeMailboxUsageAndLimitOnly", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeTransportRule[] GetTransportRules(String organizationId, String organizationDistinguishedName, String identity, Boolean getOnlyBasicInfo)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetTransportRules", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetTransportRules(organizationId, organizationDistinguishedName, identity, getOnlyBasicInfo);
                TalleRex.Core.Log.WriteEnd("'{0}' GetTransportRules", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetTransportRules", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String CreateTransportRule(String organizationId, String organizationDistinguishedName, ExchangeTransportRule rule)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateTransportRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.CreateTransportRule(organizationId, organizationDistinguishedName, rule);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateTransportRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateTransportRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean UpdateTransportRule(String organizationId, String organizationDistinguishedName, ExchangeTransportRule rule)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateTransportRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.UpdateTransportRule(organizationId, organizationDistinguishedName, rule);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateTransportRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateTransportRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean RemoveTransportRule(String organizationId, String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveTransportRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.RemoveTransportRule(organizationId, identity);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveTransportRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveTransportRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean EnableTransportRule(String organizationId, String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EnableTransportRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.EnableTransportRule(organizationId, identity);
                TalleRex.Core.Log.WriteEnd("'{0}' EnableTransportRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EnableTransportRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean DisableTransportRule(String organizationId, String identity)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DisableTransportRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.DisableTransportRule(organizationId, identity);
                TalleRex.Core.Log.WriteEnd("'{0}' DisableTransportRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DisableTransportRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean UpdateTransportRulePriority(String organizationId, String identity, Int32 priority)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateTransportRulePriority", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.UpdateTransportRulePriority(organizationId, identity, priority);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateTransportRulePriority", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateTransportRulePriority", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<ExchangeRMSTemplate> GetRMSTemplate()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRMSTemplate", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetRMSTemplate();
                TalleRex.Core.Log.WriteEnd("'{0}' GetRMSTemplate", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRMSTemplate", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<ExchangeOMEConfiguration> GetOMEConfiguration()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOMEConfiguration", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetOMEConfiguration();
                TalleRex.Core.Log.WriteEnd("'{0}' GetOMEConfiguration", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOMEConfiguration", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<ExchangeDataClassification> GetDataClassification()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDataClassification", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetDataClassification();
                TalleRex.Core.Log.WriteEnd("'{0}' GetDataClassification", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDataClassification", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<ExchangeOutboundConnector> GetOutboundConnector()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOutboundConnector", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetOutboundConnector();
                TalleRex.Core.Log.WriteEnd("'{0}' GetOutboundConnector", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOutboundConnector", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeDiskspaceStatistics GetExchangeDiskSpaceWithMailboxesInfo(String organizationId, String distinguishedName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetExchangeDiskSpaceWithMailboxesInfo", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetExchangeDiskSpaceWithMailboxesInfo(organizationId, distinguishedName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetExchangeDiskSpaceWithMailboxesInfo", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetExchangeDiskSpaceWithMailboxesInfo", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean CheckAccountCredentials(String username, String password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CheckAccountCredentials", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.CheckAccountCredentials(username, password);
                TalleRex.Core.Log.WriteEnd("'{0}' CheckAccountCredentials", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CheckAccountCredentials", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Organization ExtendToExchangeOrganization(String organizationId, String securityGroup, Boolean IsConsumer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExtendToExchangeOrganization", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.ExtendToExchangeOrganization(organizationId, securityGroup, IsConsumer);
                TalleRex.Core.Log.WriteEnd("'{0}' ExtendToExchangeOrganization", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExtendToExchangeOrganization", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String CreateMailEnableUser(String upn, String organizationId, String organizationDistinguishedName, String securityGroup, String organizationDomain, ExchangeAccountType accountType, String mailboxDatabase, String offlineAddressBook, String addressBookPolicy, String accountName, Boolean enablePOP, Boolean enableIMAP, Boolean enableOWA, Boolean enableMAPI, Boolean enableActiveSync, Int64 issueWarningKB, Int64 prohibitSendKB, Int64 prohibitSendReceiveKB, Int32 keepDeletedItemsDays, Int32 maxRecipients, Int32 maxSendMessageSizeKB, Int32 maxReceiveMessageSizeKB, Boolean hideFromAddressBook, Boolean isConsumer, Boolean enabledLitigationHold, Int64 recoverabelItemsSpace, Int64 recoverabelItemsWarning, Int32 litigationHoldDuration, ImportInfo importInfo)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateMailEnableUser", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.CreateMailEnableUser(upn, organizationId, organizationDistinguishedName, securityGroup, organizationDomain, accountType, mailboxDatabase, offlineAddressBook, addressBookPolicy, accountName, enablePOP, enableIMAP, enableOWA, enableMAPI, enableActiveSync, issueWarningKB, prohibitSendKB, prohibitSendReceiveKB, keepDeletedItemsDays, maxRecipients, maxSendMessageSizeKB, maxReceiveMessageSizeKB, hideFromAddressBook, isConsumer, enabledLitigationHold, recoverabelItemsSpace, recoverabelItemsWarning, litigationHoldDuration, importInfo);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateMailEnableUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateMailEnableUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Organization CreateOrganizationOfflineAddressBook(String organizationId, String securityGroup, String oabVirtualDir)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateOrganizationOfflineAddressBook", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.CreateOrganizationOfflineAddressBook(organizationId, securityGroup, oabVirtualDir);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateOrganizationOfflineAddressBook", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateOrganizationOfflineAddressBook", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateOrganizationOfflineAddressBook(String id)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateOrganizationOfflineAddressBook", ProviderSettings.ProviderName);
                ExchangeServerProvider.UpdateOrganizationOfflineAddressBook(id);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateOrganizationOfflineAddressBook", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateOrganizationOfflineAddressBook", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String GetOABVirtualDirectory()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOABVirtualDirectory", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetOABVirtualDirectory();
                TalleRex.Core.Log.WriteEnd("'{0}' GetOABVirtualDirectory", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOABVirtualDirectory", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Organization CreateOrganizationAddressBookPolicy(String organizationId, String gal, String addressBook, String roomList, String oab)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateOrganizationAddressBookPolicy", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.CreateOrganizationAddressBookPolicy(organizationId, gal, addressBook, roomList, oab);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateOrganizationAddressBookPolicy", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateOrganizationAddressBookPolicy", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean DeleteOrganization(String organizationId, String distinguishedName, String globalAddressList, String addressList, String roomList, String offlineAddressBook, String securityGroup, String addressBookPolicy, List<ExchangeDomainName> acceptedDomains)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteOrganization", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.DeleteOrganization(organizationId, distinguishedName, globalAddressList, addressList, roomList, offlineAddressBook, securityGroup, addressBookPolicy, acceptedDomains);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteOrganization", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteOrganization", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetOrganizationStorageLimits(String organizationDistinguishedName, Int64 issueWarningKB, Int64 prohibitSendKB, Int64 prohibitSendReceiveKB, Int32 keepDeletedItemsDays)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetOrganizationStorageLimits", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetOrganizationStorageLimits(organizationDistinguishedName, issueWarningKB, prohibitSendKB, prohibitSendReceiveKB, keepDeletedItemsDays);
                TalleRex.Core.Log.WriteEnd("'{0}' SetOrganizationStorageLimits", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetOrganizationStorageLimits", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeItemStatistics[] GetMailboxesStatistics(String organizationDistinguishedName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailboxesStatistics", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMailboxesStatistics(organizationDistinguishedName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailboxesStatistics", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailboxesStatistics", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void AddAcceptedDomain(String domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddAcceptedDomain", ProviderSettings.ProviderName);
                ExchangeServerProvider.AddAcceptedDomain(domain);
                TalleRex.Core.Log.WriteEnd("'{0}' AddAcceptedDomain", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddAcceptedDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ChangeAcceptedDomainType(String domain, ExchangeAcceptedDomainType domainType)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeAcceptedDomainType", ProviderSettings.ProviderName);
                ExchangeServerProvider.ChangeAcceptedDomainType(domain, domainType);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeAcceptedDomainType", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeAcceptedDomainType", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String[] GetAuthoritativeDomains()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAuthoritativeDomains", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetAuthoritativeDomains();
                TalleRex.Core.Log.WriteEnd("'{0}' GetAuthoritativeDomains", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAuthoritativeDomains", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteAuthoritativeDomain(String domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteAuthoritativeDomain", ProviderSettings.ProviderName);
                ExchangeServerProvider.DeleteAuthoritativeDomain(domain);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteAuthoritativeDomain", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteAuthoritativeDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteMailbox(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteMailbox", ProviderSettings.ProviderName);
                ExchangeServerProvider.DeleteMailbox(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteMailbox", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteMailbox", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DisableMailbox(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DisableMailbox", ProviderSettings.ProviderName);
                ExchangeServerProvider.DisableMailbox(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' DisableMailbox", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DisableMailbox", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMailbox GetMailboxGeneralSettings(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailboxGeneralSettings", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMailboxGeneralSettings(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailboxGeneralSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailboxGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMailbox[] GetMailboxesGeneralSettings(String[] accountsNames)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailboxesGeneralSettings", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMailboxesGeneralSettings(accountsNames);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailboxesGeneralSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailboxesGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetMailboxGeneralSettings(String accountName, bool hideFromAddressBook, bool disabled)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetMailboxGeneralSettings", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetMailboxGeneralSettings(accountName, hideFromAddressBook, disabled);
                TalleRex.Core.Log.WriteEnd("'{0}' SetMailboxGeneralSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetMailboxGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMailbox GetMailboxMailFlowSettings(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailboxMailFlowSettings", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMailboxMailFlowSettings(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailboxMailFlowSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailboxMailFlowSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetMailboxMailFlowSettings(String accountName, Boolean enableForwarding, String forwardingAccountName, Boolean forwardToBoth, String[] sendOnBehalfAccounts, String[] acceptAccounts, String[] rejectAccounts, Boolean requireSenderAuthentication)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetMailboxMailFlowSettings", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetMailboxMailFlowSettings(accountName, enableForwarding, forwardingAccountName, forwardToBoth, sendOnBehalfAccounts, acceptAccounts, rejectAccounts, requireSenderAuthentication);
                TalleRex.Core.Log.WriteEnd("'{0}' SetMailboxMailFlowSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetMailboxMailFlowSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMailbox GetMailboxAdvancedSettings(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailboxAdvancedSettings", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMailboxAdvancedSettings(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailboxAdvancedSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailboxAdvancedSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetMailboxAdvancedSettings(String organizationId, String accountName, Boolean enablePOP, Boolean enableIMAP, Boolean enableOWA, Boolean enableMAPI, Boolean enableActiveSync, Int64 issueWarningKB, Int64 prohibitSendKB, Int64 prohibitSendReceiveKB, Int32 keepDeletedItemsDays, Int32 maxRecipients, Int32 maxSendMessageSizeKB, Int32 maxReceiveMessageSizeKB, Boolean enabledLitigationHold, Int64 recoverabelItemsSpace, Int64 recoverabelItemsWarning, String litigationHoldUrl, String litigationHoldMsg, Int32 litigationHoldDuration)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetMailboxAdvancedSettings", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetMailboxAdvancedSettings(organizationId, accountName, enablePOP, enableIMAP, enableOWA, enableMAPI, enableActiveSync, issueWarningKB, prohibitSendKB, prohibitSendReceiveKB, keepDeletedItemsDays, maxRecipients, maxSendMessageSizeKB, maxReceiveMessageSizeKB, enabledLitigationHold, recoverabelItemsSpace, recoverabelItemsWarning, litigationHoldUrl, litigationHoldMsg, litigationHoldDuration);
                TalleRex.Core.Log.WriteEnd("'{0}' SetMailboxAdvancedSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetMailboxAdvancedSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeEmailAddress[] GetMailboxEmailAddresses(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailboxEmailAddresses", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMailboxEmailAddresses(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailboxEmailAddresses", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailboxEmailAddresses", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetMailboxEmailAddresses(String accountName, String[] emailAddresses)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetMailboxEmailAddresses", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetMailboxEmailAddresses(accountName, emailAddresses);
                TalleRex.Core.Log.WriteEnd("'{0}' SetMailboxEmailAddresses", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetMailboxEmailAddresses", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetMailboxPrimaryEmailAddress(String accountName, String emailAddress)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetMailboxPrimaryEmailAddress", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetMailboxPrimaryEmailAddress(accountName, emailAddress);
                TalleRex.Core.Log.WriteEnd("'{0}' SetMailboxPrimaryEmailAddress", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetMailboxPrimaryEmailAddress", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetMailboxType(String accountName, String type)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetMailboxType", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetMailboxType(accountName, type);
                TalleRex.Core.Log.WriteEnd("'{0}' SetMailboxType", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetMailboxType", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetMailboxPermissions(String organizationId, String accountName, String[] sendAsAccounts, String[] fullAccessAccounts, String[] onBehalfOfAccounts, ExchangeAccount[] calendarAccounts, ExchangeAccount[] contactAccounts)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetMailboxPermissions", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetMailboxPermissions(organizationId, accountName, sendAsAccounts, fullAccessAccounts, onBehalfOfAccounts, calendarAccounts, contactAccounts);
                TalleRex.Core.Log.WriteEnd("'{0}' SetMailboxPermissions", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetMailboxPermissions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMailbox GetMailboxPermissions(String organizationId, String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailboxPermissions", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMailboxPermissions(organizationId, accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailboxPermissions", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailboxPermissions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMailboxStatistics GetMailboxStatistics(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailboxStatistics", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMailboxStatistics(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailboxStatistics", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailboxStatistics", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMailboxStatistics[] GetMailboxesStatisticsForAccounts(String[] accountNames)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMailboxesStatisticsForAccounts", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMailboxesStatisticsForAccounts(accountNames);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMailboxesStatisticsForAccounts", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMailboxesStatisticsForAccounts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeOOO GetOOO(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOOO", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetOOO(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetOOO", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOOO", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetOOO(String accountName, ExchangeOOO exchangeOoo)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetOOO", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetOOO(accountName, exchangeOoo);
                TalleRex.Core.Log.WriteEnd("'{0}' SetOOO", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetOOO", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String[] SetDefaultPublicFolderMailbox(String id, String organizationId, String organizationDistinguishedName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDefaultPublicFolderMailbox", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.SetDefaultPublicFolderMailbox(id, organizationId, organizationDistinguishedName);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDefaultPublicFolderMailbox", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDefaultPublicFolderMailbox", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateJournalingContact(String organizationId, String organizationDistinguishedName, String contactDisplayName, String contactAccountName, String contactEmail, String defaultOrganizationDomain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateJournalingContact", ProviderSettings.ProviderName);
                ExchangeServerProvider.CreateJournalingContact(organizationId, organizationDistinguishedName, contactDisplayName, contactAccountName, contactEmail, defaultOrganizationDomain);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateJournalingContact", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateJournalingContact", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeSendConnector[] GetSendConnectors()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSendConnectors", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetSendConnectors();
                TalleRex.Core.Log.WriteEnd("'{0}' GetSendConnectors", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSendConnectors", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeSendConnector GetSendConnector(String name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSendConnector", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetSendConnector(name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSendConnector", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSendConnector", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetSendConnector(ExchangeSendConnector sendConnector)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetSendConnector", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetSendConnector(sendConnector);
                TalleRex.Core.Log.WriteEnd("'{0}' SetSendConnector", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetSendConnector", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RemoveSendConnector(String name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveSendConnector", ProviderSettings.ProviderName);
                ExchangeServerProvider.RemoveSendConnector(name);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveSendConnector", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveSendConnector", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JournalingEmailRule GetJournalingRule(String email)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetJournalingRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetJournalingRule(email);
                TalleRex.Core.Log.WriteEnd("'{0}' GetJournalingRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetJournalingRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Int32 AddJournalingRule(String recipientEmail, String journalingEmail, JournalingRuleScope scope)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddJournalingRule", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.AddJournalingRule(recipientEmail, journalingEmail, scope);
                TalleRex.Core.Log.WriteEnd("'{0}' AddJournalingRule", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddJournalingRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RemoveJournalingRule(String recipientEmail)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveJournalingRule", ProviderSettings.ProviderName);
                ExchangeServerProvider.RemoveJournalingRule(recipientEmail);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveJournalingRule", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveJournalingRule", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateContact(String organizationId, String organizationDistinguishedName, String contactDisplayName, String contactAccountName, String contactEmail, String defaultOrganizationDomain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateContact", ProviderSettings.ProviderName);
                ExchangeServerProvider.CreateContact(organizationId, organizationDistinguishedName, contactDisplayName, contactAccountName, contactEmail, defaultOrganizationDomain);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateContact", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateContact", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteContact(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteContact", ProviderSettings.ProviderName);
                ExchangeServerProvider.DeleteContact(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteContact", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteContact", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeContact GetContactGeneralSettings(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetContactGeneralSettings", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetContactGeneralSettings(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetContactGeneralSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetContactGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetContactGeneralSettings(String accountName, String displayName, String email, Boolean hideFromAddressBook, String firstName, String initials, String lastName, String address, String city, String state, String zip, String country, String jobTitle, String company, String department, String office, String managerAccountName, String businessPhone, String fax, String homePhone, String mobilePhone, String pager, String webPage, String notes, Int32 useMapiRichTextFormat, String defaultDomain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetContactGeneralSettings", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetContactGeneralSettings(accountName, displayName, email, hideFromAddressBook, firstName, initials, lastName, address, city, state, zip, country, jobTitle, company, department, office, managerAccountName, businessPhone, fax, homePhone, mobilePhone, pager, webPage, notes, useMapiRichTextFormat, defaultDomain);
                TalleRex.Core.Log.WriteEnd("'{0}' SetContactGeneralSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetContactGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeContact GetContactMailFlowSettings(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetContactMailFlowSettings", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetContactMailFlowSettings(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetContactMailFlowSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetContactMailFlowSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetContactMailFlowSettings(String accountName, String[] acceptAccounts, String[] rejectAccounts, Boolean requireSenderAuthentication)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetContactMailFlowSettings", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetContactMailFlowSettings(accountName, acceptAccounts, rejectAccounts, requireSenderAuthentication);
                TalleRex.Core.Log.WriteEnd("'{0}' SetContactMailFlowSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetContactMailFlowSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateDistributionList(String organizationId, String organizationDistinguishedName, String displayName, String accountName, String name, String domain, String[] managedBy, String[] addressLists, ImportInfo importInfo)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateDistributionList", ProviderSettings.ProviderName);
                ExchangeServerProvider.CreateDistributionList(organizationId, organizationDistinguishedName, displayName, accountName, name, domain, managedBy, addressLists, importInfo);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateDistributionList", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateDistributionList", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteDistributionList(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteDistributionList", ProviderSettings.ProviderName);
                ExchangeServerProvider.DeleteDistributionList(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteDistributionList", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteDistributionList", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeDistributionList GetDistributionListGeneralSettings(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDistributionListGeneralSettings", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetDistributionListGeneralSettings(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDistributionListGeneralSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDistributionListGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetDistributionListGeneralSettings(String accountName, String displayName, Boolean hideFromAddressBook, ExchangeAccount[] managedBy, ExchangeAccount[] members, String notes, String[] addressLists)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDistributionListGeneralSettings", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetDistributionListGeneralSettings(accountName, displayName, hideFromAddressBook, managedBy, members, notes, addressLists);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDistributionListGeneralSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDistributionListGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeDistributionList GetDistributionListMailFlowSettings(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDistributionListMailFlowSettings", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetDistributionListMailFlowSettings(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDistributionListMailFlowSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDistributionListMailFlowSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetDistributionListMailFlowSettings(String accountName, String[] acceptAccounts, String[] rejectAccounts, Boolean requireSenderAuthentication, String[] addressLists)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDistributionListMailFlowSettings", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetDistributionListMailFlowSettings(accountName, acceptAccounts, rejectAccounts, requireSenderAuthentication, addressLists);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDistributionListMailFlowSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDistributionListMailFlowSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeEmailAddress[] GetDistributionListEmailAddresses(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDistributionListEmailAddresses", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetDistributionListEmailAddresses(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDistributionListEmailAddresses", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDistributionListEmailAddresses", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetDistributionListEmailAddresses(String accountName, String[] emailAddresses, String[] addressLists)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDistributionListEmailAddresses", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetDistributionListEmailAddresses(accountName, emailAddresses, addressLists);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDistributionListEmailAddresses", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDistributionListEmailAddresses", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetDistributionListPrimaryEmailAddress(String accountName, String emailAddress, String[] addressLists)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDistributionListPrimaryEmailAddress", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetDistributionListPrimaryEmailAddress(accountName, emailAddress, addressLists);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDistributionListPrimaryEmailAddress", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDistributionListPrimaryEmailAddress", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetDistributionListPermissions(String organizationId, String accountName, String[] sendAsAccounts, String[] sendOnBehalfAccounts, String[] addressLists)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDistributionListPermissions", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetDistributionListPermissions(organizationId, accountName, sendAsAccounts, sendOnBehalfAccounts, addressLists);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDistributionListPermissions", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDistributionListPermissions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeDistributionList GetDistributionListPermissions(String organizationId, String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetDistributionListPermissions", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetDistributionListPermissions(organizationId, accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetDistributionListPermissions", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetDistributionListPermissions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public int SetDisclaimer(String organizationDistinguishedName, String name, String text, String organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetDisclaimer", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.SetDisclaimer(organizationDistinguishedName, name, text, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' SetDisclaimer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetDisclaimer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public int RemoveDisclaimer(String name, String organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveDisclaimer", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.RemoveDisclaimer(name, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveDisclaimer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveDisclaimer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public int AddDisclamerMember(String name, String member, String organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddDisclamerMember", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.AddDisclamerMember(name, member, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' AddDisclamerMember", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddDisclamerMember", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public int RemoveDisclamerMember(String name, String member, String organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveDisclamerMember", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.RemoveDisclamerMember(name, member, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveDisclamerMember", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveDisclamerMember", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public int RenameDisclamer(String name, String newName, String organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RenameDisclamer", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.RenameDisclamer(name, newName, organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' RenameDisclamer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RenameDisclamer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreatePublicFolder(String organizationDistinguishedName, String organizationId, String securityGroup, String parentFolder, String folderName, Boolean mailEnabled, String accountName, String name, String domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreatePublicFolder", ProviderSettings.ProviderName);
                ExchangeServerProvider.CreatePublicFolder(organizationDistinguishedName, organizationId, securityGroup, parentFolder, folderName, mailEnabled, accountName, name, domain);
                TalleRex.Core.Log.WriteEnd("'{0}' CreatePublicFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreatePublicFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeletePublicFolder(String organizationId, String folder)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeletePublicFolder", ProviderSettings.ProviderName);
                ExchangeServerProvider.DeletePublicFolder(organizationId, folder);
                TalleRex.Core.Log.WriteEnd("'{0}' DeletePublicFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeletePublicFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void EnableMailPublicFolder(String organizationId, String folder, String accountName, String name, String domain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EnableMailPublicFolder", ProviderSettings.ProviderName);
                ExchangeServerProvider.EnableMailPublicFolder(organizationId, folder, accountName, name, domain);
                TalleRex.Core.Log.WriteEnd("'{0}' EnableMailPublicFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EnableMailPublicFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DisableMailPublicFolder(String organizationId, String folder)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DisableMailPublicFolder", ProviderSettings.ProviderName);
                ExchangeServerProvider.DisableMailPublicFolder(organizationId, folder);
                TalleRex.Core.Log.WriteEnd("'{0}' DisableMailPublicFolder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DisableMailPublicFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangePublicFolder GetPublicFolderGeneralSettings(String organizationId, String folder)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPublicFolderGeneralSettings", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetPublicFolderGeneralSettings(organizationId, folder);
                TalleRex.Core.Log.WriteEnd("'{0}' GetPublicFolderGeneralSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPublicFolderGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetPublicFolderGeneralSettings(String organizationId, String folder, String newFolderName, Boolean hideFromAddressBook, ExchangeAccount[] accounts)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetPublicFolderGeneralSettings", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetPublicFolderGeneralSettings(organizationId, folder, newFolderName, hideFromAddressBook, accounts);
                TalleRex.Core.Log.WriteEnd("'{0}' SetPublicFolderGeneralSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetPublicFolderGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangePublicFolder GetPublicFolderMailFlowSettings(String organizationId, String folder)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPublicFolderMailFlowSettings", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetPublicFolderMailFlowSettings(organizationId, folder);
                TalleRex.Core.Log.WriteEnd("'{0}' GetPublicFolderMailFlowSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPublicFolderMailFlowSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetPublicFolderMailFlowSettings(String organizationId, String folder, String[] acceptAccounts, String[] rejectAccounts, Boolean requireSenderAuthentication)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetPublicFolderMailFlowSettings", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetPublicFolderMailFlowSettings(organizationId, folder, acceptAccounts, rejectAccounts, requireSenderAuthentication);
                TalleRex.Core.Log.WriteEnd("'{0}' SetPublicFolderMailFlowSettings", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetPublicFolderMailFlowSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeEmailAddress[] GetPublicFolderEmailAddresses(String organizationId, String folder)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPublicFolderEmailAddresses", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetPublicFolderEmailAddresses(organizationId, folder);
                TalleRex.Core.Log.WriteEnd("'{0}' GetPublicFolderEmailAddresses", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPublicFolderEmailAddresses", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetPublicFolderEmailAddresses(String organizationId, String folder, String[] emailAddresses)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetPublicFolderEmailAddresses", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetPublicFolderEmailAddresses(organizationId, folder, emailAddresses);
                TalleRex.Core.Log.WriteEnd("'{0}' SetPublicFolderEmailAddresses", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetPublicFolderEmailAddresses", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetPublicFolderPrimaryEmailAddress(String organizationId, String folder, String emailAddress)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetPublicFolderPrimaryEmailAddress", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetPublicFolderPrimaryEmailAddress(organizationId, folder, emailAddress);
                TalleRex.Core.Log.WriteEnd("'{0}' SetPublicFolderPrimaryEmailAddress", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetPublicFolderPrimaryEmailAddress", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeItemStatistics[] GetPublicFoldersStatistics(String organizationId, String[] folders)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPublicFoldersStatistics", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetPublicFoldersStatistics(organizationId, folders);
                TalleRex.Core.Log.WriteEnd("'{0}' GetPublicFoldersStatistics", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPublicFoldersStatistics", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String[] GetPublicFoldersRecursive(String organizationId, String parent)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPublicFoldersRecursive", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetPublicFoldersRecursive(organizationId, parent);
                TalleRex.Core.Log.WriteEnd("'{0}' GetPublicFoldersRecursive", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPublicFoldersRecursive", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Int64 GetPublicFolderSize(String organizationId, String folder)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPublicFolderSize", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetPublicFolderSize(organizationId, folder);
                TalleRex.Core.Log.WriteEnd("'{0}' GetPublicFolderSize", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPublicFolderSize", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String CreateOrganizationRootPublicFolder(String organizationId, String organizationDistinguishedName, String securityGroup, String organizationDomain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateOrganizationRootPublicFolder", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.CreateOrganizationRootPublicFolder(organizationId, organizationDistinguishedName, securityGroup, organizationDomain);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateOrganizationRootPublicFolder", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateOrganizationRootPublicFolder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateOrganizationActiveSyncPolicy(String organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateOrganizationActiveSyncPolicy", ProviderSettings.ProviderName);
                ExchangeServerProvider.CreateOrganizationActiveSyncPolicy(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateOrganizationActiveSyncPolicy", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateOrganizationActiveSyncPolicy", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeActiveSyncPolicy GetActiveSyncPolicy(String organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetActiveSyncPolicy", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetActiveSyncPolicy(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetActiveSyncPolicy", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetActiveSyncPolicy", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetActiveSyncPolicy(String id, Boolean allowNonProvisionableDevices, Boolean attachmentsEnabled, Int32 maxAttachmentSizeKB, Boolean uncAccessEnabled, Boolean wssAccessEnabled, Boolean devicePasswordEnabled, Boolean alphanumericPasswordRequired, Boolean passwordRecoveryEnabled, Boolean deviceEncryptionEnabled, Boolean allowSimplePassword, Int32 maxPasswordFailedAttempts, Int32 minPasswordLength, Int32 inactivityLockMin, Int32 passwordExpirationDays, Int32 passwordHistory, Int32 refreshInterval)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetActiveSyncPolicy", ProviderSettings.ProviderName);
                ExchangeServerProvider.SetActiveSyncPolicy(id, allowNonProvisionableDevices, attachmentsEnabled, maxAttachmentSizeKB, uncAccessEnabled, wssAccessEnabled, devicePasswordEnabled, alphanumericPasswordRequired, passwordRecoveryEnabled, deviceEncryptionEnabled, allowSimplePassword, maxPasswordFailedAttempts, minPasswordLength, inactivityLockMin, passwordExpirationDays, passwordHistory, refreshInterval);
                TalleRex.Core.Log.WriteEnd("'{0}' SetActiveSyncPolicy", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetActiveSyncPolicy", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMobileDevice[] GetMobileDevices(String accountName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMobileDevices", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMobileDevices(accountName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMobileDevices", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMobileDevices", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ExchangeMobileDevice GetMobileDevice(String id)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMobileDevice", ProviderSettings.ProviderName);
                var result = ExchangeServerProvider.GetMobileDevice(id);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMobileDevice", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMobileDevice", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
