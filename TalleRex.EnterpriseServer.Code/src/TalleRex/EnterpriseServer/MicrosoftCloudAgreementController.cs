/*
 * Keeps one record per organization of its Microsoft Cloud Agreement acceptance in the
 * CloudAgreementAcceptances table, and keeps that record in step with the agreements the Microsoft
 * Online Services provider reports for the organization's tenant. A send step creates a pending
 * row keyed by a random string and mails the customer a link carrying that key.
 * GetMSCloudAgreementForm and AcceptCloudAgreement look the row up by the same key to render the
 * form and record consent. Consent is pushed to the provider and confirmed by mail with the
 * agreement PDF attached. Other methods read, restore, reset or delete an organization's row, or
 * list organizations whose tenant has no agreement. Each database operation opens its own
 * EnterpriseServerContext, and the task-wrapped methods log an error before rethrowing it.
 */
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Scheduler;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.VersionProvider;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Holds no fields of its own, so all state lives in the database rows, the user settings and
    /// the provider reached through the other controllers.
    /// </summary>
    public class MicrosoftCloudAgreementController : Singleton<MicrosoftCloudAgreementController>
    {
        /// <summary>
        /// Get Microsoft Cloud Agreement page with user specific information.
        /// </summary>
        /// <param name="acceptanceId">Encrypted organization Id</param>
        /// <returns>HTML page content</returns>
        public byte[] GetMSCloudAgreementForm(string acceptanceId)
        {
            // The row is loaded and saved through this one context, so edits made to it by
            // GetAcceptanceWithAllData are tracked here too.
            using (var db = new EnterpriseServerContext())
            {
                // May overwrite the row's contact fields and date with the tenant's newest
                // provider agreement before the form is built.
                var acceptance = GetAcceptanceWithAllData(acceptanceId, db);

                if (acceptance == null)
                {
                    // An unknown key yields an empty document rather than an exception, so the
                    // caller gets zero bytes.
                    return new byte[0];
                }

                //! Antiforgery key should be used only on request of document, hence nullify ut in response
                acceptance.AntiForgeryKey = null;
                // Because the row was loaded through this context, this save stores both the
                // cleared key and any fields refreshed from the provider.
                db.SaveChanges();

                // The customer is the owner of the organization's package; that customer's
                // settings supply the form text.
                var org = OrganizationController.GetOrganization(acceptance.OrganizationId);
                var customer = PackageController.GetPackageOwner(org.PackageId);

                // The form text comes from the AgreementMessage entry of the customer's
                // CloudAgreementPolicy settings.
                var generator = new MSCloudAgreementFormGenerator(customer, acceptance, UserController.GetUserSettings(customer.UserId, "CloudAgreementPolicy")["AgreementMessage"]);
                var document = generator.GenerateDocument();
                return document;
            }
        }

        /// <summary>
        /// Returns the stored row for the organization whatever its Accepted state. Otherwise it
        /// builds an unsaved object from the provider's newest agreement with its Id left unset,
        /// which CheckCustomerAgreementsExistanse uses to tell the two cases apart. A tenant with
        /// no agreements still gets an object, with all fields null, while missing settings or
        /// tenant give null.
        /// </summary>
        public CloudAgreementAcceptance GetCloudAgreementAcceptanceForOrganization(int itemId)
        {
            using (var db = new EnterpriseServerContext())
            {
                var acceptance = db.CloudAgreementAcceptances.FirstOrDefault(a => a.OrganizationId == itemId);

                if (acceptance != null)
                {
                    return acceptance;
                }

                // Only the package id is used from the organization, to find which online services
                // instance serves it.
                var org = OrganizationController.GetOrganization(itemId);

                var organizationSettings = OrganizationController.GetOrganizationO365Settings(itemId);
                if (organizationSettings is null)
                {
                    return null;
                }
                // GetMosServiceId maps the package to its service id, and that service is the
                // provider queried for the tenant's agreements.
                var service = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId), 0);
                if (organizationSettings.TenantId.HasValue)
                {
                    // Sorting by DateAgreedUtc descending and taking the first picks the newest
                    // agreement; the ?. operators keep an empty list from throwing.
                    var agreement = service.GetCustomerAgreements(organizationSettings.TenantId.Value.ToString("D")).OrderByDescending(a => a.DateAgreedUtc).FirstOrDefault();
                    return new CloudAgreementAcceptance()
                    {
                        FirstName = agreement?.Contact.FirstName,
                        LastName = agreement?.Contact.LastName,
                        Email = agreement?.Contact.Email,
                        Phone = agreement?.Contact.PhoneNumber,
                        DateAgreedUtc = agreement?.DateAgreedUtc
                    };
                }

                return null;
            }
        }

        /// <summary>
        /// Makes the database show the organization as accepted when the provider holds an
        /// agreement for its tenant. An existing accepted row is left as is. A pending row is kept
        /// when the provider has no agreement. A pending row is replaced when the provider has one.
        /// </summary>
        public void RestoreAgreementAcceptanceInDatabase(int itemId)
        {
            using (var db = new EnterpriseServerContext())
            {
                var acceptance = db.CloudAgreementAcceptances.FirstOrDefault(a => a.OrganizationId == itemId);

                // An accepted row wins over anything the provider reports, so no provider call is
                // made.
                if (acceptance != null && acceptance.Accepted)
                {
                    return;
                }

                var org = OrganizationController.GetOrganization(itemId);

                var organizationSettings = OrganizationController.GetOrganizationO365Settings(itemId);
                var service = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId), 0);
                if (organizationSettings.TenantId.HasValue)
                {
                    var agreement = service.GetCustomerAgreements(organizationSettings.TenantId.Value.ToString("D")).OrderByDescending(a => a.DateAgreedUtc).FirstOrDefault();
                    // With no provider agreement, a pending row stays pending and keeps its key.
                    if (agreement == null && acceptance != null)
                    {
                        return;
                    }

                    if (agreement != null && acceptance != null)
                    {
                        // Removing the pending row and inserting a new one gives the organization
                        // a new Id, so a link mailed with the old key no longer finds a row.
                        db.CloudAgreementAcceptances.Remove(acceptance);
                        db.SaveChanges();
                    }

                    // The new row is marked accepted and takes its contact details and date from
                    // the newest provider agreement.
                    var newAcceptance = new CloudAgreementAcceptance()
                    {
                        Id = GetEncryptedRandomKey(),
                        FirstName = agreement?.Contact.FirstName,
                        LastName = agreement?.Contact.LastName,
                        Email = agreement?.Contact.Email,
                        Phone = agreement?.Contact.PhoneNumber,
                        DateAgreedUtc = agreement?.DateAgreedUtc,
                        OrganizationId = itemId,
                        Accepted = true
                    };

                    db.CloudAgreementAcceptances.Add(newAcceptance);
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Loads the row by key and, unless it is already both accepted and dated, refreshes its
        /// contact fields and date from the provider. SingleOrDefault throws if two rows share the
        /// key. Example: a row with Accepted true and no date gets the newest agreement's contact
        /// and date, and later calls skip the refresh. Accepted itself is never changed here.
        /// </summary>
        private static CloudAgreementAcceptance GetAcceptanceWithAllData(string acceptanceId, EnterpriseServerContext db)
        {
            var acceptance = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == acceptanceId);

            if (acceptance != null && !(acceptance.Accepted && acceptance.DateAgreedUtc.HasValue))
            {
                var org = OrganizationController.GetOrganization(acceptance.OrganizationId);
                var organizationSettings = OrganizationController.GetOrganizationO365Settings(acceptance.OrganizationId);
                var service = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId), 0);
                // The existence check only runs when the tenant id is present, because of the
                // short-circuit &&.
                var hasAgreements = organizationSettings.TenantId.HasValue
                    && service.CheckCustomerAgreementsExistanse(organizationSettings.TenantId.Value.ToString("D"));
                // Either an accepted row or a tenant that already has agreements triggers the
                // refresh; a pending row for a tenant without agreements is returned untouched.
                if (acceptance.Accepted || hasAgreements)
                {
                    if (organizationSettings.TenantId.HasValue)
                    {
                        var agreement = service.GetCustomerAgreements(organizationSettings.TenantId.Value.ToString("D"))
                            .OrderByDescending(a => a.DateAgreedUtc).FirstOrDefault();
                        // If the list comes back empty, these assignments clear the fields to null
                        // instead of leaving the old values.
                        acceptance.FirstName = agreement?.Contact.FirstName;
                        acceptance.LastName = agreement?.Contact.LastName;
                        acceptance.Email = agreement?.Contact.Email;
                        acceptance.Phone = agreement?.Contact.PhoneNumber;
                        acceptance.DateAgreedUtc = agreement?.DateAgreedUtc;
                    }
                }
            }

            return acceptance;
        }

        /// <summary>
        /// Builds the thank-you document shown after acceptance, from the customer's
        /// AgreementThankYou setting.
        /// </summary>
        private byte[] GetCloudAgreementAcceptedMessage(UserInfo customer)
        {
            // The ?? only replaces a null setting; an empty string is used as it is.
            var thanks = UserController.GetUserSettings(customer.UserId,
                                    "CloudAgreementPolicy")
                                ["AgreementThankYou"] ??
                       "Thank you for Microsoft Cloud Agreement Acceptance.";
            var generator = new MSCloudAgreementMessageGenerator(customer, thanks);
            var document = generator.GenerateDocument();
            return document;
        }

        /// <summary>
        /// Returns the agreement PDF bytes from user settings, or the embedded default. When a
        /// forgeryId is given, the display-limit check may return a notice document instead.
        /// </summary>
        public byte[] GetCloudAgreementPdf(int userId, string forgeryId = null)
        {
            // User id 0 is mapped to user 1, whose CloudAgreementPolicy settings are then read.
            if (userId == 0)
                userId = 1;

            // Display counting happens only when a forgeryId is passed; the internal mail path
            // calls without one and is never limited.
            if (!forgeryId.IsNullOrEmpty())
            {
                if (CheckAttackExistence(userId, forgeryId, out var errMessageIfAttack))
                {
                    return errMessageIfAttack;
                }
            }

            // AgreementPdfData holds the PDF as base64 text; an empty or missing value falls back
            // to the embedded resource.
            var pdfData = UserController.GetUserSettings(userId, "CloudAgreementPolicy")["AgreementPdfData"];
            if (string.IsNullOrEmpty(pdfData))
            {
                // The embedded template PDF is served when the user has no PDF configured.
                return Code.Common.OfflineDocuments.Templates.HtmlGeneratorTemplate.GetResourceContentInByte("TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates.MSCloudAgreement.pdf");
            }

            // otherwise return arr from settings!
            return Convert.FromBase64String(pdfData);
        }

        /// <summary>
        /// Counts how many times the row's PDF was shown and how many seconds have passed in total,
        /// and reports true with a notice PDF when the count reaches the limit inside the time
        /// window. An unknown forgeryId throws ApplicationException. Non-numeric limit settings
        /// make int.Parse throw FormatException.
        /// </summary>
        private static bool CheckAttackExistence(int userId, string forgeryId, out byte[] generateDocument)
        {
            using (var db = new EnterpriseServerContext())
            {
                var acceptance = (db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == forgeryId)) ?? throw new ApplicationException("There is now Acceptions with Id " + forgeryId);
                // LimitOfShowCloudAgreement is the maximum display count, and
                // LimitOfShowTimeCloudAgreement is the window length in seconds.
                var quantityLimit = UserController.GetUserSettings(userId,
                    "CloudAgreementPolicy")[
                    "LimitOfShowCloudAgreement"];
                var periodLimit = UserController.GetUserSettings(userId,
                    "CloudAgreementPolicy")[
                    "LimitOfShowTimeCloudAgreement"];
                // Counting only happens when both limits are configured; otherwise the row is not
                // touched and false is returned.
                if (!quantityLimit.IsNullOrEmpty() && !periodLimit.IsNullOrEmpty())
                {
                    acceptance.QuantityOfAgreementDisplay++;
                    // Adds the whole seconds since the last display; the cast truncates, so 99.8
                    // seconds counts as 99.
                    acceptance.PeriodOfDisplayingInSec +=
                        (int) DateTime.Now.ToUniversalTime().Subtract(acceptance.LastDispayTime).TotalSeconds;
                    // The last display time is updated before the check, so a blocked request also
                    // restarts the interval.
                    acceptance.LastDispayTime = DateTime.Now.ToUniversalTime();
                    // The total must not be negative to count as inside the window; a display
                    // whose elapsed time rounds down to zero still counts.
                    if (acceptance.PeriodOfDisplayingInSec >= 0 && acceptance.PeriodOfDisplayingInSec <=
                        int.Parse(periodLimit))
                    {
                        // Example: limits 3 and 600, with a stored count 2, period 300 and last
                        // display 100 seconds ago. This gives count 3 and period 400, so the
                        // notice is returned. Had the last display been 400 seconds ago, the
                        // period would reach 700, and both counters would reset to zero while the
                        // PDF is served.
                        if (acceptance.QuantityOfAgreementDisplay >= int.Parse(quantityLimit))
                        {
                            // Saved before returning so that the blocked display still counts.
                            db.SaveChanges();
                            var generator = new InfoMessagePdfGenerator("Limit of show Cloud Agreement per Time period is exceeded!");
                            generateDocument = generator.GenerateDocument();
                            return true;
                        }
                    }
                    else
                    {
                        // Leaving the window resets both counters, so the next request starts a
                        // new window.
                        acceptance.QuantityOfAgreementDisplay = 0;
                        acceptance.PeriodOfDisplayingInSec = 0;
                    }

                    db.SaveChanges();
                }
            }

            // When not blocked, the out value is an empty array and the caller ignores it.
            generateDocument = new byte[0];
            return false;
        }

        /// <summary>
        /// Method is used when user confirm 
        /// </summary>
        /// <param name="acceptance">acceptance object to accept</param>
        public byte[] AcceptCloudAgreement(CloudAgreementAcceptance acceptance)
        {
            // CompleteTask in finally closes the task on every path, including the early returns.
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "AcceptCloudAgreement");

            try
            {
                // A submission not marked accepted just re-renders the form for the same key,
                // which also clears the row's AntiForgeryKey.
                if (!acceptance.Accepted)
                {
                    return GetMSCloudAgreementForm(acceptance.Id);
                }

                using (var db = new EnterpriseServerContext())
                {
                    // Of the caller's object, only the key, the Accepted flag, the contact fields
                    // and Ip are used; the stored row is what gets updated.
                    var agreement = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == acceptance.Id);

                    if (agreement == null)
                    {
                        return new byte[0];
                    }

                    var organization = OrganizationController.GetOrganization(agreement.OrganizationId);
                    var customer = PackageController.GetPackageOwner(organization.PackageId);

                    // A second acceptance of an already accepted row only shows the thank-you
                    // document, with no provider call and no mail.
                    if (agreement.Accepted)
                    {
                        return GetCloudAgreementAcceptedMessage(customer);
                    }

                    // The timestamp is set first so the provider and the database receive the same
                    // value.
                    agreement.DateAgreedUtc = DateTime.UtcNow;
                    // The provider is called before SaveChanges, so if it throws, the logged
                    // exception propagates and none of the row changes are stored.
                    CreateMSCloudAgreementAcceptance(agreement.OrganizationId, acceptance.FirstName, acceptance.LastName, acceptance.Email, acceptance.Phone, agreement.DateAgreedUtc.Value);

                    // Always true at this point, since unaccepted submissions returned earlier.
                    agreement.Accepted = acceptance.Accepted;
                    agreement.FirstName = acceptance.FirstName;
                    agreement.LastName = acceptance.LastName;
                    agreement.Ip = acceptance.Ip;
                    agreement.Email = acceptance.Email;
                    agreement.Phone = acceptance.Phone;
                    db.SaveChanges();

                    TaskManager.WriteParameter("FirstName", acceptance.FirstName);
                    TaskManager.WriteParameter("LastName", acceptance.LastName);
                    TaskManager.WriteParameter("Ip", acceptance.Ip);
                    TaskManager.WriteParameter("Email", acceptance.Email);
                    TaskManager.WriteParameter("Phone", acceptance.Phone);

                    // sending acceptance message to customer and administrator if needed.
                    SendMSCloudAgreementAcceptanceMessages(customer, organization, agreement);

                    return GetCloudAgreementAcceptedMessage(customer);
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Marks the organization's row as not accepted while keeping its key, contact data and
        /// date, so its mailed link works again. SingleOrDefault throws when the organization has
        /// more than one row.
        /// </summary>
        public void ResetCloudAgreementAcceptance(int itemId)
        {
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ResetCloudAgreementAcceptance");

            try
            {
                using (var db = new EnterpriseServerContext())
                {
                    var agreement = db.CloudAgreementAcceptances.SingleOrDefault(a => a.OrganizationId == itemId);
                    if (agreement == null)
                    {
                        return;
                    }

                    agreement.Accepted = false;

                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Creates Cloud Agreement Acceptance stub if it does not exist. Used in SendCloudAgreement scheduled task.
        /// </summary>
        /// <param name="organizationItemId">Organization Item Id</param>
        /// <param name="accepted">Whether agreement is accepted</param>
        /// <param name="firstName">First name</param>
        /// <param name="lastName">Last name</param>
        /// <param name="email">Email</param>
        /// <param name="phone">Phone</param>
        /// <param name="dateAgreedUtc">Date the agreement was signed</param>
        private CloudAgreementAcceptance GetOrCreateCloudAgreementAcceptance(int organizationItemId, bool accepted = false,
                                            string firstName = null, string lastName = null, string email = null, string phone = null,
                                            DateTime? dateAgreedUtc = null)
        {
            // Returns any pending row for the organization, ignoring the passed values. Otherwise
            // it inserts a new row with a fresh key. An organization whose rows are all accepted
            // gets an additional row, so several rows per organization can exist.
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CreateCloudAgreementAcceptance");

            try
            {
                // DateTime.MinValue is treated as no date and stored as null.
                if (dateAgreedUtc.HasValue && dateAgreedUtc.Value == DateTime.MinValue)
                {
                    dateAgreedUtc = null;
                }

                using (var db = new EnterpriseServerContext())
                {
                    var acceptance = db.CloudAgreementAcceptances.FirstOrDefault(a => a.OrganizationId == organizationItemId && !a.Accepted);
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
                        DateAgreedUtc = dateAgreedUtc,
                    };

                    // On a failed insert, the inner catch records every field value in the task
                    // log and rethrows; the outer catch then logs the error as well.
                    try
                    {
                        db.CloudAgreementAcceptances.Add(acceptance);
                        db.SaveChanges();
                    }
                    catch (Exception)
                    {
                        TaskManager.WriteParameter("acceptance.Id", acceptance.Id);
                        TaskManager.WriteParameter("acceptance.OrganizationId", acceptance.OrganizationId);
                        TaskManager.WriteParameter("acceptance.Accepted", acceptance.Accepted);
                        TaskManager.WriteParameter("acceptance.FirstName", acceptance.FirstName);
                        TaskManager.WriteParameter("acceptance.LastName", acceptance.LastName);
                        TaskManager.WriteParameter("acceptance.Email", acceptance.Email);
                        TaskManager.WriteParameter("acceptance.Phone", acceptance.Phone);
                        TaskManager.WriteParameter("acceptance.DateAgreed", $"{acceptance.DateAgreedUtc:O}");
                        throw;
                    }

                    return acceptance;
                }
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// The key string from GenerateAes256BitKey is returned unchanged and serves as the row Id
        /// and the link parameter.
        /// </summary>
        private string GetEncryptedRandomKey()
        {
            var keyString = MosProviderHelper.GenerateAes256BitKey();
            return keyString;
        }

        /// <summary>
        /// Creates MS Cloud Agreement Acceptance by sending acceptance data to the online services provider.
        /// </summary>
        /// <param name="itemId">Organization Item Id</param>
        /// <param name="firstName">First name</param>
        /// <param name="lastName">Last name</param>
        /// <param name="email">Email</param>
        /// <param name="phoneNumber">Phone number</param>
        /// <param name="dateAgreedUtc">Date the agreement was signed</param>
        private void CreateMSCloudAgreementAcceptance(int itemId, string firstName, string lastName, string email, string phoneNumber, DateTime dateAgreedUtc)
        {
            // Sends the acceptance to the provider for the organization's tenant. Failures,
            // including an organization that is not found, are logged and rethrown, so
            // AcceptCloudAgreement stops before saving.
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES",
                "CreateMSCloudAgreement");

            try
            {
                // The organization is read as a ServiceProviderItem, which supplies the PackageId
                // used to pick the service.
                var org = (ServiceProviderItem)OrganizationController.GetOrganization(itemId);
                if (org == null)
                    throw new NullReferenceException("Organization not found");

                var organizationSettings = OrganizationController.GetOrganizationO365Settings(itemId);

                var service = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(MicrosoftOnlineServicesController.GetMosServiceId(org.PackageId), 0);
                service.CreateCustomerAgreement(organizationSettings.TenantId.ToString(), firstName, lastName, email, phoneNumber, dateAgreedUtc);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Walks the packages returned for packageId and collects the Exchange organizations whose
        /// tenant has no provider agreement. As a side effect it restores accepted rows for
        /// organizations whose tenant does have one. Packages without an online services instance,
        /// and organizations without O365 settings or tenant id, are left out of the result.
        /// </summary>
        public int[] GetOrganizationsWithoutCloudAgreementAcceptance(int packageId)
        {
            var orgsWithoutMsCloudAgreementInAdministratorId = new List<int>();
            var services = PackageController.GetPackagePackages(PackageController.GetPackage(packageId).PackageId, true);

            foreach (var service in services)
            {
                var mosServiceId = MicrosoftOnlineServicesController.GetMosServiceId(service.PackageId);
                // A service id of zero or less means the package has no online services instance,
                // so it is skipped.
                if (mosServiceId <= 0)
                {
                    continue;
                }

                //! Warning! This can slow down web interface and speed up Task scheduler
                //! So use scheduler with this function
                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(mosServiceId, 0);
                var organizations =
                    ExchangeServerController.GetExchangeOrganizations(service.PackageId, true);
                foreach (var organization in organizations)
                {
                    var organizationSettings = OrganizationController.GetOrganizationO365Settings(organization.Id);
                    if (organizationSettings is null)
                        continue; //! Billing related issue

                    if (!organizationSettings.TenantId.HasValue)
                        continue; //! Won't be affected

                    // One provider call per organization, which is why the existing note steers
                    // this method to the scheduler.
                    if (!mos.CheckCustomerAgreementsExistanse(organizationSettings.TenantId.Value.ToString("D")))
                    {
                        orgsWithoutMsCloudAgreementInAdministratorId.Add(organization.Id);
                    }
                    else
                    {
                        //if organization has aggrement accept if from the administrator site
                        RestoreAgreementAcceptanceInDatabase(organization.Id);
                    }
                }
            }

            // Ids of organizations whose tenant has no agreement at the provider.
            return orgsWithoutMsCloudAgreementInAdministratorId.ToArray();
        }

        /// <summary>
        /// Reports whether the organization counts as accepted. A stored row answers with its
        /// Accepted flag. With no row, a dated provider agreement causes an accepted row to be
        /// stored and true returned. A tenant with no agreements gives a null date and false.
        /// Missing settings or tenant also give false.
        /// </summary>
        public bool CheckCustomerAgreementsExistanse(int itemId)
        {
            var acceptance = GetCloudAgreementAcceptanceForOrganization(itemId);

            if (acceptance == null)
                return false;

            // An unset Id marks the object built from the provider rather than read from the
            // database.
            if (acceptance.DateAgreedUtc.HasValue && string.IsNullOrEmpty(acceptance.Id))
            {
                // No row exists in this branch, so this inserts a new accepted row with the
                // provider's contact data and date.
                GetOrCreateCloudAgreementAcceptance(itemId, true, acceptance.FirstName, acceptance.LastName, acceptance.Email,
                    acceptance.Phone, acceptance.DateAgreedUtc);

                // Only the returned in-memory object is updated here, so that the result is true.
                acceptance.Accepted = true;
            }

            return acceptance.Accepted;
        }

        /// <summary>
        /// Deletes only the first row found for the organization; other rows for it remain.
        /// </summary>
        public void ClearAcceptance(int itemId)
        {
            using (var db = new EnterpriseServerContext())
            {
                var acceptance = db.CloudAgreementAcceptances.FirstOrDefault(a => a.OrganizationId == itemId);
                if (acceptance != null)
                {
                    db.CloudAgreementAcceptances.Remove(acceptance);
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Used by Scheduled Task to process sending MSCloudAgreement to sespective organizations.
        /// </summary>
        /// <param name="email">User to send letter if the same as user is null, null if letters need to be sent to user.</param>
        public void SendMSCloudAgreementMessage(int itemId, string webPortalUrl, string email = null)
        {
            // Gets or creates the pending row, mails its link to the customer or to the given
            // address, and stores the link on the row. Reusing an existing pending row means
            // repeated sends carry the same key.
            TaskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SendCloudAgreementAcceptance");
            try
            {
				var org = OrganizationController.GetOrganization(itemId, false);

				var customer = PackageController.GetPackageOwner(org.PackageId);

                //create stub
                var acceptance = GetOrCreateCloudAgreementAcceptance((org as ServiceProviderItem).Id);

                // The MSCloudAgreementLetter template comes from the customer's mail settings;
                // HtmlMail selects its HTML or text body.
                var msLetter = UserController.GetMailTemplate(customer.UserId, "MSCloudAgreementLetter");

                var from = msLetter.From;
                var bcc = msLetter.CC;
                var subject = msLetter.Subject;
                var priority = msLetter.Priority;
                var body = !customer.HtmlMail ? msLetter.TextBody : msLetter.HtmlBody;

                // The key is URL-encoded so it stays intact as a query value.
                var url = $"{webPortalUrl}/api/CloudAgreement?id={WebUtility.UrlEncode(acceptance.Id)}";

                var model = new MailTemplate.Models.CloudAgreementLetter()
                {
                    User = customer,
                    Customer = customer.CompanyName,
                    Organization = org,
                    AcceptanceFormUrl = url,
                };

                using (var db = new EnterpriseServerContext())
                {
                    // The row is read again in a new context because the stub came from a context
                    // that was already disposed.
                    var acceptanceToUpdate = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == acceptance.Id);

                    if (acceptanceToUpdate != null)
                    {
                        acceptanceToUpdate.AgreementUrl = url;
                        db.SaveChanges();
                    }
                }

                // Template fields come from the model plus the provider title and logo for the
                // customer.
                var hashtable = model.GetTemplateHashtable<MailTemplate.Models.CloudAgreementLetter>();
                hashtable.AddProviderTitle(customer.Id);
                hashtable.AddLogoUrl(customer.Id);

                subject = PackageController.EvaluateTemplate(subject, hashtable);
                body = PackageController.EvaluateTemplate(body, hashtable);

                // Only a null email falls back to the customer's address; an empty string is used
                // as given.
                var to = email ?? customer.Email;

                TaskManager.WriteParameter("to", to);
                TaskManager.WriteParameter("subject", subject);

                MailHelper.SendMessage(from, to, bcc, subject, body, UserController.GetUserGlobalMailCSSSettings(customer.UserId), priority, customer.HtmlMail);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                throw;
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Mails one report to the user listing the given organizations and their owners. No
        /// provider title or logo is added here. An empty id array still sends a mail with
        /// OrganizationsNumber 0.
        /// </summary>
        public void SendMSCloudAgreementReport(UserInfo user, int[] itemIds, string email)
        {
            var msLetter = UserController.GetMailTemplate(user.UserId, "MSCloudAgreementReportLetter");

            var from = msLetter.From;
            var bcc = msLetter.CC;
            var subject = msLetter.Subject;
            var priority = msLetter.Priority;
            var body = !user.HtmlMail ? msLetter.TextBody : msLetter.HtmlBody;

            var model = new MailTemplate.Models.CloudAgreementAcceptanceReportLetter()
            {
                OrganizationsNumber = itemIds.Length,
                Organizations = itemIds.Select(itemId =>
                {
                    // Each id is resolved to its organization and package owner while the model is
                    // built; a missing organization makes this throw.
                    var organization = OrganizationController.GetOrganization(itemId, false);
                    var organizationOwner = PackageController.GetPackageOwner(organization.PackageId);
                    return new OrganizationAndCustomer()
                    {
                        Customer = organizationOwner,
                        Organization = organization
                    };
                }).ToArray()
            };

            var hashtable = model.GetTemplateHashtable<MailTemplate.Models.CloudAgreementAcceptanceReportLetter>();

            subject = PackageController.EvaluateTemplate(subject, hashtable);
            body = PackageController.EvaluateTemplate(body, hashtable);

            // Unlike the send method, both null and empty email fall back to the user's own
            // address.
            var to = string.IsNullOrEmpty(email) ? user.Email : email;

            TaskManager.WriteParameter("to", to);
            TaskManager.WriteParameter("subject", subject);

            MailHelper.SendMessage(from, to, bcc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail);
        }

        /// <summary>
        /// Sends Microsoft Cloud Agreement Acceptance Letter and Administrator message if required
        /// </summary>
        private void SendMSCloudAgreementAcceptanceMessages(UserInfo customer, Organization organization, CloudAgreementAcceptance acceptance)
        {
            // Mails the filled-in acceptance letter with the agreement PDF attached to the email
            // given on the form, and sends a copy to user 1 when SendAcceptanceToAdmin is set.
            if (acceptance == null)
            {
                return;
            }

            // Form attachment
            var pdf = GetCloudAgreementPdf(customer.UserId);

            // Send letter to user
            var msLetter = UserController.GetMailTemplate(customer.UserId, "MSCloudAgreementAcceptedLetter");

            var from = msLetter.From;
            var bcc = msLetter.CC;
            var subject = msLetter.Subject;
            var priority = msLetter.Priority;
            // The customer's HtmlMail preference picks the body and is reused for the admin copy.
            var isHtml = customer.HtmlMail;
            var body = isHtml ? msLetter.HtmlBody : msLetter.TextBody;

            var model = new MailTemplate.Models.CloudAgreementAcceptanceLetter()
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
                Phone = acceptance.Phone,
            };

            var hashtable = model.GetTemplateHashtable<MailTemplate.Models.CloudAgreementAcceptanceLetter>();
            hashtable.AddProviderTitle(customer.Id);
            hashtable.AddLogoUrl(customer.Id);

            subject = PackageController.EvaluateTemplate(subject, hashtable);
            body = PackageController.EvaluateTemplate(body, hashtable);

            TaskManager.WriteParameter("to", acceptance.Email);
            TaskManager.WriteParameter("subject", subject);

            var memoryStream = new MemoryStream(pdf);
            const string pdfFileName = "MSCloudAgreement.pdf";
            var attachment = new Attachment(memoryStream, pdfFileName, "application/pdf");

            var attachments = new List<Attachment>() { attachment };

            // The recipient is the acceptance's email, not the customer account's email.
            MailHelper.SendMessage(from, acceptance.Email, bcc, subject, body, UserController.GetUserGlobalMailCSSSettings(customer.UserId), priority, isHtml, attachments.ToArray(), msLetter.AipLabelId);

            // now send to administrator if asked

            var sendAcceptanceToAdmin = UserController.GetUserSettings(customer.UserId, "CloudAgreementPolicy")["SendAcceptanceToAdmin"];
            // Only the value 1 after trimming enables the copy; for example " 1 " qualifies but
            // "true" does not.
            if (sendAcceptanceToAdmin?.Trim() == "1")
            {
                // User 1 is taken as the administrator who receives the copy.
                var admin = UserController.GetUser(1);

                // A fresh stream over the same bytes gives the admin attachment its own readable
                // stream, separate from the one used for the first send.
                attachment = new Attachment(new MemoryStream(pdf), pdfFileName, "application/pdf");
                attachments = new List<Attachment>() { attachment };

                TaskManager.WriteParameter("to", admin.Email);

                // The admin receives the same subject and body already evaluated for the customer.
                MailHelper.SendMessage(from, admin.Email, bcc, subject, body, UserController.GetUserGlobalMailCSSSettings(customer.UserId), priority, customer.HtmlMail, attachments.ToArray(), msLetter.AipLabelId);
            }
        }
    }
}
