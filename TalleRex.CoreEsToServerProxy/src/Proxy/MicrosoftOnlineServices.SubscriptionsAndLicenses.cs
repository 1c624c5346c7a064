/*
 * Forwards Microsoft Online Services subscription, license, user-attribute sync, entitlement,
 * domain DNS and offer-detail operations to a remote server and returns its answers as typed
 * objects. Each method packs its arguments into one body object, sends it through the inherited
 * SendPostRequestAsync or SendGetRequestAsync to an address taken from EnviromentHelper, and
 * blocks on the call with AsyncHelpers.RunSync. Every method checks IsSuccess and throws a plain
 * Exception carrying response.Error on failure, so callers get either the server's data or an
 * exception. The methods in this part keep no fields of their own, so none needs another to have
 * been called first.
 */
namespace TalleRex.CoreEsToServerProxy.Proxy
{
    using TalleRex.Core.Common.Extensions;
    using TalleRex.Providers.Base.HostedSolution;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Providers.Base.DNS;
    using TalleRex.Providers.Base.MicrosoftOnlineServices;
    using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
    using TalleRex.CoreEsToServerProxy.Proxy.Base;
    using TalleRex.Base.BaseProxy.Base.Models;
    using System;
    using System.Collections.Generic;

    public partial class MicrosoftOnlineServices : ServiceProxy
    {
		#region GetMosSubscriptions
        /// <summary>
        /// Sends the organization settings, the offer and its parent offers in one request and
        /// returns the deserialized array exactly as the server sent it, with no further checks or
        /// copying.
        /// </summary>
        public MosSubscription[] GetMosSubscriptions(OrganizationO365Settings orgSettings,
            O365Offer offer, O365Offer[] parentOffers)
        {
            // RunSync blocks the calling thread until the request task completes, which lets this
            // class expose synchronous methods over the async base calls.
            ApiResponse<MosSubscription[]> response = AsyncHelpers.RunSync(() =>
            {
                // The anonymous object's property names come from the local names, so renaming a
                // parameter here changes the member name handed to SendPostRequestAsync.
                return this.SendPostRequestAsync<MosSubscription[]>(EnviromentHelper.GetMosSubscriptions
                , new { orgSettings, offer, parentOffers });
            });
            // Every request in this class is followed by this check; the thrown Exception holds
            // only the server's Error text, with no status code or inner exception.
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }
		#endregion GetMosSubscriptions

		#region CreatMosOrder
        /// <summary>
        /// Uses the non-generic SendPostRequestAsync, so success is the only outcome checked and
        /// nothing comes back to the caller.
        /// </summary>
        public void CreatMosOrder(OrganizationO365Settings orgSettings, O365Offer offer,
            int quantity, O365Offer[] parentOffers)
        {
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync(EnviromentHelper.CreatMosOrder
                , new { orgSettings, offer, quantity, parentOffers });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }
		#endregion CreatMosOrder

		#region AssignLicenseToUser
        /// <summary>
        /// The server answers with a string, which is converted to a Guid by the ToGuid extension
        /// before being returned.
        /// </summary>
        public Guid AssignLicenseToUser(OrganizationUser user, OrganizationO365Settings orgSettings,
            O365Offer offer)
        {
            ApiResponse<string> response = AsyncHelpers.RunSync(() =>
                {
                    return this.SendPostRequestAsync<string>(EnviromentHelper.AssignLicenseToUser
                    , new { user, orgSettings, offer });
                });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToGuid();
        }

        /// <summary>
        /// Sends all users in one request; the settings member is named settings here, while the
        /// single-user call sends orgSettings, so the two bodies use different member names.
        /// </summary>
        public BulkAssignResult AssignLicenseToUsers(OrganizationUser[] users, OrganizationO365Settings settings,
            O365Offer offer)
        {
            ApiResponse<BulkAssignResult> response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync<BulkAssignResult>(EnviromentHelper.AssignLicenseToUsers
                , new { users, settings, offer });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }
		#endregion AssignLicenseToUser

		#region GetADUsersFromAADUsers
        /// <summary>
        /// Sends the settings together with the user array and returns the server's own array of
        /// OrganizationUser objects rather than changing the ones passed in.
        /// </summary>
        public OrganizationUser[] GetADUsersFromAADUsers(OrganizationO365Settings o365Settings, OrganizationUser[] users)
        {
            ApiResponse<OrganizationUser[]> response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync<OrganizationUser[]>(EnviromentHelper.GetADUsersFromAADUsers
                , new { o365Settings, users });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }
		#endregion GetADUsersFromAADUsers

