/*
 * Exposes the Microsoft Online provider's information-protection operations as web service
 * methods. Each method is marked for both ASMX (WebMethod plus the System.Web SoapHeader) and WCF
 * (OperationContract plus the TalleRex SoapHeader), so either stack can call the same code. Every
 * method passes its arguments straight to MicrosoftOnlineProvider and returns the result
 * unchanged. The three Exchange Online lookups wrap that call in start, end and error logging,
 * while the two label methods pass through without logging.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web.Services.Protocols;
using TalleRex.Core;
using TalleRex.Core.Web.WCF;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using Microsoft.Web.Services3;

namespace TalleRex.Providers.MicrosoftOnline.WebServices {
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebService, IMicrosoftOnlineServices, ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService {
        /// <summary>
        /// This is the only method bound to HTTP POST; the others use WebGet. The document bytes,
        /// label id, permissions and extension go to the provider, and its byte array is returned
        /// as is.
        /// </summary>
        [WebInvoke(Method = "POST")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        public byte[] AddAipLabelAndProtectDocument(byte[] document, Guid labelId, CustomPermissions customPermissions, string fileExtension) { return MicrosoftOnlineProvider.AddAipLabelAndProtectDocument(document, labelId, customPermissions, fileExtension); }

        /// <summary>
        /// The System.Web SoapHeader attribute tells ASMX to read the incoming header into the
        /// member named Settings.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        public Label[] GetAipLabels() { return MicrosoftOnlineProvider.GetAipLabels(); }

        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        public List<ExchangeOnlineRMSTemplate> GetRMSTemplate(ExchangeOnlineCredentials credentials) {
            // GetCurrentMethod resolves the name at run time, so the log text follows this
            // method's name. For a provider named Foo, the message reads 'Foo' GetRMSTemplate.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string logMessage = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try {
                Log.WriteStart(logMessage);

                // The credentials are forwarded untouched, and the provider's list is returned as
                // is.
                var ret = MicrosoftOnlineProvider.GetRMSTemplate(credentials);

                Log.WriteEnd(logMessage);
                return ret;
            } catch (Exception ex) {
                // The failure is logged under the same message as the start entry, then rethrown
                // with a bare throw, so callers still see it with its original stack trace.
                Log.WriteError(logMessage, ex);

                throw;
            }
        }

        /// <summary>
        /// This uses the same start, end and error logging pattern as GetRMSTemplate; only the
        /// provider call differs.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        public List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(ExchangeOnlineCredentials credentials) {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string logMessage = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try {
                Log.WriteStart(logMessage);

                var ret = MicrosoftOnlineProvider.GetOMEConfiguration(credentials);

                Log.WriteEnd(logMessage);
                return ret;
            } catch (Exception ex) {
                Log.WriteError(logMessage, ex);

                throw;
            }
        }

        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        public List<ExchangeOnlineDataClassification> GetDataClassification(ExchangeOnlineCredentials credentials) {
            // A provider failure here is logged and rethrown, and no end entry is written for that
            // call.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string logMessage = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try {
                Log.WriteStart(logMessage);

                var ret = MicrosoftOnlineProvider.GetDataClassification(credentials);

                Log.WriteEnd(logMessage);
                return ret;
            } catch (Exception ex) {
                Log.WriteError(logMessage, ex);

                throw;
            }
        }
    }
}
