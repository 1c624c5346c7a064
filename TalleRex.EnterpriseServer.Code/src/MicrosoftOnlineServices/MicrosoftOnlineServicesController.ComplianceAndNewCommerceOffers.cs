/*
 * Pushes a Windows agent template's Intune compliance settings to Microsoft Online Services, and
 * imports new-commerce offers into the stored offer list. The sync checks that the template
 * belongs to the organization. It then deletes the compliance profile, or writes it and either
 * removes its device-group assignment or creates the group and assigns it. GetProfileSettings and
 * PrepareSettingValue turn saved values into provider settings. ImportNewCommerceOffers maps each
 * fetched offer and passes it to ImportNewCommerceOffer, which adds or updates it with retries.
 * GetO365Offers attaches resource groups that come from a single joined query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using O365AgreementType = TalleRex.Providers.Base.MicrosoftOnlineServices.O365AgreementType;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        public async Task SyncIntuneComplianceTemplateSettings(int orgItemId, int templateId)
        {
            _taskManager.Write("Start SyncIntuneComplianceTemplateSettings");

            var template = _windowsAgentController.Value.GetWinAgentSettings(templateId);
            // The ownership check runs before anything is logged, read from the profile or changed
            // remotely.
            _securityContext.CheckTemplateBelongsToOrganization(template.ItemId, orgItemId);

            _taskManager.Write($"Processing template Id: {templateId}, Name: {template.Name}");
            var profile = template[WinAgentSettingsKey.IntuneCompliance].Get<IntuneComplianceDeviceTemplate>();
            // A template without an Intune compliance entry is left alone: nothing is deleted, set
            // or assigned.
            if(profile == null) return;
            
            _taskManager.Write("Saved Settings: " + JsonConvert.SerializeObject(profile));
            
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, orgItemId);
            var organization = _organizationController.Value.GetOrganization(orgItemId);
            var profileName = GetProfileName(organization.OrganizationId, template);
            
            // When profile creation is disabled, the remote profile is deleted by name and
            // assignment handling is skipped entirely.
            if (!profile?.IntuneComplianceProfileEnabled == true)
            {
                _taskManager.Write("Profile creation is not enabled");
                await mos.DeleteIntuneComplianceProfileAsync(o365Settings, profileName);
                return;
            }

            // The name is built the same way as profileName, so the later assignment calls target
            // this profile.
            await mos.SetIntuneComplianceProfileAsync(o365Settings, new IntuneComplianceProfile
            {
                Name = GetProfileName(organization.OrganizationId, template),
                Platform = IntuneComplianceProfilePlatform.Windows10AndLater,
                Settings = await GetProfileSettings(profile)
            });

            // With assignment disabled the profile stays in place, but it is detached from the
            // template's device group.
            if (profile?.IntuneComplianceAssignmentEnabled != true)
            {
                _taskManager.Write("Assignment creation is not enabled");
                await mos.RemoveIntuneComplianceProfileAssignmentAsync(o365Settings, profileName, GetDeviceGroupName(organization.OrganizationId, template));
                return;
            }

            var groupName = GetDeviceGroupName(organization.OrganizationId, template);
            // The device group is created only when the lookup returns null, so repeated syncs
            // reuse an existing group.
            if ((await mos.GetMicrosoft365GroupAsync(o365Settings, groupName)) == null)
                await CreateDeviceGroupAsync(groupName, mos, o365Settings);
            
            await mos.AssignIntuneComplianceProfileAsync(o365Settings, profileName, groupName);

            _taskManager.Write("SyncIntuneComplianceTemplateSettings Completed");
        }

        /// <summary>
        /// Each saved setting is matched to the catalog by SettingId. Unmatched settings keep their
        /// value but get an empty Id and ControlType. The prepared value is also written back into
        /// the profile's own setting objects.
        /// </summary>
        private async Task<IntuneComplianceProfileSetting[]> GetProfileSettings(IntuneComplianceProfileBase profile)
        {
            var settings = await _windowsAgentController.Value.GetIntuneComplianceSettings();
            return profile.Settings.Select(s =>
            {
                var setting = settings.FirstOrDefault(i => s.SettingId == i.Id);
                s.SettingValue = PrepareSettingValue(setting, s.SettingValue);
                return new IntuneComplianceProfileSetting
                {
                    Value = s.SettingValue,
                    Id = setting?.Name ?? string.Empty,
                    Platform = profile.Platform,
                    ControlType = setting?.ControlType ?? string.Empty
                };
            }).ToArray();
        }

        /// <summary>
        /// Empty "number" and "select" values become null, and other control types pass through
        /// unchanged. For "multiple", each line is one row whose fields are separated by "; ". The
        /// row is then paired with the metadata columns. For example, columns Name and Path with
        /// the input "a; b" followed by the line "c" give [{"Name": "a","Path": "b"}], because "c"
        /// has only one field.
        /// </summary>
        private string PrepareSettingValue(IntuneComplianceSetting setting, string settingValue)
        {
            if(setting?.ControlType == "number" && string.IsNullOrEmpty(settingValue)) return null;
            if(setting?.ControlType == "select" && string.IsNullOrEmpty(settingValue)) return null;
            if (setting?.ControlType == "multiple")
            {
                var metadata = JsonConvert.DeserializeObject<IntuneMultipleControlValues>(setting.AvailableValues);
                var sb = new global::System.Text.StringBuilder();
                sb.Append("[");
                var values = settingValue.Split(new []{"\r\n", "\r", "\n"}, StringSplitOptions.RemoveEmptyEntries);
                var rows = new List<string>();
                foreach (var value in values)
                {
                    var valuesArray = value.Split("; ").Select(v => v.Trim()).ToArray();
                    // Rows whose field count differs from the column count are dropped without any
                    // message.
                    if(valuesArray.Length != metadata.Columns.Length) continue;
                    rows.Add("{" + string.Join(",", metadata.Columns.Select((s, i) => $"\"{s}\": \"{valuesArray[i]}\"")) + "}");
                }
                sb.Append(string.Join(",", rows));
                sb.Append("]");
                return sb.ToString();
            }
            
            return settingValue;
        }
        
        /// <summary>
        /// The result starts as successful. Failures on single offers are only logged, so the
        /// result carries an error only when something outside the per-offer loop throws.
        /// </summary>
        public ResultObject ImportNewCommerceOffers()
        {
            var result = new ResultObject {IsSuccess = true};

            using (_taskManager.StartTask(MicrosoftOnlineServices, "IMPORT_NEW_COMMERCE_OFFERS"))
            {
                try
                {
                    // The import refuses to run when no default Microsoft Online Services instance
                    // resolves.
                    var mosService = GetFirstMosService();
                    if (mosService == null)
                    {
                        throw new global::System.Management.Automation.ItemNotFoundException("There is no Microsoft Online Services in system.");
                    }

                    var offers = _office365LicensesController.Value.GetNewCommerceOffers();
                    // This receives the full fetched list before any offer is mapped or saved.
                    UpdateOfferAbilityToPurchase(offers, result);
                    _taskManager.IndicatorMaximum = offers.Length;
                    var processed = 0;
                    foreach (var offer in offers)
                    {
                        try
                        {
                            // A blank prerequisite list means a base offer, and any text makes it
                            // an add-on. For example, "A,B" gives the ids A and B, while "" gives
                            // a single empty id with IsAddOn false. Trial offers become FreeTrial,
                            // and all others become MonthToMonth.
                            var o365Offer = new O365Offer
                            {
                                DisplayName = offer.SkuTitle,
                                OfferId = offer.OfferId,
                                PrerequisiteOffersIds =
                                    offer.ProductSkuPreRequisites.Split(',').ToList(),
                                IsAddOn = !String.IsNullOrEmpty(offer.ProductSkuPreRequisites.Trim()),
                                OfferUrl = "ProductId/" + offer.ProvisioningId,
                                IsNotAvailableForPurchase = false,
                                UnitType = "Licenses",
                                Prices = offer.Prices.Select(p => new O365OfferPrice
                                {
                                    Currency = p.Currency,
                                    ErpPrice = (double) p.ErpPrice,
                                    ListPrice = (double) p.UnitPrice,
                                    OfferId = offer.OfferId
                                }).ToList(),
                                LicenseAgreementType = offer.IsTrial ? O365AgreementType.FreeTrial : O365AgreementType.MonthToMonth
                            };

                            // The stored offer is loaded with its prices so that the comparison in
                            // ImportNewCommerceOffer covers prices as well.
                            var currentOfferFromDb = GetO365OfferWithPrices(o365Offer.OfferId, true);

                            ImportNewCommerceOffer(currentOfferFromDb, o365Offer, result);
                        }
                        catch (Exception ee)
                        {
                            // One failing offer is logged and the loop carries on with the rest.
                            _taskManager.WriteError(ee, $"Error while import offer {offer.OfferId}/{offer.SkuTitle}");
                        }

                        // The counter advances on failure too, so the indicator reaches
                        // IndicatorMaximum.
                        _taskManager.IndicatorCurrent = ++processed;
                    }
                }
                catch (Exception ex)
                {
                    result.AddError("MICROSOFT_ONLINE_SERVICES_IMPORT_NEW_COMMERCE_OFFERS", ex);
                    _taskManager.WriteError(ex);
                }

                return result;
            }
        }

        /// <summary>
        /// A null stored offer means an insert, and otherwise an update happens only if the offer
        /// changed. Each write is attempted up to five times when the error matches a listed
        /// message. The info message is added inside the retried action, so it is recorded only
        /// after a successful write.
        /// </summary>
        private void ImportNewCommerceOffer(O365Offer currentOfferFromDb, O365Offer o365Offer,
            ResultObject result = null)
        {
            if (currentOfferFromDb == null) // add new offer from microsoft to db
            {
                string message = $"ADD: {o365Offer}";
                // A new offer always gets a non-null, possibly empty, resource group list before
                // insertion.
                o365Offer.ResourceGroups ??= new List<O365ResourceGroup>();
                Utils.RepeatingRunAttempts(5, EntraAccessGroupAddDelayMs, "deadlock", () =>
                {
                    AddO365Offer(o365Offer);
                    result?.InfoMessages.Add(message);
                });
                    
                _taskManager.Write(message);
            }
            else // update offer that already exists in db
            {
                // AlwaysFullQuota is not supplied by the offer source, so the stored value is
                // copied over. This keeps it out of the comparison and stops the update from
                // resetting it.
                o365Offer.AlwaysFullQuota = currentOfferFromDb.AlwaysFullQuota;
                // Unchanged offers produce no write, no info message and no log line.
                if (currentOfferFromDb.IsEqual(o365Offer)) return;

                string message = $"UPDATE: {o365Offer}";
                // Updates also retry on concurrent-update conflicts and timeouts, while inserts
                // retry only on deadlocks.
                Utils.RepeatingRunAttempts(5, EntraAccessGroupAddDelayMs,
                    new[]
                    {
                        "deadlock", "The current transaction attempted to update a record that has been updated since this transaction started",
                        "timeout"
                    }, () =>
                    {
                        UpdateO365Offer(o365Offer, false);
                        result?.InfoMessages.Add(message);
                    });
                    
                _taskManager.Write(message);
            }
        }

        /// <summary>
        /// Returns null when the default service id is zero or negative, and the caller treats that
        /// as no service.
        /// </summary>
        private MicrosoftOnlineServicesProxy GetFirstMosService()
        {
            var id = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();

            MicrosoftOnlineServicesProxy mosService = null;
            if (id > 0)
            {
                mosService = GetMicrosoftOnlineServices(id, 0);
            }

            return mosService;
        }

        /// <summary>
        /// All resource groups come from one dictionary lookup instead of a query per offer. Offers
        /// with a null id or no links get an empty list, and null rows are skipped.
        /// </summary>
        public O365Offer[] GetO365Offers()
        {
            var result = ObjectUtils.CreateListFromDataReader<O365Offer>(_dataProvider.GetO365Offers());

            var resourceGroupsByOfferId = GetAllO365OfferResourceGroupsByOffer();

            foreach (var offer in result)
            {
                if (offer == null)
                    continue;

                offer.ResourceGroups =
                    offer.OfferId != null && resourceGroupsByOfferId.TryGetValue(offer.OfferId, out var groups)
                        ? groups.Select(g => new O365ResourceGroup
                        {
                            Id = g.Id,
                            Name = g.Name
                        }).ToList()
                        : new List<O365ResourceGroup>();
            }

            return result.ToArray();
        }

        /// <summary>
        /// Links are joined to their groups and ordered by link ID, so each offer's groups keep the
        /// order in which the links were stored. ToList runs the query before grouping, so the
        /// case-insensitive GroupBy happens in memory. Offer ids that differ only by case therefore
        /// share one entry. Both sets are read without tracking because nothing is saved here.
        /// </summary>
        private Dictionary<string, List<O365ResourceGroup>> GetAllO365OfferResourceGroupsByOffer()
        {
            using (var db = _dbContextFactory.Create())
            {
                var offerLinks = db.O365OfferResourceGroups.AsNoTracking();
                var resourceGroups = db.O365ResourceGroups.AsNoTracking();

                return offerLinks
                    .Join(resourceGroups,
                        link => link.ResourceGroupId,
                        rg => rg.Id,
                        (link, rg) => new { link, rg })
                    .OrderBy(x => x.link.ID)
                    .Select(x => new
                    {
                        x.link.OfferId,
                        x.rg.Id,
                        x.rg.Name
                    })
                    .ToList()
                    .GroupBy(r => r.OfferId, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(
                        g => g.Key,
                        g => g.Select(r => new O365ResourceGroup
                        {
                            Id = r.Id,
                            Name = r.Name
                        }).ToList(),
                        StringComparer.OrdinalIgnoreCase);
            }
        }
    }
}
