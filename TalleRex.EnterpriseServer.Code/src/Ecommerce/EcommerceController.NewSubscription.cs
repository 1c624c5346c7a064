/*
 * Creates ecommerce subscriptions for a hosting space and its add-ons, charges for them, registers
 * or transfers any purchased domains, and summarizes a subscription's balance. NewSubscription
 * checks permissions, then resolves, reuses or creates the space and add-ons on behalf of the
 * owner. It passes the results to the data provider's NewSubscription together with
 * ChargeAndRegisterDomains as a callback. The IDs of the space and add-ons created during the call
 * are tracked in local lists, so a failure can delete them. ChargeAndRegisterDomains charges
 * before any domain operation and refunds money when domains fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
	/// <summary>
	/// EcommerceController implementation
	/// </summary>
	public partial class EcommerceController : IEcommerceController
	{
		/// <inheritdoc />
		public void NewSubscription(int userId, int planId, int priceId, TalleRex.EnterpriseServer.Base.Ecommerce.ProductOverriddenPrice overriddenPrice, int? paymentProfileId, global::System.DateTime startBillingAt, int packageId, TalleRex.EnterpriseServer.Base.Ecommerce.EcAddonInfo[] addons, int? subscriptionId, TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address)
		{
			// StartTask receives packageId as passed in; later reassignments of packageId inside
			// the lambda do not change the task's key.
			using (_taskManager.StartTask("ECOMMERCE", "NewSubscription", packageId))
			{
				// The same business error -4100 is thrown for every permission failure in this
				// method.
				if(!IsEcommerceCustomer(userId))
				{
					throw TalleRex.EnterpriseServer.Base.Common.BusinessErrorCodes.Exception(-4100);
				}
				// When overriddenPrice is non-null, only its HasValue counts and add-on overrides
				// are not examined; when it is null, any add-on carrying an overridden price
				// requires the permission.
				if((overriddenPrice != null ? overriddenPrice.HasValue : (addons != null && addons.Any(o => o?.OverridenPrice?.HasValue == true))) && !AllowChangeOverriddenPrice())
				{
					throw TalleRex.EnterpriseServer.Base.Common.BusinessErrorCodes.Exception(-4100);
				}
				var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;

				// Linking existing package add-ons requires the Administrator role or being the
				// owner, plus the site-level Space_Manage peer permission.
				if (addons != null && addons.Any(o => o.ExistingPackageAddonId > 0))
				{
					var canAttach = (_securityContext.User.IsInRole("Administrator") || owner.UserId == _securityContext.User.UserId) && _securityContext.HasPeerPerm(TalleRex.Base.Access.PeerPerm.Space_Manage, TalleRex.EnterpriseServer.Base.Users.PeerRoles.RoleAccessType.Site);
					if (!canAttach)
					{
						throw TalleRex.EnterpriseServer.Base.Common.BusinessErrorCodes.Exception(-4100);
					}
					// Only the date parts are compared, so a next billing date of today is
					// accepted.
					if (addons.Any(o => o.ExistingPackageAddonId > 0 && o.NextBillingDate.HasValue && o.NextBillingDate.Value.Date < DateTime.Now.Date))
					{
						throw new ArgumentException("The add-on Start Billing Date cannot be in the past.");
					}
				}

				// packageAddons collects every add-on ID linked to the subscription, whether
				// existing or new; createdPackageAddons holds only the new ones, so rollback never
				// deletes add-ons that existed before.
				var packageAddons = new List<int>();
				var createdPackageAddons = new List<int>();
				var activeStatus = GetActivePackageStatus(userId);
				// Stays 0 unless a new space is created; the save later receives createdPackageId
				// > 0 to flag a new space.
				var createdPackageId = 0;
				List<EcSavedSubscriptionInfo> savedSubscripts = null;
				try
				{
					// Unlike canAttach, this depends on the AllowAttachSpaceAddon setting. When it
					// is false, an add-on with ExistingPackageAddonId is handled like a new one.
					var allowAttachSpaceAddon = (_securityContext.User.IsInRole("Administrator")
						|| new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner.UserId == _securityContext.User.UserId)
						&& AllowAttachSpaceAddon();

					var addonsChangedList = new List<TalleRex.EnterpriseServer.Base.Ecommerce.EcAddonInfo>();
					// packageId is a captured variable, so the space resolved here is the one the
					// save and the callback receive.
					_securityContext.ExecuteBehalf(owner.UserId, () =>
					{
						if (subscriptionId == null)
						{
							if (allowAttachSpaceAddon && packageId > 0)
							{
								// no-op: the hosting space is explicitly selected by the customer
							}
							else
							{
								// When attaching is allowed but no packageId was given, no lookup
								// happens and a new space is created.
								var unattachedSpace = allowAttachSpaceAddon ? null : FindSingleUnattachedActiveSpace(userId, planId, activeStatus);
								if (unattachedSpace != null)
								{
									packageId = unattachedSpace.PackageId;
									_taskManager.Write($"NewSubscription: attached to the existing hosting space {packageId} (no subscription yet) instead of creating a new one");
								}
								else
								{
									// AddPackage returns a new ID or a negative business error
									// code. The chained assignment records createdPackageId so
									// rollback can delete the space; a negative value fails the
									// rollback's > 0 check.
									packageId = createdPackageId = _packageController.Value.AddPackage(userId, planId, _packageController.Value.GetHostingPlan(planId).PlanName, null, activeStatus, DateTime.Now, true).Result;
									if (packageId < 0)
									{
										throw TalleRex.EnterpriseServer.Base.Common.BusinessErrorCodes.Exception(packageId);
									}
								}
							}
						}
						else
						{
							// Expects the existing subscription to carry a package ID; Value on a
							// null PackageId throws.
							packageId = _ecommerceDataProvider.GetEcSubscription(userId, subscriptionId.Value).PackageId.Value;
						}

						foreach(var addon in addons ?? [])
						{
							// Existing add-ons are linked but not added to createdPackageAddons,
							// so rollback leaves them.
							if (allowAttachSpaceAddon && addon.ExistingPackageAddonId > 0)
							{
								packageAddons.Add(addon.ExistingPackageAddonId);
								addonsChangedList.Add(addon);
								continue;
							}
							var addonPlanId = addon.PlanId;
							// For top-level-domain quota plans, the caller's addon object gets its
							// quantity set from the domain count, e.g. 3 domains give Qty 3. No
							// domains gives error -4121.
							if (_domainRegistrarDataProvider.IsTopLevelDomainQuotaByPlanId(addonPlanId))
							{
								addon.Qty = addon.Domains?.Length ?? 0;
								if (addon.Qty == 0)
								{
									throw TalleRex.EnterpriseServer.Base.Common.BusinessErrorCodes.Exception(-4121);
								}
							}
							NewSubscriptionAddons(packageId, addonPlanId, addon.Qty, activeStatus, packageAddons, createdPackageAddons, userId);
							addonsChangedList.Add(addon);
						}
					});

					// The callback receives the saved records, and its return value becomes
					// savedSubscripts.
					savedSubscripts = _ecommerceDataProvider.NewSubscription
					(
						userId,
						planId,
						priceId,
						overriddenPrice,
						paymentProfileId,
						startBillingAt,
						addonsChangedList.ToArray(),
						packageId,
						createdPackageId > 0,
						packageAddons.ToArray(),
						createdPackageAddons.ToArray(),
						activeStatus,
						subscriptionId,
						address,
						_taskManager,
						_securityContext,
						(savedSubscripts) => ChargeAndRegisterDomains(userId, planId, priceId, overriddenPrice, paymentProfileId, startBillingAt, packageId, addons ?? [], subscriptionId, address, savedSubscripts)
					);
				}
				catch (Exception ex)
				{
					// Rollback deletes new add-ons first and then the new space. Each deletion
					// error is swallowed so every deletion is attempted, and then the original
					// exception is rethrown.
					_taskManager.WriteError(ex);
					_securityContext.ExecuteBehalf(owner.UserId, () =>
					{
						foreach(var packageAddonId in createdPackageAddons)
						{
							try
							{
								_packageController.Value.DeletePackageAddon(packageAddonId, userId);
							}
							catch
							{
							}
						}
						try
						{
							if (createdPackageId > 0)
							{
								_packageController.Value.DeletePackage(createdPackageId, null, false);
							}
						}
						catch
						{
						}
					});
					throw;
				}

				// Notifications go out only after a successful save, one per saved subscription.
				if(savedSubscripts != null)
				{
					foreach(var subscript in savedSubscripts)
					{
						SendSubscriptionAddedNotification(userId, subscript.SubscriptionId);
					}
				}
				AddChargeTask(true, true);
			}
		}

		/// <summary>
		/// Returns the only active hosting space of the user for <paramref name="planId"/> that has no
		/// subscription attached yet; returns null when none exists or when there are several.
		/// </summary>
		private TalleRex.EnterpriseServer.Base.Packages.PackageInfo FindSingleUnattachedActiveSpace(int userId, int planId, int activeStatus)
		{
			// Two candidates are enough to tell "exactly one" apart from "several": 0 gives null,
			// 1 gives that space, 2 or more give null.
			var candidates = _ecommerceDataProvider.GetPackagesWithoutSubscriptions(userId, planId)
				.Where(space => space.StatusId == activeStatus)
				.Take(2)
				.ToArray();
			return candidates.Length == 1 ? candidates[0] : null;
		}

		private List<EcSavedSubscriptionInfo> ChargeAndRegisterDomains(int userId, int planId, int priceId, TalleRex.EnterpriseServer.Base.Ecommerce.ProductOverriddenPrice overriddenPrice, int? paymentProfileId, global::System.DateTime startBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, EcSubscriptionBillingAddress address, List<EcSavedSubscriptionInfo> savedList)
		{
			// Becomes true after the first successful domain operation. From then on, failures no
			// longer delete the saved subscriptions. paymentRequired records whether money was
			// actually charged.
			var transactionStarted = false;
			var paymentRequired = false;

			try
			{
				// The base subscription is the given subscriptionId, or else the first saved
				// record with PackageAddonId 0; if neither exists it is 0.
				var baseSubscriptionId = subscriptionId ?? savedList
					.Where(o => o.PackageAddonId == 0)
					.Select(o => o.SubscriptionId)
					.FirstOrDefault();

				var paymentProfile = !paymentProfileId.HasValue ? null :
					_ecommerceDataProvider.GetCustomerPaymentProfile(userId, paymentProfileId.Value, null);

				TaxJarOrderPrice newSubscriptionSurcharge = null;
				var domainPrices = Enumerable.Range(0, 0).Select(o => new {
					Price = (ProductPrice) null, Subscript = (EcSavedSubscriptionInfo) null
				}).ToList();
				// A charge is considered only when a payment profile was supplied.
				paymentRequired = paymentProfile != null;
				TaxJarAddress taxJarAddress = null;
				if (paymentRequired)
				{
					taxJarAddress = address != null ? new TaxJarAddress()
					{
						Zip = address.Zip,
						Street = address.Street,
						City = address.City,
						State = address.State,
						Country = address.Country,
					} : null;
					domainPrices = savedList
						.Where(o => (o.AddonInfo?.Domains?.Length ?? 0) > 0)
						.Select(o => new {
							Price = GetProductPrice(o.AddonInfo.PriceId),
							Subscript = o
						})
						.ToList();
					// The surcharge is computed from the caller's add-ons. A zero total clears
					// paymentRequired, so no refunds are attempted later.
					newSubscriptionSurcharge = GetNewSubscriptionSurcharge(userId, planId, priceId, overriddenPrice, startBillingAt, packageId, addons, subscriptionId, taxJarAddress);
					if (newSubscriptionSurcharge.TotalAmount > 0M)
					{
						// Every saved subscription ID plus the base ID is charged, with duplicates
						// removed.
						if(!Charge(savedList.Select(o => o.SubscriptionId).Union(new[] { baseSubscriptionId }).Distinct().ToArray(), 0))
						{
							throw new Exception("Failed to charge subscription. Please check Audit Log for details.");
						}
					}
					else
					{
						paymentRequired = false;
					}
				}

				var savedAddonDomains = savedList.Where(o => (o.AddonInfo?.Domains?.Length ?? 0) > 0).ToArray();
				for (var i = 0; i < savedAddonDomains.Length; i ++)
				{
					var addon = savedAddonDomains[i];
					foreach (var domain in addon.AddonInfo.Domains)
					{
						try
						{
							if (!domain.IsTransfer)
							{
								_domainRegistrarController.Value.RegiseterDomain(packageId, domain.Name, addon.SubscriptionId, domain.IsPrivate);
							}
							else
							{
								_domainRegistrarController.Value.TransferrDomain(packageId, domain.Name, domain.AuthCode, addon.SubscriptionId, domain.IsPrivate);
							}
							transactionStarted = true;
						}
						catch (Exception ex)
						{
							// If no domain has succeeded yet, the whole charged total is refunded
							// and the balance adjusted. The rethrow then reaches the outer catch,
							// which deletes the saved subscriptions; refund errors are only
							// logged.
							if (!transactionStarted)
							{
								if(paymentRequired)
								{
									var requestTotal = newSubscriptionSurcharge.TotalAmount;
									try
									{
										_taskManager.Write($"Processing refund for userid {userId}, amount={requestTotal}");
										ProcessEcSubscriptionRefund(userId, baseSubscriptionId, paymentProfileId.Value, requestTotal, "Refund for failed domains");
										AdjustSubscriptionBalance(userId, baseSubscriptionId, -requestTotal, "Balance adjustment for failed domains", null);
									}
									catch (Exception refundEx)
									{
										_taskManager.WriteWarning($"ProcessEcSubscriptionRefund({userId}, {baseSubscriptionId}, {paymentProfileId}, {requestTotal}, null) failed: {refundEx}");
									}
								}
								throw;
							}
							_taskManager.WriteWarning($"Domain registrar operation failed: {ex}");
							// Once an earlier domain has succeeded, a failure only deletes this
							// record's add-on, and the loop goes on with the remaining domains,
							// including others of the same add-on.
							_securityContext.ExecuteBehalf(1, () =>
							{
								try
								{
									_packageController.Value.DeletePackageAddon(addon.PackageAddonId, userId);
								}
								catch (Exception cleanupEx)
								{
									_taskManager.WriteError(cleanupEx);
								}
							});
						}
					}
				}
				if (paymentRequired)
				{
					// The surcharge is recomputed from the saved records. If it is lower than the
					// amount charged, the difference is refunded, e.g. charged 30 and now 20 gives
					// a refund of 10.
					var currentSubscriptionSurcharge = GetNewSubscriptionSurcharge(userId, planId, priceId, overriddenPrice, startBillingAt, packageId,
						savedList.Select(o => o.AddonInfo).ToArray(), subscriptionId, taxJarAddress);
					if (currentSubscriptionSurcharge.TotalAmount < newSubscriptionSurcharge.TotalAmount)
					{
						var refundAmount = newSubscriptionSurcharge.TotalAmount - currentSubscriptionSurcharge.TotalAmount;
						try
						{
							_taskManager.Write($"Processing refund for userid {userId}, amount={refundAmount}");
							ProcessEcSubscriptionRefund(userId, baseSubscriptionId, paymentProfileId.Value, refundAmount, "Refund for failed domains");
							AdjustSubscriptionBalance(userId, baseSubscriptionId, -refundAmount, "Balance adjustment for failed domains", null);
						}
						catch (Exception refundEx)
						{
							_taskManager.WriteWarning($"ProcessEcSubscriptionRefund({userId}, {baseSubscriptionId}, {paymentProfileId}, {refundAmount}, null) failed: {refundEx}");
						}
					}
				}
				return savedList;
			}
			catch (Exception ex)
			{
				// Before any domain has succeeded, the saved subscriptions are deleted highest ID
				// first and the error is rethrown. Otherwise the error is logged and the saved
				// records are kept and returned.
				if (!transactionStarted)
				{
					foreach(var saved in savedList.OrderByDescending(o => o.SubscriptionId))
					{
						_ecommerceDataProvider.DeleteSubscriptionById(userId, saved.SubscriptionId, paymentRequired, _taskManager);
					}
					throw;
				}
				else
				{
					_taskManager.WriteWarning($"{ex}");
				}
				return savedList;
			}
		}

		private void NewSubscriptionAddons(int packageId, int addonPlanId, int quantity, int activeStatus, List<int> packageAddons, List<int> createdPackageAddons, int modifiedByUserId)
		{
			var newPackageAddonResult = _packageController.Value.AddPackageAddon(new TalleRex.EnterpriseServer.Base.Packages.PackageAddonInfo()
			{
				PackageId = packageId,
				PlanId = addonPlanId,
				Quantity = quantity,
				PurchaseDate = DateTime.Now,
				StatusId = activeStatus,
				Comments = "",
				ModifiedByUserId = modifiedByUserId,
			});

			// AddPackageAddon returns the new ID or a negative business error code; the ID is
			// recorded in both tracking lists.
			if (newPackageAddonResult.Result < 0)
			{
				throw TalleRex.EnterpriseServer.Base.Common.BusinessErrorCodes.Exception(newPackageAddonResult.Result);
			}
			packageAddons.Add(newPackageAddonResult.Result);
			createdPackageAddons.Add(newPackageAddonResult.Result);
		}
		/// <inheritdoc />
		public TalleRex.EnterpriseServer.Base.Ecommerce.SubscriptionsBriefInfo GetSubscriptionBreafInfoByPackageId(int userId, int packageId)
		{
			// The main subscription is the one without a ParentId; when none exists, an empty info
			// object is returned.
			var mainSubscript = _ecommerceDataProvider.GetEcSubscriptions(userId, packageId)
					.FirstOrDefault(s => !s.ParentId.HasValue);
			if (mainSubscript == null) return new SubscriptionsBriefInfo();

			return GetSubscriptionBriefInfo(userId, mainSubscript.Id);
		}

		/// <inheritdoc />
		public TalleRex.EnterpriseServer.Base.Ecommerce.SubscriptionsBriefInfo GetSubscriptionBriefInfo(int userId, int subscriptionId)
		{
			var notPaidInvoices = _ecommerceDataProvider.GetSubscriptionNotPaidInvoices(userId, subscriptionId);

			// Unpaid amounts on non-invoice transactions, such as unapplied payments, are summed
			// and offset against the past-due total.
			var currentAdjusts = _ecommerceDataProvider.GetTransactionsDataSourceFromDate(userId, subscriptionId, false, null)
				.Where(t => t.Type != "Invoice" && t.Unpaid > 0)
				.Sum(i => i.Unpaid);

			var terms = GetEcUserInvoiceTerm(userId)
				.TermDays;

			// Only invoices strictly older than the term count. E.g. terms 30, unpaid 100 at 40
			// days and 50 at 10 days, adjustments 30: 100 - 30 = 70. Negative results are clamped
			// to 0 below.
			var invoicesAmountPastDue = notPaidInvoices.Where(x => (DateTime.Now.Subtract(x.CreatedAt)).Days > terms)
				.Sum(item => item.UnpaidAmount.GetValueOrDefault()) - currentAdjusts;

			var balance = new SubscriptionsBriefInfo()
			{
				UserId = userId,
				CurrentBalance = GetSubscriptionBalance(userId, subscriptionId),
				InvoicesAmountPastDue = Math.Max((invoicesAmountPastDue), 0),
				OpenInvoices = notPaidInvoices.Length,
				NotAppliedPaymentsAmount = currentAdjusts,
			};

			// Next billing fields stay unset when the subscription is not found.
			var sub = _ecommerceDataProvider.GetEcSubscription(userId, subscriptionId);
			if (sub != null)
			{
				balance.NextBillingDateTime = sub.NextBillingAt;
				balance.NextBillingAmount = _ecommerceDataProvider.GetNextBillingAmountForSubscription(sub);
			}

			return balance;
		}
	}
}