		#region SyncUserAttributes
        /// <summary>
        /// The user and the manager are each identified by a principal name and an object id
        /// string, all forwarded unchanged together with the syncImmutableId flag.
        /// </summary>
        public void SyncUserAttributes(string userPrincipalName, string azureObjectId, string managerPrincipalName, string managerAzureObjectId
                        , OrganizationO365Settings o365Settings, bool syncImmutableId)
        {
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync(EnviromentHelper.SyncUserAttributes
                    , new { userPrincipalName, azureObjectId, managerPrincipalName, managerAzureObjectId
                        , o365Settings, syncImmutableId});
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }
        /// <summary>
        /// Same body as SyncUserAttributes plus the whole orgUser object, sent to its own endpoint.
        /// </summary>
        public void SyncUserAttributesFromOrgUser(OrganizationUser orgUser, string userPrincipalName, string azureObjectId, string managerPrincipalName, string managerAzureObjectId, OrganizationO365Settings o365Settings, bool syncImmutableId)
        {
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync(EnviromentHelper.SyncUserAttributesFromOrgUser
                    , new { orgUser, userPrincipalName, azureObjectId, managerPrincipalName, managerAzureObjectId, o365Settings, syncImmutableId });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Carries only the user object, its identifiers and the settings: no manager fields and no
        /// immutable-id flag.
        /// </summary>
        public void SyncUserEmptyAttributesFromOrgUser(OrganizationUser orgUser, string userPrincipalName, string azureObjectId, OrganizationO365Settings o365Settings)
        {
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync(EnviromentHelper.SyncUserEmptyAttributesFromOrgUser
                    , new { orgUser, userPrincipalName, azureObjectId, o365Settings });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Sends a single mobile phone value together with the identifiers needed to locate the
        /// user.
        /// </summary>
        public void SyncUserMobilePhone(OrganizationO365Settings o365Settings, string userPrincipalName, string azureObjectId, string mobilePhone)
        {
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync(EnviromentHelper.SyncUserMobilePhone
                    , new { o365Settings, userPrincipalName, azureObjectId, mobilePhone });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// The only sync call that returns data: the server's string is passed back unchanged, and
        /// checkOnly is forwarded as given.
        /// </summary>
        public string SyncUserAttributesRemoteEmptyOnly(string userPrincipalName, string azureObjectId, OrganizationO365Settings o365Settings, bool checkOnly)
            {
                ApiResponse<string> response = AsyncHelpers.RunSync(() =>
                {
                    return this.SendPostRequestAsync<string>(EnviromentHelper.SyncUserAttributesRemoteEmptyOnly
                        , new { userPrincipalName, azureObjectId, o365Settings, checkOnly });
                });
                if (!response.IsSuccess)
                {
                    throw new Exception(response.Error);
                }
                return response.Data;
            }
		#endregion SyncUserAttributes

		#region ChangeUserLicense
        /// <summary>
        /// Both offers go in one request, so adding one license and removing the other is a single
        /// server call; the string reply is turned into a Guid with ToGuid.
        /// </summary>
        public Guid ChangeUserLicense(string userPrincipalName, string azureObjectId,
            OrganizationO365Settings settings, O365Offer offerToAdd, O365Offer offerToRemove)
        {
            ApiResponse<string> response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync<string>(EnviromentHelper.ChangeUserLicense
                , new { userPrincipalName, azureObjectId, settings, offerToAdd, offerToRemove });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToGuid();
        }
		#endregion ChangeUserLicense

		#region RemoveLicenseFromUser
        /// <summary>
        /// Returns nothing; a failed removal surfaces only as the thrown Exception.
        /// </summary>
        public void RemoveLicenseFromUser(string userPrincipalName, string azureObjectId,
            OrganizationO365Settings orgSettings, O365Offer offer)
        {
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync(EnviromentHelper.RemoveLicenseFromUser
                , new { userPrincipalName, azureObjectId, orgSettings, offer });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }
		#endregion RemoveLicenseFromUser

		#region GetUserO365Licenses
        /// <summary>
        /// Looks up one user by principal name and object id and returns the server's license array
        /// as is.
        /// </summary>
        public O365UserLicense[] GetUserO365Licenses(string userPrincipalName, string azureObjectId, OrganizationO365Settings orgSettings)
        {
            ApiResponse<O365UserLicense[]> response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync<O365UserLicense[]>(EnviromentHelper.GetUserO365Licenses
                , new { userPrincipalName, azureObjectId, orgSettings });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Bulk form of GetUserO365Licenses: one request for all users, answered as a single flat
        /// List rather than one array per user.
        /// </summary>
        public List<O365UserLicense> GetUsersO365Licenses(OrganizationUser[] users, OrganizationO365Settings orgSettings)
        {
            ApiResponse<List<O365UserLicense>> response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync<List<O365UserLicense>>(EnviromentHelper.GetUsersO365Licenses
                , new { users, orgSettings });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The settings object itself is the request body instead of being wrapped in an anonymous
        /// object, so the body holds settings' own members and not a property named settings.
        /// </summary>
        public List<O365Entitlement> GetO365Entitlements(OrganizationO365Settings settings)
        {
            ApiResponse<List<O365Entitlement>> response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync<List<O365Entitlement>>(EnviromentHelper.GetO365Entitlements, settings);
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the domain name with the settings and returns the DNS records the server lists for
        /// that domain.
        /// </summary>
        public List<DnsRecord> GetO365DomainDnsRecords(string domain, OrganizationO365Settings settings)
        {
            ApiResponse<List<DnsRecord>> response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync<List<DnsRecord>>(EnviromentHelper.GetO365DomainDnsRecords
                , new { domain, settings });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

		#endregion GetUserO365Licenses

		#region GetUserO365ServicePlans
        /// <summary>
        /// skuId is sent alongside the user identifiers so the server can return the service plans
        /// of that one license.
        /// </summary>
        public List<O365LicenseServicePlan> GetUserO365ServicePlans(string userPrincipalName, string azureObjectId, OrganizationO365Settings orgSettings, Guid skuId)
        {
            ApiResponse<List<O365LicenseServicePlan>> response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync<List<O365LicenseServicePlan>>(EnviromentHelper.GetUserO365ServicePlans
                , new { userPrincipalName, azureObjectId, orgSettings, skuId });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the caller's license array, with whatever service plans it holds, back to the
        /// server in one request.
        /// </summary>
        public void UpdateUserLicensesServicePlans(string userPrincipalName
                                        , string azureObjectId
                                        , OrganizationO365Settings orgSettings
                                        , O365UserLicense[] licenses)
        {
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync(EnviromentHelper.UpdateUserLicensesServicePlans
                , new { userPrincipalName, azureObjectId, orgSettings, licenses });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }
		#endregion GetUserO365ServicePlans

		#region UpdateSubscriptionQuantity
        /// <summary>
        /// Sends the offer, the new quantity and the subscription action, and returns a
        /// subscription id when the server provides one.
        /// </summary>
        public Guid? UpdateOfferLicenseQuantity(OrganizationO365Settings orgSettings,
            O365Offer offer, int quantity, SubscriptionStateAction subscriptionAction)
        {
            ApiResponse<string> response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync<string>(EnviromentHelper.UpdateOfferLicenseQuantity
                , new { orgSettings, offer, quantity, subscriptionAction });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            // The id comes back as a string that may be null.
            var subscriptionId = response.Data;
            // A null reply maps straight to a null Guid?, so ToNullableGuid is only called on a
            // non-null string.
            if (subscriptionId == null)
            {
                return null;
            }
            return subscriptionId.ToNullableGuid();
        }
        #endregion UpdateSubscriptionQuantity

        #region UpdateSubscriptionQuantity
        /// <summary>
        /// Identifies the subscription by its id string instead of by an offer, otherwise sending
        /// the same settings, quantity and action members.
        /// </summary>
        public void UpdateSubscriptionQuantity(OrganizationO365Settings orgSettings,
            string subscriptionId, int quantity, SubscriptionStateAction subscriptionAction)
        {
            ApiResponse response = AsyncHelpers.RunSync(() =>
            {
                return this.SendPostRequestAsync(EnviromentHelper.UpdateSubscriptionQuantity
                , new { orgSettings, subscriptionId, quantity, subscriptionAction });
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }
        #endregion UpdateSubscriptionQuantity

        #region GetOfferInfo
        /// <summary>
        /// Uses a GET request, so the offer id is placed in the request address built by
        /// EnviromentHelper.GetO365OfferDetail rather than in a body.
        /// </summary>
        public O365Offer GetO365OfferDetail(string offerId)
        {
            ApiResponse<O365Offer> response = AsyncHelpers.RunSync(() =>
            {
                return this.SendGetRequestAsync<O365Offer>(EnviromentHelper.GetO365OfferDetail(offerId));
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Takes no arguments and returns the full array of offer details from a fixed GET address.
        /// </summary>
        public O365Offer[] GetO365OffersDetail()
        {
            ApiResponse<O365Offer[]> response = AsyncHelpers.RunSync(() =>
            {
                return this.SendGetRequestAsync<O365Offer[]>(EnviromentHelper.GetO365OffersDetail);
            });
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }
		#endregion GetOfferInfo
	}
}
