/*
 * Keeps one Microsoft Cloud Agreement acceptance record per organization in the
 * CloudAgreementAcceptances table and reconciles it with the agreements the Microsoft online
 * services provider reports for the organization's tenant. Every provider lookup follows the same
 * path: organization, then its package, then the MOS service id for that package, then the service
 * object, queried with the tenant id. A letter from SendMSCloudAgreementMessage carries the
 * record's Id in a URL. GetMSCloudAgreementForm renders the form for that Id, and
 * AcceptCloudAgreement records the acceptance, pushes it to the provider, mails the agreement PDF
 * and returns a thank-you document. The reporting methods walk packages to find organizations with
 * no agreement, and they restore local records for organizations that have one. Most public
 * operations run inside a task-manager task: errors are written before they are rethrown, and the
 * task is completed in a finally block.
 */
using System;
using Microsoft.AspNetCore.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.Core.Common.Utils;
using TalleRex.Extensions;

using TalleRex.CoreEsToServerProxy.Proxy;

using TalleRex.EnterpriseServer.Code.Common;

using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Code.Common.CoreHelpers;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;

namespace TalleRex.EnterpriseServer
{
    public class MicrosoftCloudAgreementController : Singleton<MicrosoftCloudAgreementController>,
        IMicrosoftCloudAgreementController
    {
        /// <summary>
        /// Each collaborator is wrapped in Lazy, so it is resolved on the first use of Value rather
        /// than when this controller is constructed.
        /// </summary>
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<IExchangeServerController> _exchangeServerController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly IHostingEnvironment _hostingEnvironment;

        public MicrosoftCloudAgreementController(
            Lazy<IUserController> userController, 
            Lazy<IOrganizationController> organizationController,
            Lazy<ITaskManager> taskManager, 
            Lazy<IPackageController> packageController,
            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Lazy<IExchangeServerController> exchangeServerController,
            Lazy<IMailHelper> mailHelper, IHostingEnvironment hostingEnvironment
            )
        {
            _mailHelper = mailHelper;
            _hostingEnvironment = hostingEnvironment;
            _userController = userController;
            _organizationController = organizationController;
            _packageController = packageController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _exchangeServerController = exchangeServerController;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Returns the acceptance form document for the record whose Id came from the letter URL,
        /// or an empty array when no record has that Id.
        /// </summary>
        public byte[] GetMSCloudAgreementForm(string acceptanceId)
        {
            using (var db = CreateDbContext())
            {
                // GetAcceptanceWithAllData may copy provider contact details onto this tracked
                // entity; the SaveChanges below persists them together with the cleared key.
                var agreenemtAcceptance = GetAcceptanceWithAllData(acceptanceId, db);
                if (agreenemtAcceptance == null)
                {
                    return new byte[0];
                }

                // The key is cleared and saved before any document work starts, so the change is
                // kept even if organization lookup or generation later throws.
                agreenemtAcceptance.AntiForgeryKey = null;
                db.SaveChanges();

                var organization = _organizationController.Value.GetOrganization(agreenemtAcceptance.OrganizationId);
                var customer = _packageController.Value.GetPackageOwner(organization.PackageId);

                // The form text comes from the package owner's "CloudAgreementPolicy" settings and
                // not from the organization.
                var message =
                    _userController.Value.GetUserSettings(customer.UserId, "CloudAgreementPolicy")[
                        "AgreementMessage"];

                var generator = new MSCloudAgreementFormGenerator(customer, agreenemtAcceptance, _userController,
                    _organizationController, message);
                return generator.GenerateDocument(_packageController);
            }
        }

        /// <summary>
        /// Prefers the stored record for the organization, whatever its Accepted flag is. Without
        /// one, it builds an unsaved record from the provider's newest agreement. That record gets
        /// no Id here, which is how CheckCustomerAgreementsExistanse tells it apart from a stored
        /// one. The method returns null when the organization has no O365 settings or no tenant id.
        /// </summary>
        public CloudAgreementAcceptance GetCloudAgreementAcceptanceForOrganization(int itemId)
        {
            using (var db = CreateDbContext())
            {
                var acceptance =
                    db.CloudAgreementAcceptances.FirstOrDefault(a => a.OrganizationId == itemId);

                if (acceptance != null)
                {
                    return acceptance;
                }

                var organization = _organizationController.Value.GetOrganization(itemId);
                var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                if (organizationSettings == null)
                {
                    return null;
                }

                // The MOS service id is looked up from the organization's package, and the service
                // object for that id answers the agreement queries.
                var microsoftOnlineServices = 
                    _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
                        _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId));

                if (organizationSettings.TenantId != null)
                {
                    // Agreements are sorted newest first by DateAgreedUtc, so only the most recent
                    // one supplies contact details; with no agreements FirstOrDefault gives null.
                    var agreement = 
                        microsoftOnlineServices.GetCustomerAgreements(organizationSettings.TenantId.Value.ToString("D"))
                        .OrderByDescending(a => a.DateAgreedUtc).FirstOrDefault();
                    // The null-conditional operator short-circuits the whole chain, so when no
                    // agreement exists every field of the returned record is null rather than an
                    // exception being thrown.
                    return new CloudAgreementAcceptance()
                    {
                        FirstName = agreement?.Contact.FirstName,
                        LastName = agreement?.Contact.LastName,
                        Email = agreement?.Contact.Email,
                        Phone = agreement?.Contact.PhoneNumber,
                        DateAgreedUtc = agreement?.DateAgreedUtc,
                    };
                }

                return null;
            }
        }

