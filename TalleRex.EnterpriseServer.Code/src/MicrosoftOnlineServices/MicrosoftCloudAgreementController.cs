/*
 * Manages Microsoft cloud agreement acceptances for each organization and keeps rows in the
 * CloudAgreementAcceptances table in step with the agreements that the organization's tenant
 * reports through the Microsoft Online services proxy. A typical path starts in
 * SendMSCloudAgreementMessage, which gets or creates an unaccepted row keyed by a random key and
 * mails an expiring public link to it. The form and model readers resolve that link back to the
 * row. AcceptCloudAgreement or FinalizeEnhancedAttestation then records the agreement remotely,
 * marks the row accepted and mails the PDF. Batch readers walk a package's O365 organizations to
 * report missing or outdated acceptances, and they repair local rows from remote data along the
 * way. Database work goes through short-lived contexts created per call, and most public methods
 * run inside a task-manager task that logs errors before rethrowing.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using Microsoft.AspNetCore.Hosting;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Azure.Policies;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.PublicLinks;
using System.Security.Cryptography;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using NodaTime;
using TalleRex.Providers.MicrosoftOnline;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public class MicrosoftCloudAgreementController : IMicrosoftCloudAgreementController
{
    /// <summary>
    /// Dependencies wrapped in Defer are reached through .Value at each use rather than at
    /// construction.
    /// </summary>
    private readonly Defer<Common.IMailHelper> _mailHelper;
    private readonly IWebHostEnvironment _hostingEnvironment;
    private readonly SecurityContext _securityContext;
    private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServicesUtils;
    /// <summary>
    /// Supplies the agreement timestamps and the display-limit times.
    /// GetGeneralAccessTokenExpiration and the public link's CreatedDate read the system clock
    /// directly instead.
    /// </summary>
    private readonly IClock _clock;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IPublicLinksController> _publicLinksController;
    private readonly Defer<ISystemController> _systemController;
    /// <summary>
    /// Each method creates its own context from this factory and disposes it on return, so an
    /// entity loaded in one method is not tracked by another.
    /// </summary>
    private readonly IDbContextFactory _dbContextFactory;

    public MicrosoftCloudAgreementController(Defer<Users.IUserController> userController,
        Defer<HostedSolution.IOrganizationController> organizationController,
        Tasks.ITaskManager taskManager,
        Defer<IPackageController> packageController,
        IDbContextFactory dbContextFactory,
        Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
        Defer<Common.IMailHelper> mailHelper,
        IWebHostEnvironment hostingEnvironment,
        SecurityContext securityContext,
        Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServicesUtils,
        IClock clock,
        Defer<PublicLinks.IPublicLinksController> publicLinksController,
        Defer<System.ISystemController> systemController)
    {
        this._mailHelper = mailHelper;
        this._hostingEnvironment = hostingEnvironment;
        this._securityContext = securityContext;
        this._microsoftOnlineServicesUtils = microsoftOnlineServicesUtils;
        this._clock = clock;
        _userController = userController;
        _organizationController = organizationController;
        _packageController = packageController;
        _dbContextFactory = dbContextFactory;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
        _taskManager = taskManager;
        _publicLinksController = publicLinksController;
        _systemController = systemController;
    }

    /// <summary>
    /// Builds the agreement form PDF for an acceptance id, which may still be URL-encoded because
    /// it comes from a link. GetAcceptanceWithAllData decodes the id and merges in remote contact
    /// data. An unknown id yields an empty array rather than an exception. AcceptCloudAgreement
    /// also returns this form when the submitted acceptance is not marked accepted.
    /// </summary>
    public byte[] GetMSCloudAgreementForm(string acceptanceId)
    {
        using var db = _dbContextFactory.Create();
        var acceptance = GetAcceptanceWithAllData(acceptanceId, db);

        if (acceptance == null)
        {
            return [];
        }

        // In case when we use PdfGenerator we do not need antiForgeryKey
        acceptance.AntiForgeryKey = null;
        db.SaveChanges();

        // The agreement message comes from the policy of the package owner of the acceptance's
        // organization, so each customer's form can carry its own text; a null message is passed
        // to the generator unchanged.
        var organization = _organizationController.Value.GetOrganization(acceptance.OrganizationId);
        var customer = _packageController.Value.GetPackageOwner(organization.PackageId);
        var agreementMessage = _userController.Value.GetUserSettings(customer.UserId, UserSettings.CLOUD_AGREEMENT_POLICY)[
            UserSettings.CLOUD_AGREEMENT_POLICY_AGREEMENT_MESSAGE];

        MSCloudAgreementFormGenerator generator = new MSCloudAgreementFormGenerator(customer, acceptance, _userController,
            _organizationController, agreementMessage);

        return generator.GenerateDocument(_packageController);
    }

    /// <summary>
    /// Returns the data for the web acceptance page, or null when the id matches no row. It
    /// resolves the acceptance the same way as GetMSCloudAgreementForm and copies the fields of an
    /// MSCloudAgreementViewModel into the returned model, including AgreementPdfUrl, which that
    /// view model supplies.
    /// </summary>
    public CloudAgreementModel? GetMSCloudAgreementModel(string acceptanceId)
    {
        using var db = _dbContextFactory.Create();
        var acceptance = GetAcceptanceWithAllData(acceptanceId, db);
        if (acceptance == null)
        {
            return null;
        }

        // In case when we use PdfGenerator we do not need antiForgeryKey
        acceptance.AntiForgeryKey = null;
        db.SaveChanges();

        // HACK: It is done for preventing the System.InvalidOperationException: There is already an open DataReader
        // associated with this exception.
        var organization = _organizationController.Value.GetOrganization(acceptance.OrganizationId);
        var customer = _packageController.Value.GetPackageOwner(organization.PackageId);
        var agreementMessage = _userController.Value.GetUserSettings(customer.UserId, UserSettings.CLOUD_AGREEMENT_POLICY)[
            UserSettings.CLOUD_AGREEMENT_POLICY_AGREEMENT_MESSAGE];

        // AntiForgeryKey was cleared above, so the view model is constructed with a null key; a
        // missing agreement message becomes an empty string here.
        MSCloudAgreementViewModel model =new MSCloudAgreementViewModel(customer, acceptance.AntiForgeryKey)
        {
            AgreementMessage = agreementMessage ?? "",
            Acceptance = acceptance,
        };

        return new CloudAgreementModel
        {
            AgreementMessage = model.AgreementMessage,
            AntiForgeryKey = model.AntiForgeryKey,
            AgreementPdfUrl = model.AgreementPdfUrl,
            Acceptance = model.Acceptance,
        };
    }

    /// <summary>
    /// Resolves a public link code, as issued by GenerateCloudAgreementAccessTokenLink, to the page
    /// model. A code that yields no link returns null. The stored AcceptanceId is the URL-encoded
    /// form, which GetAcceptanceWithAllData decodes.
    /// </summary>
    public CloudAgreementModel? GetMSCloudAgreementModelByCode(string linkCode)
    {
        var link = _publicLinksController.Value.GetPublicLinkDataByLink<CloudAgreementData>(linkCode, null);

        if (link == null)
        {
            return null;
        }

        var acceptanceId = link.Data.AcceptanceId;
        return GetMSCloudAgreementModel(acceptanceId);
    }

    /// <summary>
    /// Returns the organization's current acceptance. When a local row exists it is used; otherwise
    /// the method builds a model from the tenant's newest remote agreement. That remote model sets
    /// no Id, which is how CheckCustomerAgreementsExistanse tells that the row still has to be
    /// created locally.
    /// </summary>
    public CloudAgreementAcceptance? GetCloudAgreementAcceptanceForOrganization(int itemId)
    {
        // From the perspective of indirect partners, it's not mandatory to accept and sign the cloud agreement.
        if (this.IsIndirectPartner())
        {
            return null;
        }

        using var db = _dbContextFactory.Create();

        // CloudAgreementAcceptanceSelection.Current chooses among the organization's rows, and a
        // row it returns is used as stored, with no remote lookup.
        var cloudAgreement = CloudAgreementAcceptanceSelection.Current(db.CloudAgreementAcceptances, itemId);
        if (cloudAgreement != null)
        {
            return cloudAgreement.ToCloudAgreementAcceptance();
        }

        var organization = _organizationController.Value.GetOrganization(itemId);
        var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        // The service proxy is resolved before the tenant check, so an organization without a
        // tenant id still goes through that lookup before returning null.
        var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId), itemId);

        if (!settings.TenantId.HasValue)
        {
            return null;
        }

        var agreements = mos.GetCustomerAgreements(settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture));
        // MaxBy picks the agreement with the latest DateAgreedUtc. With no agreements it yields
        // null, and the returned model then has every contact field and the date set to null; the
        // method itself does not return null in that case.
        var agreement = agreements.MaxBy(a => a.DateAgreedUtc);

        return new CloudAgreementAcceptance
        {
            FirstName = agreement?.Contact.FirstName,
            LastName = agreement?.Contact.LastName,
            Email = agreement?.Contact.Email,
            Phone = agreement?.Contact.PhoneNumber,
            DateAgreedUtc = agreement?.DateAgreedUtc,
        };
    }

    /// <summary>
    /// Recreates a local accepted row from the tenant's newest remote agreement when the
    /// organization has no accepted row. Traced cases: an accepted row already exists, the tenant
    /// id is missing, or there is no remote agreement while a local row exists; in each of these
    /// nothing changes. If there is a remote agreement and a local row, the local row is deleted
    /// and a new accepted one is added. If there is no local row at all, an accepted row is added,
    /// with null contact fields and a null date when no remote agreement exists either.
    /// </summary>
    public void RestoreAgreementAcceptanceInDatabase(int itemId)
    {
        using var db = _dbContextFactory.Create();

        // Any accepted row of the organization stops the restore, not just the one Current would
        // select.
        if (db.CloudAgreementAcceptances.Any(a => a.OrganizationId == itemId && a.Accepted))
        {
            return;
        }

        var cloudAgreement = CloudAgreementAcceptanceSelection.Current(db.CloudAgreementAcceptances, itemId);

        var organization = _organizationController.Value.GetOrganization(itemId);
        var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
        var mos = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(_microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId), itemId);

        if (settings.TenantId == null)
        {
            return;
        }

        var tenant = settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
        var agreements = mos.GetCustomerAgreements(tenant);
        var agreement = agreements.MaxBy(a => a.DateAgreedUtc);

        if (agreement == null && cloudAgreement != null)
        {
            return;
        }

        if (agreement != null && cloudAgreement != null)
        {
            db.CloudAgreementAcceptances.Remove(cloudAgreement);
            db.SaveChanges();
        }

        // A fresh random key is generated, so when an old row was removed above, links that
        // carried the old Id no longer find a row.
        var acceptance = new CloudAgreementAcceptancesEntity()
        {
            Id = GetEncryptedRandomKey(),
            FirstName = agreement?.Contact.FirstName,
            LastName = agreement?.Contact.LastName,
            Email = agreement?.Contact.Email,
            Phone = agreement?.Contact.PhoneNumber,
            DateAgreedUtc = agreement?.DateAgreedUtc,
            OrganizationId = itemId,
            Accepted = true,
        };

        db.CloudAgreementAcceptances.Add(acceptance);
        db.SaveChanges();
    }

    /// <summary>
    /// Returns the agreement PDF set in the user's cloud agreement policy, where it is stored as a
    /// Base64 string, or the embedded MSCloudAgreement.pdf resource when that setting is empty.
    /// When forgeryId is given it names an acceptance row, and CheckAttackExistence may return a
    /// warning PDF in place of the agreement once the display limit is reached.
    /// </summary>
    public byte[] GetCloudAgreementPdf(int userId, string? forgeryId = null)
    {
        // Use default user's settings if regular user isn't authenticated yet (a cloud link is used for it)
        if (userId == 0)
        {
            userId = 1;
        }

        byte[] generateDocument;

        // The display counter is checked only for calls that pass a forgeryId.
        // SendMSCloudAgreementAcceptanceMessages calls without one, so attaching the PDF to mail
        // never counts as a display.
        if (!forgeryId.IsNullOrEmpty() && this.CheckAttackExistence(userId, forgeryId, out generateDocument))
        {
            return generateDocument;
        }

        var agreementDocumentPath = _userController.Value.GetUserSettings(userId, UserSettings.CLOUD_AGREEMENT_POLICY)[UserSettings.CLOUD_AGREEMENT_POLICY_AGREEMENT_PDF];
        if (string.IsNullOrEmpty(agreementDocumentPath))
        {
            return HtmlGeneratorTemplate.GetResourceContentInByte("TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates.MSCloudAgreement.pdf");
        }

        // A setting that is not valid Base64 makes Convert.FromBase64String throw FormatException.
        return Convert.FromBase64String(agreementDocumentPath);
    }

    /// <summary>
    /// This version of AcceptCloudAgreement does not uses AgreementForm PDF.
    /// In this version only acceptance status in database is updated.
    /// PDF generation is moved to GetMSCloudAgreementForm method.
    /// </summary>
    /// <param name="acceptance"></param>
    /// <returns>Returns either MSCloudAcceptance html page or MSCloudAcceptance pdf</returns>
    public byte[] AcceptCloudAgreement(CloudAgreementAcceptance acceptance)
    {
        // Order matters here: the agreement is created remotely before the row is updated and
        // saved, so an exception from CreateMsCloudAgreementAcceptance leaves the stored row
        // unaccepted. An error saying a partner-confirmed agreement already exists is swallowed
        // there, so acceptance still proceeds. An unaccepted submission returns the form PDF, an
        // unknown id returns an empty array, and a row that is already accepted returns the
        // thank-you document without contacting the tenant again.
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "AcceptCloudAgreement"))
        {
            try
            {
                using var db = _dbContextFactory.Create();

                if (!acceptance.Accepted)
                {
                    return this.GetMSCloudAgreementForm(acceptance.Id);
                }

                // The form branch above hands the id to GetMSCloudAgreementForm, which URL-decodes
                // it, whereas this lookup matches acceptance.Id exactly.
                var cloudAgreement = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == acceptance.Id);
                if (cloudAgreement == null)
                {
                    return [];
                }

                var currentOrganization = _organizationController.Value.GetOrganization(cloudAgreement.OrganizationId);
                var customer = _packageController.Value.GetPackageOwner(currentOrganization.PackageId);

                if (cloudAgreement.Accepted)
                {
                    return GetCloudAgreementAcceptedMessage(customer);
                }

                // The timestamp is set on the tracked entity first so that the same value is sent
                // to the tenant and later saved with the row.
                cloudAgreement.DateAgreedUtc = _clock.GetCurrentInstant().ToDateTimeUtc();
                this.CreateMsCloudAgreementAcceptance(cloudAgreement.OrganizationId, acceptance.FirstName, acceptance.LastName,
                    acceptance.Email, acceptance.Phone, cloudAgreement.DateAgreedUtc.Value);

                cloudAgreement.Accepted = acceptance.Accepted;
                cloudAgreement.FirstName = acceptance.FirstName;
                cloudAgreement.LastName = acceptance.LastName;
                cloudAgreement.Ip = acceptance.Ip;
                cloudAgreement.Email = acceptance.Email;
                cloudAgreement.Phone = acceptance.Phone;
                db.SaveChanges();
                // Parameters are written only after the save succeeds, so the task log records the
                // signer details of an acceptance that was actually stored.
                _taskManager.WriteParameter("FirstName", acceptance.FirstName);
                _taskManager.WriteParameter("LastName", acceptance.LastName);
                _taskManager.WriteParameter("Ip", acceptance.Ip);
                _taskManager.WriteParameter("Email", acceptance.Email);
                _taskManager.WriteParameter("Phone", acceptance.Phone);

                // Mail goes out after the save. An exception from sending still reaches the catch
                // below and is rethrown, even though the acceptance is already stored.
                this.SendMSCloudAgreementAcceptanceMessages(customer, currentOrganization, cloudAgreement.ToCloudAgreementAcceptance());

                return GetCloudAgreementAcceptedMessage(customer);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Marks every accepted row of the organization as unaccepted. It deletes no rows and does not
    /// touch the tenant's remote agreements; an organization with no accepted rows is saved with no
    /// changes. Afterwards RestoreAgreementAcceptanceInDatabase no longer returns early for this
    /// organization and may rebuild an accepted row from remote data.
    /// </summary>
    public void ResetCloudAgreementAcceptance(int itemId)
    {
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "ResetCloudAgreementAcceptance"))
        {
            try
            {
                using var db = _dbContextFactory.Create();
                var agreement = db.CloudAgreementAcceptances.Where(a => a.OrganizationId == itemId && a.Accepted);
                foreach (var cloudAgreement in agreement)
                {
                    cloudAgreement.Accepted = false;
                }

                db.SaveChanges();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Collects the ids of O365 organizations in the package whose tenant has no customer
    /// agreement. For tenants that do have one, it calls RestoreAgreementAcceptanceInDatabase so
    /// the local table reflects it. External tenants are skipped. Failures are caught inside the
    /// per-organization callback, so one organization's error is logged and does not stop the list
    /// from being returned.
    /// </summary>
    public int[] GetOrganizationsWithoutCloudAgreementAcceptance(int packageId)
    {
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GetOrganizationsWithoutCloudAgreementAcceptance"))
        {
            var result = new List<int>();
            _microsoftOnlineServicesUtils.Value.ProcessActionForAllO365Organizations(packageId,
                (organization, _, settings, mos) =>
                {
                    try
                    {
                        // external tenant does not contains CloudAgreement
                        if (settings.IsExternalTenant ?? false)
                        {
                            return;
                        }

                        // TenantId is dereferenced with the null-forgiving operator. An
                        // organization without a tenant id makes .Value throw here, and the
                        // general catch below logs it as an error.
                        var tenantId = settings.TenantId!.Value.ToString("D", CultureInfo.InvariantCulture);

                        // The check is passed to RepeatingRunAttempts together with 5, 30000 and
                        // the text "Forbidden(403)". If an error whose message contains that text
                        // still escapes, the first catch below records it as a warning rather than
                        // an error.
                        TalleRex.Base.Common.Utils.RepeatingRunAttempts(5, 30000, "Forbidden(403)", () =>
                        {
                            if (!mos.CheckCustomerAgreementsExistanse(tenantId))
                            {
                                result.Add(organization.Id);
                            }
                            else
                            {
                                // Restore opens its own context and may delete and re-add the row,
                                // so a tenant with remote agreements is repaired locally during
                                // this scan.
                                RestoreAgreementAcceptanceInDatabase(organization.Id);
                            }
                        });
                    }
                    catch (Exception e) when (e.Message.Contains("Forbidden(403)"))
                    {
                        _taskManager.WriteWarning($"CheckCustomerAgreementsExistence error. " +
                                                  $"itemId={organization.Id} - {organization.Name}. " +
                                                  $"{e.Message}");
                    }
                    catch (Exception e)
                    {
                        _taskManager.WriteError(e, $"CheckCustomerAgreementsExistence error. " +
                                                   $"itemId={organization.Id} - {organization.Name}");
                    }
                });

            return result.ToArray();
        }
    }

    /// <summary>
    /// Collects organizations whose acceptance is dated before the MinimumSignaturesDate in the
    /// cloud agreement policy of the user who owns each organization's package. Organizations that
    /// CheckCustomerAgreementsExistanse reports as not accepted are skipped here;
    /// GetOrganizationsWithoutCloudAgreementAcceptance is the method that lists missing
    /// acceptances.
    /// </summary>
    public int[] GetOrganizationsWithOverdueCloudAgreementAcceptance(int packageId)
    {
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GetOrganizationsWithOverdueCloudAgreementAcceptance"))
        {
            var result = new List<int>();
            _microsoftOnlineServicesUtils.Value.ProcessActionForAllO365Organizations(packageId,
                (organization, orgPackageId, settings, _) =>
                {
                    try
                    {
                        // external tenant does not contains CloudAgreement
                        if (settings.IsExternalTenant ?? false)
                        {
                            return;
                        }

                        // This instance method is used, not the proxy check, so an indirect
                        // partner yields false and none of its organizations is listed.
                        if (this.CheckCustomerAgreementsExistanse(organization.Id))
                        {
                            var acceptance = GetCloudAgreementAcceptanceForOrganization(organization.Id);

                            var package = _packageController.Value.GetPackage(orgPackageId);

                            var agreementPolicy = new AgreementPolicy(_userController.Value.GetUserSettings(package.UserId, UserSettings.CLOUD_AGREEMENT_POLICY));
                            // With no DateAgreedUtc the lifted comparison is false, so the
                            // organization is not reported. A minimum date one day after the
                            // agreement date adds it; an equal date does not, because the test is
                            // strictly greater.
                            if (agreementPolicy.MinimumSignaturesDate > acceptance.DateAgreedUtc)
                            {
                                result.Add(organization.Id);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _taskManager.WriteError(e, $"GetOrganizationsWithOverdueCloudAgreementAcceptance error. " +
                                                   $"itemId={organization.Id} - {organization.Name}");
                    }
                });

            return result.ToArray();
        }
    }

    /// <summary>
    /// Can return different results from WEB Portal OfflineCloudAgreement method call: cause during this procedure we influence
    /// p 1.2.2 Cloud agreement acceptance cache update
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns></returns>
    public bool CheckCustomerAgreementsExistanse(int itemId)
    {
        if (this.IsIndirectPartner())
        {
            // From the perspective of indirect partners, it's not mandatory to accept and sign the cloud agreement.
            return false;
        }

        // Null here means the organization has neither a local row nor a tenant id.
        var result = GetCloudAgreementAcceptanceForOrganization(itemId);
        if (result == null)
        {
            return false;
        }

        // This situation is possible when we restore acceptance information and we don't have Acceptance Id (OpenID),
        // we stored in it EnterpriseServer DB when the Organization/Company accepted agreements. in this case we got
        // "isAccepted" status from M365 API and create new acceptance entity in ES DB
        if (result.DateAgreedUtc.HasValue && string.IsNullOrEmpty(result.Id))
        {
            // GetOrCreateCloudAgreementAcceptance returns an existing unaccepted row of the
            // organization unchanged, so the stored row becomes accepted only when no such row
            // exists. The value returned here is set to true either way.
            this.GetOrCreateCloudAgreementAcceptance(itemId, true, result.FirstName, result.LastName, result.Email, result.Phone, result.DateAgreedUtc);

            result.Accepted = true;
        }

        return result.Accepted;
    }

    /// <summary>
    /// Deletes only the first row found for the organization, whether accepted or not; any further
    /// rows for it stay in the table. Nothing happens when no row exists.
    /// </summary>
    public void ClearAcceptance(int itemId)
    {
        using var db = _dbContextFactory.Create();
        var cloudAcceptance = db.CloudAgreementAcceptances.FirstOrDefault(a => a.OrganizationId == itemId);
        if (cloudAcceptance != null)
        {
            db.CloudAgreementAcceptances.Remove(cloudAcceptance);
            db.SaveChanges();
        }
    }

    /// <summary>
    /// Creates a public link of type CloudAgreement that carries the acceptance id and returns
    /// pageUrl followed by "/x/" and the link code. If anything fails it logs the error and returns
    /// null. When expirationHours is null, the lifetime comes from the Azure key vault policy of
    /// the current security-context user, not from the user given by userId.
    /// </summary>
    public string? GenerateCloudAgreementAccessTokenLink(int userId, string pageUrl, string acceptanceId,
        int? expirationHours = null)
    {
        using (_taskManager.StartTask("SYSTEM", "GENERATE_CLOUD_AGREEMENT_ACCESS_TOKEN"))
        {
            try
            {
                // 192 random bytes encode to exactly 256 Base64 characters with no padding,
                // because 192 is divisible by 3. Replacing '+' and '/' with '-' keeps the code
                // usable in a URL path, and at this length the '=' replacement has nothing to
                // change.
                var generateRandomLink = RandomNumberGenerator.GetBytes(192);
                var link = Convert.ToBase64String(generateRandomLink).Replace('+', '-').Replace('/', '-').Replace('=', '-');

                var publicLink = new PublicLink<CloudAgreementData>
                {
                    UserId = userId,
                    Link = link,
                    LinkType = PublicLinkType.CloudAgreement,
                    CreatedDate = DateTimeOffset.UtcNow,
                    ExpirationDate = expirationHours == null ?
                        GetGeneralAccessTokenExpiration(GeneralAccessTokenTypeEnum.AccessForPasswordsList)
                        : DateTimeOffset.UtcNow.AddHours(expirationHours.Value),
                    Data = new CloudAgreementData()
                    {
                        AcceptanceId = acceptanceId
                    },
                };

                _publicLinksController.Value.CreatePublicLink(publicLink);

                return pageUrl + "/x/" + publicLink.Link;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return null;
            }
        }
    } 

    /// <summary>
    /// Maps a token type to a lifetime in hours and returns the current UTC time plus that many
    /// hours. Passwords-list links use the user's Azure key vault setting when it parses as an
    /// integer and the UserSettings default otherwise. PAM confirmations use the system setting,
    /// defaulting to 1. Any other type, or any exception, gives 12. For example, a setting of "48"
    /// yields now plus 48 hours, while "abc" falls back to the default.
    /// </summary>
    private DateTime GetGeneralAccessTokenExpiration(GeneralAccessTokenTypeEnum tokenType)
    {
        int expirationHours;
        try
        {
            switch (tokenType)
            {
                case GeneralAccessTokenTypeEnum.AccessForPasswordsList:
                    // The settings are read for the current security-context user, whichever user
                    // the link is being created for.
                    var userSettings = _userController.Value.GetUserSettings(_securityContext.User.UserId, UserSettings.AZURE_KEY_VAULT_POLICY);

                    expirationHours = userSettings != null
                                      && !string.IsNullOrEmpty(userSettings[UserSettings.AZURE_KEY_VAULT_EXPIRATION_OF_PASSWORDS_LIST_VIEW_LINK_IN_HOURS])
                                      && int.TryParse(userSettings[UserSettings.AZURE_KEY_VAULT_EXPIRATION_OF_PASSWORDS_LIST_VIEW_LINK_IN_HOURS], out var hours)
                        ? hours
                        : UserSettings.AzureKeyVaultPolicy_ExpirationOfPasswordsListViewLinkInHours;

                    break;
                case GeneralAccessTokenTypeEnum.PrivilegedAccessCreationConfirm:
                    // GetValueOrDefault supplies 1 when the key is missing from the
                    // GeneralAccessTokensSettings section.
                    expirationHours = _systemController.Value.GetSystemSettingsInternal("GeneralAccessTokensSettings", false)
                        .GetValueOrDefault("TokenPAMCreationConfirmLifeSpan", 1);

                    break;
                default:
                    expirationHours = 12;

                    break;
            }
        }
        catch (Exception ex)
        {
            this._taskManager.WriteError(ex, "Error on 'GetGeneralAccessTokenExpiration'");
            expirationHours = 12;
        }

        return DateTime.UtcNow.AddHours(expirationHours);
    }

    /// <summary>
    /// Emails a letter to the organization's package owner, or to email when it is given. The
    /// letter holds a fresh public link to the organization's unaccepted acceptance, and that row
    /// is created when none exists. The link is also stored in the row's AgreementUrl so that the
    /// acceptance mail can quote it later.
    /// </summary>
    public void SendMSCloudAgreementMessage(int itemId, string webPortalAddress, string? email = null)
    {
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "SendCloudAgreementAcceptance"))
        {
            try
            {
                using var db = _dbContextFactory.Create();
                var organization = _organizationController.Value.GetOrganization(itemId);
                var customer = _packageController.Value.GetPackageOwner(organization.PackageId);
                // The row is created or found in its own context, so below it is reloaded by Id in
                // this method's context before AgreementUrl is written.
                var acceptance = this.GetOrCreateCloudAgreementAcceptance(organization.Id);

                var template = _userController.Value.GetMailTemplate(customer.UserId, MailTemplates.MS_CLOUD_AGREEMENT_LETTER);
                var sender = template.From;
                var cc = template.CC;
                var subject = template.Subject;
                var priority = template.Priority;
                var body = customer.HtmlMail ? template.HtmlBody : template.TextBody;

                // The id is URL-encoded before it goes into the link data, and
                // GetAcceptanceWithAllData decodes it when the link is used. The result is null
                // when link creation failed, and the mail then goes out with a null form URL.
                var agreementFormUrl = this.GenerateCloudAgreementAccessTokenLink(customer.UserId, webPortalAddress, WebUtility.UrlEncode(acceptance.Id));

                var letterModel = new CloudAgreementLetter
                {
                    User = customer,
                    Customer = customer.CompanyName,
                    Organization = organization,
                    AcceptanceFormUrl = agreementFormUrl,
                };

                var acceptanceEntity = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == acceptance.Id);
                if (acceptanceEntity != null)
                {
                    acceptanceEntity.AgreementUrl = agreementFormUrl;
                    db.SaveChanges();
                }

                var hashtable = letterModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                hashtable.AddProviderTitle(customer.Id);
                hashtable.AddLogoUrl(customer.Id);

                subject = _packageController.Value.EvaluateTemplate(subject, hashtable);
                body = _packageController.Value.EvaluateTemplate(body, hashtable);

                // Only a null email falls back to the owner's address; an empty string is used as
                // given.
                var to = email ?? customer.Email;

                _taskManager.WriteParameter("to", to);
                _taskManager.WriteParameter("subject", subject);

                _mailHelper.Value.SendMessage(sender, to, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(customer.UserId), priority, customer.HtmlMail);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Emails a summary of organizations without an acceptance and organizations with an overdue
    /// one. OrganizationsNumber counts only the first array, while OrganizationsWithIssuesNumber
    /// adds both: 3 missing and 2 overdue give 3 and 5. Each id is resolved to its organization and
    /// package owner for the template.
    /// </summary>
    public void SendMSCloudAgreementReport(UserInfo user, int[] orgItemIdsWithoutCloudAgreement,
        int[] orgItemIdsWithOverdueCloudAgreement, string? email)
    {
        ArgumentNullException.ThrowIfNull(user);
        ArgumentNullException.ThrowIfNull(orgItemIdsWithoutCloudAgreement);
        ArgumentNullException.ThrowIfNull(orgItemIdsWithOverdueCloudAgreement);

        var template = _userController.Value.GetMailTemplate(user.UserId, MailTemplates.MS_CLOUD_AGREEMENT_REPORT_LETTER);
        var sender = template.From;
        var cc = template.CC;
        var subject = template.Subject;
        var priority = template.Priority;
        var body = user.HtmlMail ? template.HtmlBody : template.TextBody;

        var hashtable = new CloudAgreementAcceptanceReportLetter
        {
            OrganizationsNumber = orgItemIdsWithoutCloudAgreement.Length,
            OrganizationsWithIssuesNumber = orgItemIdsWithoutCloudAgreement.Length + orgItemIdsWithOverdueCloudAgreement.Length,
            Organizations = orgItemIdsWithoutCloudAgreement.Select(itemId =>
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                var tenant = _packageController.Value.GetPackageOwner(organization.PackageId);
                return new OrganizationAndCustomer { Customer = tenant, Organization = organization };
            }).ToArray(),
            OrganizationsWithOverdue = orgItemIdsWithOverdueCloudAgreement.Select(itemId =>
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                var tenant = _packageController.Value.GetPackageOwner(organization.PackageId);
                return new OrganizationAndCustomer { Customer = tenant, Organization = organization };
            }).ToArray()
        }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

        subject = _packageController.Value.EvaluateTemplate(subject, hashtable);
        body = _packageController.Value.EvaluateTemplate(body, hashtable);

        // Here both a null and an empty email send to the user's own address.
        var to = string.IsNullOrEmpty(email) ? user.Email : email;

        _taskManager.WriteParameter("to", to);
        _taskManager.WriteParameter("subject", subject);

        _mailHelper.Value.SendMessage(sender, to, cc, subject, body,
            _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority, user.HtmlMail);
    }

    /// <summary>
    /// Loads an acceptance by its URL-decoded id and returns its model. A row already accepted and
    /// dated is returned as stored. Otherwise, when the row is accepted or the tenant reports any
    /// agreement, the contact fields and date are replaced with those of the tenant's newest
    /// agreement. This method modifies no entity and saves nothing.
    /// </summary>
    private CloudAgreementAcceptance? GetAcceptanceWithAllData(string acceptanceId, EnterpriseServerContext db)
    {
        var decodedAcceptanceId = WebUtility.UrlDecode(acceptanceId);
        var cloudAcceptanceFromDB = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == decodedAcceptanceId);

        if (cloudAcceptanceFromDB == null)
        {
            return cloudAcceptanceFromDB.ToCloudAgreementAcceptance();
        }

        var result = cloudAcceptanceFromDB.ToCloudAgreementAcceptance();

        if (cloudAcceptanceFromDB is { Accepted: true, DateAgreedUtc: not null })
        {
            return result;
        }

        var organization = this._organizationController.Value.GetOrganization(cloudAcceptanceFromDB.OrganizationId);
        var settings = this._organizationController.Value.GetOrganizationO365Settings(cloudAcceptanceFromDB.OrganizationId);
        var mos = this._microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
            this._microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId), organization.Id);

        // Without a tenant id this is false, so an unaccepted row is returned with its stored data
        // unchanged.
        var agreementExistsEnsure = settings.TenantId != null && mos.CheckCustomerAgreementsExistanse(settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture));

        if (cloudAcceptanceFromDB.Accepted || agreementExistsEnsure)
        {
            if (settings.TenantId != null)
            {
                // Get Microsoft Cloud Agreement common info
                var agreements = mos.GetCustomerAgreements(settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture));
                // If the tenant returns no agreements even though the row is accepted, MaxBy
                // yields null and every merged field becomes null.
                var agreement = agreements.MaxBy(a => a.DateAgreedUtc);

                result.FirstName = agreement?.Contact.FirstName;
                result.LastName = agreement?.Contact.LastName;
                result.Email = agreement?.Contact.Email;
                result.Phone = agreement?.Contact.PhoneNumber;
                result.DateAgreedUtc = agreement?.DateAgreedUtc;
            }
        }

        return result;
    }

    /// <summary>
    /// Builds the thank-you document from the owner's policy text, or from a fixed English sentence
    /// when the setting is null. An empty string is kept, because only null triggers the fallback.
    /// </summary>
    private byte[] GetCloudAgreementAcceptedMessage(UserInfo customer)
    {
        var thankYouMessage = _userController.Value.GetUserSettings(customer.UserId, UserSettings.CLOUD_AGREEMENT_POLICY)[
                UserSettings.CLOUD_AGREEMENT_POLICY_AGREEMENT_THANKYOU] ??
            "Thank you for Microsoft Cloud Agreement Acceptance.";
        var messageGenerator = new MSCloudAgreementMessageGenerator(customer, _userController, _organizationController,
            thankYouMessage);

        return messageGenerator.GenerateDocument(_packageController);
    }

    /// <summary>
    /// Applies the per-acceptance display limit for the agreement PDF. The counters move only when
    /// both policy limits are set, and each call adds one display plus the seconds since the last
    /// display. Example: with limits "3" and "600", a row holding 2 displays and 100 seconds, shown
    /// again 50 seconds later, reaches 3 displays and 150 seconds, so the warning PDF is returned.
    /// Non-numeric limits make int.Parse throw.
    /// </summary>
    private bool CheckAttackExistence(int userId, string forgeryId, out byte[] generateDocument)
    {
        using var db = _dbContextFactory.Create();
        var acceptance = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == forgeryId);
        if (acceptance == null)
        {
            // An unknown forgeryId makes the whole PDF request fail instead of serving the
            // agreement.
            throw new BasePanelException("There is now Acceptions with Id " + forgeryId);
        }

        var quantityOfAgreementDisplay =
            _userController.Value.GetUserSettings(userId, UserSettings.CLOUD_AGREEMENT_POLICY)[
                UserSettings.CLOUD_AGREEMENT_LIMIT_OF_SHOW];
        var limitOfShowTime =
            _userController.Value.GetUserSettings(userId, UserSettings.CLOUD_AGREEMENT_POLICY)[
                UserSettings.CLOUD_AGREEMENT_LIMIT_OF_SHOWTIME];

        if (!quantityOfAgreementDisplay.IsNullOrEmpty() && !limitOfShowTime.IsNullOrEmpty())
        {
            var now = _clock.GetCurrentInstant().ToDateTimeUtc();
            acceptance.QuantityOfAgreementDisplay++;
            acceptance.PeriodOfDisplayingInSec += (int)now.Subtract(acceptance.LastDispayTime).TotalSeconds;
            acceptance.LastDispayTime = now.ToUniversalTime();
            // Both limits apply only while the accumulated display time is not negative and within
            // the configured window; a display whose elapsed time rounds down to zero still counts.
            // Once the window is exceeded, or the total is negative, the counters restart from zero
            // below.
            if (acceptance.PeriodOfDisplayingInSec >= 0 &&
                acceptance.PeriodOfDisplayingInSec <= int.Parse(limitOfShowTime, CultureInfo.InvariantCulture))
            {
                if (acceptance.QuantityOfAgreementDisplay >= int.Parse(quantityOfAgreementDisplay, CultureInfo.InvariantCulture))
                {
                    // The counters are saved without a reset when the limit is hit. Every further
                    // call inside the window therefore increments them again and keeps returning
                    // the warning until the accumulated time passes the limit.
                    db.SaveChanges();

                    var warningGenerator = new InfoMessagePdfGenerator(
                        "Limit of show Cloud Agreement per Time period is exceeded!", _userController.Value, _organizationController.Value);
                    generateDocument = warningGenerator.GenerateDocument(_packageController, _hostingEnvironment);

                    return true;
                }
            }
            else
            {
                acceptance.QuantityOfAgreementDisplay = 0;
                acceptance.PeriodOfDisplayingInSec = 0;
            }

            // Saved on every path that reaches here, including the reset, so the next call
            // continues from the stored counters.
            db.SaveChanges();
        }

        generateDocument = [];

        return false;
    }

    /// <summary>
    /// Returns the organization's first unaccepted row if one exists, ignoring all other arguments;
    /// otherwise inserts a new row with a fresh random key and the given values. A date equal to
    /// DateTime.MinValue is stored as null. If the insert fails, every field of the new row is
    /// written to the task log before the exception is rethrown.
    /// </summary>
    private CloudAgreementAcceptance GetOrCreateCloudAgreementAcceptance(int organizationItemId, bool accepted = false,
        string? firstName = null, string? lastName = null, string? email = null, string? phone = null, DateTime? dateAgreedUtc = null)
    {
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CreateCloudAgreementAcceptance"))
        {
            try
            {
                using var db = _dbContextFactory.Create();

                if (dateAgreedUtc.HasValue && dateAgreedUtc.Value == DateTime.MinValue)
                {
                    dateAgreedUtc = null;
                }

                var nonAcceptedAcceptance = db.CloudAgreementAcceptances.FirstOrDefault(
                    acceptance => acceptance.OrganizationId == organizationItemId
                        && !acceptance.Accepted
                    );

                if (nonAcceptedAcceptance != null)
                {
                    return nonAcceptedAcceptance.ToCloudAgreementAcceptance();
                }

                var acceptanceEntity =
                    new CloudAgreementAcceptancesEntity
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

                try
                {
                    db.CloudAgreementAcceptances.Add(acceptanceEntity);
                    db.SaveChanges();
                }
                catch (Exception)
                {
                    _taskManager.WriteParameter("acceptance.Id", acceptanceEntity.Id);
                    _taskManager.WriteParameter("acceptance.OrganizationId", acceptanceEntity.OrganizationId);
                    _taskManager.WriteParameter("acceptance.Accepted", acceptanceEntity.Accepted);
                    _taskManager.WriteParameter("acceptance.FirstName", acceptanceEntity.FirstName);
                    _taskManager.WriteParameter("acceptance.LastName", acceptanceEntity.LastName);
                    _taskManager.WriteParameter("acceptance.Email", acceptanceEntity.Email);
                    _taskManager.WriteParameter("acceptance.Phone", acceptanceEntity.Phone);
                    _taskManager.WriteParameter("acceptance.DateAgreed", $"{acceptanceEntity.DateAgreedUtc:O}");
                    
                    throw;
                }
                return acceptanceEntity.ToCloudAgreementAcceptance();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// The generated key becomes the row's Id, which links and all the lookups in this class use to
    /// find the row.
    /// </summary>
    private static string GetEncryptedRandomKey()
    {
        return MosProviderHelper.GenerateAes256BitKey();
    }

    /// <summary>
    /// Starts an enhanced attestation with the tenant for the acceptance's organization, stores the
    /// returned id and the signer's contact details on the row, and returns that id. The country
    /// and language are fixed values, and the company name is the package owner's. A missing
    /// acceptance or organization throws ItemNotFoundException, which is logged and rethrown. The
    /// row stays unaccepted until FinalizeEnhancedAttestation runs.
    /// </summary>
    public Guid CreateEnhancedAttestation(string acceptanceId, string firstName, string lastName, string email, string phoneNumber)
    {
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CreateEnhancedAttestation"))
        {
            try
            {
                using var db = _dbContextFactory.Create();
                // The id is matched exactly, with no URL decoding.
                var acceptanceFromDb = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == acceptanceId);
                if (acceptanceFromDb == null)
                {
                    throw new global::System.Management.Automation.ItemNotFoundException($"Acceptance not found");
                }

                var organization = _organizationController.Value.GetOrganization(acceptanceFromDb.OrganizationId);
                if (organization == null)
                {
                    throw new global::System.Management.Automation.ItemNotFoundException($"Organization not found");
                }

                var customer = _packageController.Value.GetPackageOwner(organization.PackageId);
                string? country = @"US";
                string? language = @"en-US";

                var proxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
                    _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId), acceptanceFromDb.OrganizationId);
                var attestationId = proxy.CreateEnhancedAttestation(country, language, customer.CompanyName, firstName, lastName, email, phoneNumber);

                acceptanceFromDb.AttestationId = attestationId;
                acceptanceFromDb.FirstName = firstName;
                acceptanceFromDb.LastName = lastName;
                acceptanceFromDb.Email = email;
                acceptanceFromDb.Phone = phoneNumber;

                db.SaveChanges();
                _taskManager.WriteParameter("AttestationId", attestationId.ToString());

                return attestationId;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Returns the status string the tenant reports for the row's stored attestation id. A missing
    /// row, or a row on which CreateEnhancedAttestation has not stored an id, throws
    /// ItemNotFoundException.
    /// </summary>
    public string? GetEnhancedAttestationStatus(string acceptanceId)
    {
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "GetEnhancedAttestationStatus"))
        {
            try
            {
                using var db = _dbContextFactory.Create();
                var acceptanceFromDb = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == acceptanceId);
                if (acceptanceFromDb == null || acceptanceFromDb.AttestationId == null)
                {
                    throw new global::System.Management.Automation.ItemNotFoundException($"Attestation not found");
                }

                var organization = _organizationController.Value.GetOrganization(acceptanceFromDb.OrganizationId);

                var proxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
                    _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId), acceptanceFromDb.OrganizationId);
                var attestationStatus = proxy.GetEnhancedAttestationStatus(acceptanceFromDb.AttestationId.Value);

                return attestationStatus;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Completes an attestation-based acceptance. The agreement is created remotely with the stored
    /// attestation id and the contact details saved by CreateEnhancedAttestation; then the row is
    /// marked accepted with the caller's Ip and the confirmation mails are sent. Only Id and Ip are
    /// read from the argument. A row that is already accepted returns the thank-you document
    /// without contacting the tenant.
    /// </summary>
    public byte[] FinalizeEnhancedAttestation(CloudAgreementAcceptance acceptance)
    {
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "FinalizeEnhancedAttestation"))
        {
            try
            {
                using var db = _dbContextFactory.Create();
                var cloudAgreementAcceptanceFromDB = db.CloudAgreementAcceptances.SingleOrDefault(a => a.Id == acceptance.Id);
                if (cloudAgreementAcceptanceFromDB == null || cloudAgreementAcceptanceFromDB.AttestationId == null)
                {
                    throw new global::System.Management.Automation.ItemNotFoundException($"Attestation not found");
                }

                if (cloudAgreementAcceptanceFromDB.Accepted)
                {
                    var acceptedCustomer = _packageController.Value.GetPackageOwner(
                        _organizationController.Value.GetOrganization(cloudAgreementAcceptanceFromDB.OrganizationId).PackageId);

                    return GetCloudAgreementAcceptedMessage(acceptedCustomer);
                }

                var organization = _organizationController.Value.GetOrganization(cloudAgreementAcceptanceFromDB.OrganizationId);
                var customer = _packageController.Value.GetPackageOwner(organization.PackageId);

                // As in AcceptCloudAgreement, the remote call comes before SaveChanges, so an
                // exception there leaves the row unaccepted in the database.
                cloudAgreementAcceptanceFromDB.DateAgreedUtc = _clock.GetCurrentInstant().ToDateTimeUtc();
                this.CreateMsCloudAgreementAcceptance(cloudAgreementAcceptanceFromDB.OrganizationId, cloudAgreementAcceptanceFromDB.FirstName,
                    cloudAgreementAcceptanceFromDB.LastName, cloudAgreementAcceptanceFromDB.Email, cloudAgreementAcceptanceFromDB.Phone,
                    cloudAgreementAcceptanceFromDB.DateAgreedUtc.Value, cloudAgreementAcceptanceFromDB.AttestationId);

                cloudAgreementAcceptanceFromDB.Accepted = true;
                cloudAgreementAcceptanceFromDB.Ip = acceptance.Ip;
                db.SaveChanges();

                _taskManager.WriteParameter("AttestationId", cloudAgreementAcceptanceFromDB.AttestationId.ToString());
                this.SendMSCloudAgreementAcceptanceMessages(customer, organization, cloudAgreementAcceptanceFromDB.ToCloudAgreementAcceptance());

                return GetCloudAgreementAcceptedMessage(customer);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Records the customer agreement for the organization's tenant through its Microsoft Online
    /// services proxy. An error saying a partner-confirmed agreement already exists is logged as a
    /// warning and swallowed, so callers go on to mark their row accepted. Any other error is
    /// logged and rethrown.
    /// </summary>
    private void CreateMsCloudAgreementAcceptance(int itemId, string? firstName, string? lastName, string? email, string? phoneNumber,
        DateTime dateAgreedUtc, Guid? attestationId = null)
    {
        using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CreateMSCloudAgreement"))
        {
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    throw new global::System.Management.Automation.ItemNotFoundException($"Organization not found");
                }

                var organizationSettings = _organizationController.Value.GetOrganizationO365Settings(itemId);
                var proxy = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(
                    _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId), itemId);
                // Calling ToString on a nullable Guid gives the default "D" format, or an empty
                // string when TenantId has no value.
                proxy.CreateCustomerAgreement(organizationSettings.TenantId.ToString(), firstName, lastName, email, phoneNumber, dateAgreedUtc, attestationId);
            }
            catch (BusinessErrorException ex) when (ex.Message.Contains("A partner confirmed agreement already exists "
                                                                        + "for the customer", StringComparison.InvariantCultureIgnoreCase))
            {
                // To omit this exception move partner check to user-interface
                _taskManager.WriteWarning(ex.Errors[0].Message ?? ""); //Because message must be not null here
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Reads the Azure policy of the effective user of the current security context, so the answer
    /// depends on the caller rather than on the organization being checked.
    /// </summary>
    private bool IsIndirectPartner()
    {
        var parameters = AzurePolicyParameters.Inst(_securityContext.User.EffectiveUserId, this._userController.Value);

        return parameters.PartnerType == CloudSolutionPartnerType.InDirect;
    }

    /// <summary>
    /// Mails the agreement PDF from the customer's policy to the signer's address on the
    /// acceptance. A second copy goes to the admin user when the policy flag, once trimmed, equals
    /// "1". A null acceptance sends nothing.
    /// </summary>
    private void SendMSCloudAgreementAcceptanceMessages(UserInfo customer, Organization organization,
        CloudAgreementAcceptance? acceptance)
    {
        if (acceptance == null)
        {
            return;
        }

        // Called without a forgeryId, so building the attachment changes no display counters.
        var cloudAgreementPdfFile = GetCloudAgreementPdf(customer.UserId);

        var template = _userController.Value.GetMailTemplate(customer.UserId, MailTemplates.MS_CLOUD_AGREEMENT_ACCEPTED_LETTER);
        var sender = template.From;
        var cc = template.CC;
        var subject = template.Subject;
        var priority = template.Priority;
        var htmlFormat = customer.HtmlMail;
        var body = htmlFormat ? template.HtmlBody : template.TextBody;

        var letterModel = new CloudAgreementAcceptanceLetter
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

        var hashtable = letterModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);
        hashtable.AddProviderTitle(customer.Id);
        hashtable.AddLogoUrl(customer.Id);

        subject = _packageController.Value.EvaluateTemplate(subject, hashtable);
        body = _packageController.Value.EvaluateTemplate(body, hashtable);

        // This letter goes to acceptance.Email, the address the signer entered, rather than to the
        // customer's own address.
        _taskManager.WriteParameter("to", acceptance.Email);
        _taskManager.WriteParameter("subject", subject);

        var newAttachment = new Attachment(new MemoryStream(cloudAgreementPdfFile), @"MSCloudAgreement.pdf", @"application/pdf");
        List<Attachment> attachments = [newAttachment];

        _mailHelper.Value.SendMessage(sender, acceptance.Email, cc, subject, body,
            _userController.Value.GetUserGlobalMailCSSSettings(customer.UserId), priority, htmlFormat, attachments.ToArray(), template.AipLabelId);

        var settingsUserId = customer.UserId;
        if (this._userController.Value.GetUserSettings(settingsUserId, UserSettings.CLOUD_AGREEMENT_POLICY)[UserSettings.CLOUD_AGREEMENT_POLICY_SEND_ACCEPTANCE_TO_ADMIN]?.Trim() == "1")
        {
            var adminUser = this._userController.Value.GetUser(SecurityContext.AdminId);

            // A new Attachment over a new MemoryStream is built for the second message so that it
            // does not reuse the stream handed over with the first send.
            newAttachment = new Attachment(new MemoryStream(cloudAgreementPdfFile), @"MSCloudAgreement.pdf", @"application/pdf");
            attachments = [newAttachment];
            _taskManager.WriteParameter("to", adminUser.Email);

            // The admin copy uses the customer's CSS settings and HTML preference, and the same
            // subject and body that were rendered for the customer.
            _mailHelper.Value.SendMessage(sender, adminUser.Email, cc, subject, body,
                _userController.Value.GetUserGlobalMailCSSSettings(customer.UserId), priority, customer.HtmlMail, attachments.ToArray(), template.AipLabelId);
        }
    }
}