        /// <summary>
        /// Makes the local table mirror a provider agreement. Outcomes: a stored accepted record is
        /// left alone; a missing tenant id changes nothing; a stored unaccepted record with no
        /// provider agreement is kept. A stored unaccepted record with a provider agreement is
        /// replaced by a new accepted one, and with no stored record a new accepted record is
        /// added.
        /// </summary>
        public void RestoreAgreementAcceptanceInDatabase(int itemId)
        {
            using (var db = CreateDbContext())
            {
                var acceptance =
                    db.CloudAgreementAcceptances.FirstOrDefault(a => a.OrganizationId == itemId);

                if (acceptance != null && acceptance.Accepted)
                {
                    return;
                }

                // Settings are not null-checked here; the caller in this class calls this only
                // after it has seen non-null settings, a tenant id and a provider agreement.
                var organization = _organizationController.Value.GetOrganization(itemId);
                var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                var microsoftOnlineServices =
                    _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
                        _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId));

                if (organizationSettings.TenantId != null)
                {
                    var agreement =
                        microsoftOnlineServices.GetCustomerAgreements(organizationSettings.TenantId.Value.ToString("D"))
                        .OrderByDescending(a => a.DateAgreedUtc).FirstOrDefault();

                    // Keeps an unaccepted record that the provider has no agreement for, so a
                    // pending acceptance link for it keeps working.
                    if (agreement == null && acceptance != null)
                    {
                        return;
                    }

                    // The old record is deleted and a new one is added below, not updated in
                    // place, so the organization's Id changes and a previously mailed URL with the
                    // old Id no longer finds a record.
                    if (agreement != null && acceptance != null)
                    {
                        db.CloudAgreementAcceptances.Remove(acceptance);
                        db.SaveChanges();
                    }

                    // The new Id is built here because the record is inserted directly rather than
                    // through GetOrCreateCloudAgreementAcceptance.
                    var encryptedRandomKey = GetEncryptedRandomKey();
                    // When no stored record existed, this runs even if agreement is null, which
                    // gives an accepted record with all contact fields and the date null.
                    var newItem = new CloudAgreementAcceptance()
                    {
                        Id = encryptedRandomKey,
                        FirstName = agreement?.Contact.FirstName,
                        LastName = agreement?.Contact.LastName,
                        Email = agreement?.Contact.Email,
                        Phone = agreement?.Contact.PhoneNumber,
                        DateAgreedUtc = agreement?.DateAgreedUtc,
                        OrganizationId = itemId,
                        Accepted = true
                    };

                    db.CloudAgreementAcceptances.Add(newItem);
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Finds a record by Id and, when needed, fills its contact fields from the provider's
        /// newest agreement on the tracked entity without saving. SingleOrDefault throws if more
        /// than one row shares the Id.
        /// </summary>
        private CloudAgreementAcceptance GetAcceptanceWithAllData(string acceptanceId, EnterpriseServerContext db)
        {
            var acceptance =
                db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == acceptanceId);

            if (acceptance == null)
            {
                return null;
            }

            // A record that is accepted and already dated needs no provider call.
            if (acceptance.Accepted && acceptance.DateAgreedUtc != null)
            {
                return acceptance;
            }

            var organization = _organizationController.Value.GetOrganization(acceptance.OrganizationId);
            var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(acceptance.OrganizationId);

            var microsoftOnlineServices =
                _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
                    _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId));

            // With no tenant id this is false without calling the provider; && evaluates the check
            // only when a tenant id exists.
            bool customerAgreementsExistanse = organizationSettings.TenantId != null &&
                                               microsoftOnlineServices.CheckCustomerAgreementsExistanse(
                                                   organizationSettings.TenantId.Value.ToString("D"));

            // An unaccepted record with no provider agreement is returned unchanged. An accepted
            // record with no date, or any record whose tenant has an agreement, goes on to be
            // filled in.
            if (!acceptance.Accepted && !customerAgreementsExistanse)
            {
                return acceptance;
            }

            // An accepted record with no tenant id skips this block and comes back unchanged.
            // Accepted itself is never set here, even when the provider has an agreement.
            if (organizationSettings.TenantId != null)
            {
                var agreement =
                    microsoftOnlineServices.GetCustomerAgreements(organizationSettings.TenantId.Value.ToString("D"))
                    .OrderByDescending(a => a.DateAgreedUtc).FirstOrDefault();

                acceptance.FirstName = agreement?.Contact.FirstName;
                acceptance.LastName = agreement?.Contact.LastName;
                acceptance.Email = agreement?.Contact.Email;
                acceptance.Phone = agreement?.Contact.PhoneNumber;
                acceptance.DateAgreedUtc = agreement?.DateAgreedUtc;
            }

            return acceptance;
        }

        /// <summary>
        /// Builds the thank-you document from the owner's "AgreementThankYou" setting. The ??
        /// fallback replaces only a null setting, so an empty string is passed on as the message.
        /// </summary>
        private byte[] GetCloudAgreementAcceptedMessage(UserInfo customer)
        {
            var thankYouMessage = _userController.Value.GetUserSettings(customer.UserId, "CloudAgreementPolicy")[
                                      "AgreementThankYou"] ?? 
                                  "Thank you for Microsoft Cloud Agreement Acceptance.";

            var generator = new MSCloudAgreementMessageGenerator(customer, _userController, _organizationController,
                thankYouMessage);
            return generator.GenerateDocument(_packageController);
        }

        /// <summary>
        /// Returns the agreement PDF for the owner, or an information PDF when the display limit
        /// for a forgery id is reached. An id of 0 is mapped to user 1, so that user's settings are
        /// read.
        /// </summary>
        public byte[] GetCloudAgreementPdf(int userId, string forgeryId = null)
        {
            if (userId == 0)
                userId = 1;
            // Display limiting runs only when a forgery id is supplied; internal callers such as
            // SendMSCloudAgreementAcceptanceMessages pass none, so their reads are never counted.
            if (!forgeryId.IsNullOrEmpty())
            {
                byte[] result;
                if (CheckAttackExistence(userId, forgeryId, out result)) return result;
            }

            // A custom PDF can be kept as base64 in the "AgreementPdfData" setting.
            // Convert.FromBase64String throws FormatException on text that is not valid base64.
            var base64string =
                _userController.Value.GetUserSettings(userId, "CloudAgreementPolicy")[
                    "AgreementPdfData"];


            if (string.IsNullOrEmpty(base64string))
            {
                // With no custom PDF, the file embedded in the assembly under this resource name
                // is returned.
                return
                    HtmlGeneratorTemplate.GetResourceContentInByte(
                        "TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates.MSCloudAgreement.pdf");
            }
            else
            {
                return Convert.FromBase64String(base64string);
            }
        }

        /// <summary>
        /// Counts how often and over how long the record with this Id has been shown, and produces
        /// an information PDF once the count limit is reached within the time limit. It returns
        /// true together with that PDF, or false with an empty array. An unknown Id throws
        /// ApplicationException.
        /// </summary>
        private bool CheckAttackExistence(int userId, string forgeryId, out byte[] generateDocument)
        {
            using (var db = CreateDbContext())
            {
                var acceptance = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == forgeryId);
                if (acceptance == null)
                {
                    throw new ApplicationException("There is now Acceptions with Id " + forgeryId);
                }
                var limitCount =
                _userController.Value.GetUserSettings(userId, "CloudAgreementPolicy")[
                    "LimitOfShowCloudAgreement"];
                var limitTime =
                _userController.Value.GetUserSettings(userId, "CloudAgreementPolicy")[
                    "LimitOfShowTimeCloudAgreement"];

                // Counting happens only when both "LimitOfShowCloudAgreement" and
                // "LimitOfShowTimeCloudAgreement" are set; int.Parse below throws FormatException
                // on non-numeric values.
                if (!limitCount.IsNullOrEmpty() && !limitTime.IsNullOrEmpty())
                {
                    acceptance.QuantityOfAgreementDisplay++;
                    // Whole seconds since the last display are added to the running period; the
                    // int cast drops fractions, so two displays less than a second apart add 0.
                    acceptance.PeriodOfDisplayingInSec = acceptance.PeriodOfDisplayingInSec + (int)DateTime.Now.ToUniversalTime().Subtract(acceptance.LastDispayTime).TotalSeconds;
                    acceptance.LastDispayTime = DateTime.Now.ToUniversalTime();


                    // Example with a limit of 3 displays in 60 seconds, starting from count 0 and
                    // period 0, with displays 10 seconds apart. The counts go 1, 2, 3 and the
                    // periods 10, 20, 30. The third display meets the limit and gets the
                    // information PDF, and so does every further display while the period stays at
                    // or under 60.
                    if (acceptance.PeriodOfDisplayingInSec > 0 && acceptance.PeriodOfDisplayingInSec <= int.Parse(limitTime))
                    {
                        if (acceptance.QuantityOfAgreementDisplay >= int.Parse(limitCount))
                        {
                            db.SaveChanges();
                            var infoMessageGenerator = new InfoMessagePdfGenerator("Limit of show Cloud Agreement per Time period is exceeded!", _userController.Value, _organizationController.Value);
                            generateDocument = infoMessageGenerator.GenerateDocument(_packageController, _hostingEnvironment);
                            return true;
                        }
                    }
                    else
                    {
                        // Once the accumulated period leaves the window, both counters restart at
                        // 0 and the current display is served normally. A period of 0 also lands
                        // here, for example a repeat display within the same second just after a
                        // reset.
                        acceptance.QuantityOfAgreementDisplay = 0;
                        acceptance.PeriodOfDisplayingInSec = 0;
                    }
                    db.SaveChanges();
                }
            }
            generateDocument = new byte[0];
            return false;
        }

        /// <summary>
        /// Handles a submitted form. If it is not accepted, the form is rendered again, which also
        /// clears the key once more. An unknown Id gives an empty array, and a record that is
        /// already accepted only gets the thank-you document again. Otherwise the acceptance is
        /// sent to the provider and then stored, the letters are mailed, and the thank-you document
        /// is returned.
        /// </summary>
        public byte[] AcceptCloudAgreement(CloudAgreementAcceptance acceptance)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES",
                "AcceptCloudAgreement");

            try
            {
                if (!acceptance.Accepted)
                {
                    return GetMSCloudAgreementForm(acceptance.Id);
                }

                using (var db = CreateDbContext())
                {
                    // The stored record is loaded by the Id from the submission; values other than
                    // Accepted are taken from the submission and the stored Ip is replaced by the
                    // submitted one.
                    var agreenemtAcceptance = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == acceptance.Id);
                    if (agreenemtAcceptance == null)
                    {
                        return new byte[0];
                    }

                    var organization = _organizationController.Value.GetOrganization(agreenemtAcceptance.OrganizationId);
                    var customer = _packageController.Value.GetPackageOwner(organization.PackageId);

                    if (agreenemtAcceptance.Accepted)
                    {
                        return GetCloudAgreementAcceptedMessage(customer);
                    }

                    // The stamp is set on the tracked entity first so the same UTC instant goes to
                    // the provider and into the database.
                    agreenemtAcceptance.DateAgreedUtc = DateTime.UtcNow;

                    // The provider call comes before SaveChanges. If it throws, nothing is saved
                    // and the record stays unaccepted, so the form can be submitted again.
                    CreateMSCloudAgreementAcceptance(
                        agreenemtAcceptance.OrganizationId, 
                        acceptance.FirstName,
                        acceptance.LastName,
                        acceptance.Email,
                        acceptance.Phone,
                        agreenemtAcceptance.DateAgreedUtc.Value);
                    agreenemtAcceptance.Accepted = acceptance.Accepted;
                    agreenemtAcceptance.FirstName = acceptance.FirstName;
                    agreenemtAcceptance.LastName = acceptance.LastName;
                    agreenemtAcceptance.Ip = acceptance.Ip;
                    agreenemtAcceptance.Email = acceptance.Email;
                    agreenemtAcceptance.Phone = acceptance.Phone;
                    db.SaveChanges();

                    _taskManager.Value.WriteParameter("FirstName", acceptance.FirstName);
                    _taskManager.Value.WriteParameter("LastName", acceptance.LastName);
                    _taskManager.Value.WriteParameter("Ip", acceptance.Ip);
                    _taskManager.Value.WriteParameter("Email", acceptance.Email);
                    _taskManager.Value.WriteParameter("Phone", acceptance.Phone);

                    // Mail is sent only after the acceptance is saved; a mail failure is logged
                    // and rethrown, but the record stays accepted.
                    SendMSCloudAgreementAcceptanceMessages(customer, organization, agreenemtAcceptance);

                    return GetCloudAgreementAcceptedMessage(customer);
                }
            }
            catch (Exception err)
            {
                _taskManager.Value.WriteError(err);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }



        /// <summary>
        /// Clears the Accepted flag on the organization's record and keeps the record and its Id.
        /// The provider is not called. SingleOrDefault throws if the organization has more than one
        /// record.
        /// </summary>
        public void ResetCloudAgreementAcceptance(int itemId)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES",
                "ResetCloudAgreementAcceptance");

            try
            {
                using (var db = CreateDbContext())
                {
                    var acceptance = db.CloudAgreementAcceptances.SingleOrDefault(a => a.OrganizationId == itemId);
                    if (acceptance == null)
                    {
                        return;
                    }
                    acceptance.Accepted = false;
                    db.SaveChanges();
                    return;
                }
            }
            catch (Exception err)
            {
                _taskManager.Value.WriteError(err);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }



        /// <summary>
        /// Returns the organization's pending (unaccepted) record if there is one, otherwise
        /// inserts a new one with a fresh Id. A reused record is returned unchanged: the contact
        /// values and accepted flag passed in are then ignored.
        /// </summary>
        private CloudAgreementAcceptance GetOrCreateCloudAgreementAcceptance(int organizationItemId, bool accepted = false, string firstName = null, string lastName = null, string email = null, string phone = null, DateTime? dateAgreedUtc = null)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES",
                "CreateCloudAgreementAcceptance");

            try
            {
                // DateTime.MinValue is stored as no date, so an unset DateTime from a caller does
                // not become a real agreement date.
                if (dateAgreedUtc.HasValue && dateAgreedUtc.Value == DateTime.MinValue)
                {
                    dateAgreedUtc = null;
                }

                using (var db = CreateDbContext())
                {
                    var acceptance =
                        db.CloudAgreementAcceptances.FirstOrDefault(a => a.OrganizationId == organizationItemId && !a.Accepted);

                    if (acceptance != null)
                    {
                        return acceptance;
                    }

                    acceptance = new CloudAgreementAcceptance()
                    {
                        Id = GetEncryptedRandomKey(),
                        OrganizationId = organizationItemId,
                        Accepted = accepted,
                        FirstName = firstName,
                        LastName = lastName,
                        Email = email,
                        Phone = phone,
                        DateAgreedUtc = dateAgreedUtc
                    };

                    try
                    {
                        db.CloudAgreementAcceptances.Add(acceptance);
                        db.SaveChanges();
                    }
                    catch (Exception)
                    {
                        _taskManager.Value.WriteParameter("acceptance.Id", acceptance.Id);
                        _taskManager.Value.WriteParameter("acceptance.OrganizationId", acceptance.OrganizationId);
                        _taskManager.Value.WriteParameter("acceptance.Accepted", acceptance.Accepted);
                        _taskManager.Value.WriteParameter("acceptance.FirstName", acceptance.FirstName);
                        _taskManager.Value.WriteParameter("acceptance.LastName", acceptance.LastName);
                        _taskManager.Value.WriteParameter("acceptance.Email", acceptance.Email);
                        _taskManager.Value.WriteParameter("acceptance.Phone", acceptance.Phone);
                        // The "O" round-trip format writes the date in ISO 8601 with full
                        // precision; a null date gives an empty string.
                        _taskManager.Value.WriteParameter("acceptance.DateAgreed", $"{acceptance.DateAgreedUtc:O}");
                        throw;
                    }

                    return acceptance;
                }
            }
            catch (Exception err)
            {
                _taskManager.Value.WriteError(err);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// The new Id comes straight from MosProviderHelper.GenerateAes256BitKey; it is the value
        /// placed in acceptance URLs.
        /// </summary>
        private string GetEncryptedRandomKey()
        {
            return MosProviderHelper.GenerateAes256BitKey();
        }

        /// <summary>
        /// Sends the acceptance to the provider for the organization's tenant in its own task. A
        /// missing organization is reported as NullReferenceException with a message. The tenant id
        /// is passed through the nullable's ToString(), with no "D" format and no null check.
        /// </summary>
        private void CreateMSCloudAgreementAcceptance(int itemId, string firstName, string lastName, string email, string phoneNumber, DateTime dateAgreedUtc)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES",
                "CreateMSCloudAgreement");

            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new NullReferenceException("Organization not found");
                }

                var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);

                var microsoftOnlineServices =
                    _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
                        _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId));

                microsoftOnlineServices.CreateCustomerAgreement(organizationSettings.TenantId.ToString(), firstName, lastName, email, phoneNumber, dateAgreedUtc);
            }
            catch (Exception err)
            {
                _taskManager.Value.WriteError(err);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Collects ids of organizations whose tenant has no provider agreement, among packages
        /// that GetPackagePackages returns for the root package. Reading the list also writes:
        /// organizations that do have an agreement get their local record restored. Organizations
        /// without O365 settings or a tenant id are neither listed nor restored.
        /// </summary>
        public int[] GetOrganizationsWithoutCloudAgreementAcceptance(int packageId)
        {
            var result = new List<int>();

            var rootPackage = _packageController.Value.GetPackage(packageId);
            foreach (var package in _packageController.Value.GetPackagePackages(rootPackage.PackageId, true))
            {
                var mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(package.PackageId);

                // Packages with no MOS service (an id of 0 or less) are skipped without looking at
                // their organizations.
                if (mosServiceId > 0)
                {
                    var microsoftOnlineServices = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId);
                    foreach (
                        var organization in _exchangeServerController.Value.GetExchangeOrganizations(package.PackageId))
                    {
                        var organizationSettings =
                            _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                        if (organizationSettings != null)
                        {
                            if (organizationSettings.TenantId != null)
                            {
                                bool customerAgreementsExistanse =
                                    microsoftOnlineServices.CheckCustomerAgreementsExistanse(
                                        organizationSettings.TenantId.Value.ToString("D"));
                                // Every listed organization had a tenant id but no provider
                                // agreement at the time of the check.
                                if (!customerAgreementsExistanse)
                                {
                                    result.Add(organization.Id);
                                }
                                else
                                {
                                    RestoreAgreementAcceptanceInDatabase(organization.Id);
                                }
                            }
                        }
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reports whether the organization counts as having accepted. A stored record answers
        /// through its Accepted flag. A record built from a dated provider agreement is first saved
        /// as accepted, then reported as true.
        /// </summary>
        public bool CheckCustomerAgreementsExistanse(int itemId)
        {
            var acceptance = GetCloudAgreementAcceptanceForOrganization(itemId);

            if (acceptance == null)
            {
                return false;
            }

            // An empty Id marks the unsaved record built from provider data.
            // GetOrCreateCloudAgreementAcceptance therefore finds no pending record for the
            // organization and inserts a new accepted one.
            if (acceptance.DateAgreedUtc != null && string.IsNullOrEmpty(acceptance.Id))
            {
                GetOrCreateCloudAgreementAcceptance(itemId, true, acceptance.FirstName, acceptance.LastName, acceptance.Email, acceptance.Phone, acceptance.DateAgreedUtc);
                acceptance.Accepted = true;
            }

            return acceptance.Accepted;
        }

        /// <summary>
        /// Deletes one record for the organization; FirstOrDefault means only the first match is
        /// removed if there are several.
        /// </summary>
        public void ClearAcceptance(int itemId)
        {
            using (var db = CreateDbContext())
            {
                var acceptance =
                   db.CloudAgreementAcceptances.FirstOrDefault(a => a.OrganizationId == itemId);

                if (acceptance != null)
                {
                    db.CloudAgreementAcceptances.Remove(acceptance);
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Mails the acceptance letter for an organization, linking to the form for its pending
        /// record. The owner's "MSCloudAgreementLetter" template fills subject and body, and an
        /// explicit email replaces the owner's address.
        /// </summary>
        public void SendMSCloudAgreementMessage(int itemId, string webPortalUrl, string email = null)
        {
            _taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "SendCloudAgreementAcceptance");
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId, false);
                var customer = _packageController.Value.GetPackageOwner(organization.PackageId);

                // Returns the existing pending record or creates one with Accepted false, so the
                // link always points at an unaccepted record.
                var acceptance = GetOrCreateCloudAgreementAcceptance(organization.Id);


                var template = _userController.Value.GetMailTemplate(customer.UserId,
                    "MSCloudAgreementLetter");

                var from = template.From;
                var cc = template.CC;

                var subject = template.Subject;
                var priority = template.Priority;
                // The owner's HtmlMail flag picks the HTML or text body, and the same flag is
                // passed to SendMessage so the format matches.
                var body = customer.HtmlMail ? template.HtmlBody : template.TextBody;

                // webPortalUrl is joined as given; UrlEncode escapes characters in the Id that are
                // reserved in a query string, so the form receives the Id unchanged.
                var acceptanceUrl = webPortalUrl + "/api/CloudAgreement?id=" + WebUtility.UrlEncode(acceptance.Id);
                var msCloudAgreementLetter = new CloudAgreementLetter()
                {
                    User = customer,
                    Customer = customer.CompanyName,
                    Organization = organization,
                    AcceptanceFormUrl = acceptanceUrl
                };

                // A new context is used because the one inside GetOrCreateCloudAgreementAcceptance
                // is already disposed. The stored URL later becomes AcceptanceFormUrl in the
                // accepted letter.
                using (var db = CreateDbContext())
                {
                    var acceptanceToEdit = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == acceptance.Id);
                    if (acceptanceToEdit != null)
                    {
                        acceptanceToEdit.AgreementUrl = acceptanceUrl;
                        db.SaveChanges();
                    }
                }

                var templateHashtable = msCloudAgreementLetter.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                // Provider title and logo entries are added after the letter's own values, so
                // templates can refer to them.
                templateHashtable.AddProviderTitle(customer.Id);
                templateHashtable.AddLogoUrl(customer.Id);
                subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
                body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

                // Only a null email falls back to the owner's address; an empty string is used as
                // the recipient.
                var to = email ?? customer.Email;
                _taskManager.Value.WriteParameter("to", to);
                _taskManager.Value.WriteParameter("subject", subject);

                _mailHelper.Value.SendMessage(from, to, cc, subject, body,
                    _userController.Value.GetUserGlobalMailCSSSettings(customer.UserId), priority, customer.HtmlMail,
                    null, null);
            }
            catch (Exception err)
            {
                _taskManager.Value.WriteError(err);
                throw;
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Mails one report letter listing the given organizations with their package owners, using
        /// the "MSCloudAgreementReportLetter" template of the report's user. No task is started
        /// here.
        /// </summary>
        public void SendMSCloudAgreementReport(UserInfo user, int[] itemIds, string email)
        {
            var template =
                _userController.Value.GetMailTemplate(user.UserId,
                    "MSCloudAgreementReportLetter");

            var from = template.From;
            var cc = template.CC;

            var subject = template.Subject;
            var priority = template.Priority;
            var body = user.HtmlMail ? template.HtmlBody : template.TextBody;

            var templateParameters = new CloudAgreementAcceptanceReportLetter()
            {
                OrganizationsNumber = itemIds.Length,
                Organizations = itemIds.Select((int itemId) =>
                {
                    var organization = _organizationController.Value.GetOrganization(itemId, false);
                    var customer = _packageController.Value.GetPackageOwner(organization.PackageId);
                    return new OrganizationAndCustomer() {Customer = customer, Organization = organization};
                }).ToArray()
            };

            var templateHashtable =
                templateParameters.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

            // Unlike SendMSCloudAgreementMessage, an empty email also falls back to the user's
            // address.
            var to = string.IsNullOrEmpty(email) ? user.Email : email;
            _taskManager.Value.WriteParameter("to", to);
            _taskManager.Value.WriteParameter("subject", subject);

            _mailHelper.Value.SendMessage(from, to, cc, subject, body,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail,
                null, null);
        }

        /// <summary>
        /// Mails the agreement PDF to the person who accepted, and optionally a copy to user 1.
        /// Both messages use the owner's "MSCloudAgreementAcceptedLetter" template filled from the
        /// saved acceptance.
        /// </summary>
        void SendMSCloudAgreementAcceptanceMessages(UserInfo customer, Organization organization, CloudAgreementAcceptance acceptance)
        {
            if (acceptance == null)
            {
                return;
            }

            // No forgery id is passed, so this read never counts toward the display limit.
            var pdf = GetCloudAgreementPdf(customer.UserId);

            var template = _userController.Value.GetMailTemplate(customer.UserId,
                "MSCloudAgreementAcceptedLetter");

            var from = template.From;
            var cc = template.CC;

            var subject = template.Subject;
            var priority = template.Priority;
            var htmlMail = customer.HtmlMail;
            var body = htmlMail ? template.HtmlBody : template.TextBody;

            var templateParameters = new CloudAgreementAcceptanceLetter()
            {
                User = customer,
                Customer = customer.CompanyName,
                Organization = organization,
                AcceptanceFormUrl = acceptance.AgreementUrl,
                Ip = acceptance.Ip,
                DateAgreed = acceptance.DateAgreed,
                DateAgreedUtc = acceptance.DateAgreedUtc,
                FirstName = acceptance.FirstName,
                LastName = acceptance.LastName,
                Email = acceptance.Email,
                Phone = acceptance.Phone
            };

            var templateHashtable =
                templateParameters.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            templateHashtable.AddProviderTitle(customer.Id);
            templateHashtable.AddLogoUrl(customer.Id);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);

            // The recipient is the email entered on the form, not the package owner's address.
            _taskManager.Value.WriteParameter("to", acceptance.Email);
            _taskManager.Value.WriteParameter("subject", subject);
            // The attachment reads the PDF through a MemoryStream over the byte array, under a
            // fixed file name and the "application/pdf" content type.
            MemoryStream ms = new MemoryStream(pdf);
            var fileName = "MSCloudAgreement.pdf";
            var attachment = new Attachment(ms, fileName, "application/pdf");
            List<Attachment> attachments = new List<Attachment>() {attachment};
            _mailHelper.Value.SendMessage(from, acceptance.Email, cc, subject, body,
                _userController.Value.GetUserGlobalMailCSSSettings(customer.UserId), priority, htmlMail,
                attachments.ToArray(), template.AipLabelId);


            // The copy is sent only when "SendAcceptanceToAdmin" is exactly "1" after trimming; a
            // null or any other value skips it.
            var sendAcceptanceToAdmin =  _userController.Value.GetUserSettings(customer.UserId, "CloudAgreementPolicy")[
               "SendAcceptanceToAdmin"];
            if (sendAcceptanceToAdmin != null && sendAcceptanceToAdmin.Trim() == "1")
            {
                var admin = _userController.Value.GetUser(1);
                // The copy gets its own stream and attachment over the same bytes instead of
                // reusing the first, whose stream may already be read to its end.
                attachment = new Attachment(new MemoryStream(pdf), fileName, "application/pdf");
                attachments = new List<Attachment>() { attachment };
                _taskManager.Value.WriteParameter("to", admin.Email);
                // The copy keeps the signer's subject, body and the customer's CSS and HTML
                // settings; only the recipient changes.
                _mailHelper.Value.SendMessage(from, admin.Email, cc, subject, body,
                    _userController.Value.GetUserGlobalMailCSSSettings(customer.UserId), priority, customer.HtmlMail,
                    attachments.ToArray(), template.AipLabelId);
            }
            
            
        }
    }
}
