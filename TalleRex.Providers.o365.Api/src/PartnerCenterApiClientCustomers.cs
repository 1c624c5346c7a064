/*
 * Wraps Partner Center SDK calls for managing a customer: existence checks, usage budget, billing
 * profile read and update, creation, deletion, relationship removal, agreements and user listing.
 * Each public method resolves the customer through UserPartnerOperations.Customers.ById, using
 * either the tenant GUID as a string or a customer id string, and then issues one or more Get,
 * Patch, Update, Create or Delete calls. IsCustomerExists, UpdateProfile and CreateCustomer catch
 * PartnerException and report it through a result object, while the other methods let exceptions
 * reach the caller. Convert and Copy translate between the SDK's CustomerBillingProfile and
 * O365Profile, mapping the address State field to Region and back.
 */
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.Store.PartnerCenter;
using Microsoft.Store.PartnerCenter.Exceptions;
using Microsoft.Store.PartnerCenter.Models;
using Microsoft.Store.PartnerCenter.Models.Agreements;
using Microsoft.Store.PartnerCenter.Models.Customers;
using Microsoft.Store.PartnerCenter.Models.Usage;
using TalleRex.Providers.Common;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.Base.MicrosoftOnlineServices;


namespace TalleRex.Providers.o365.Api
{
    public class PartnerCenterApiClientCustomers : PartnerCenterApiClientBase
    {
        /// <summary>
        /// Keeps no state of its own and hands every credential and the refresh-token flag to the
        /// base class unchanged.
        /// </summary>
        public PartnerCenterApiClientCustomers(string applicationId, 
            string partnerUserName, 
            string partnerPassword, 
            string cspApplicationId, 
            string cspApplicationSecret, 
            string partnerId, 
            string refreshToken,
            bool useRefreshToken)
            : base(applicationId, partnerUserName, partnerPassword, cspApplicationId, cspApplicationSecret, partnerId, refreshToken,useRefreshToken)
        {
        }

        public BoolResult IsCustomerExists(Guid tenantId)
        {
            // The result starts out as a success, and only the catch path adds an error to it.
            var result = new BoolResult() { IsSuccess = true };
            try
            {
                var customer = UserPartnerOperations.Customers.ById(tenantId.ToString()).Get();

                // Value is true when Get returns a customer. When the lookup throws
                // PartnerException, Value is never set and the exception message is recorded
                // instead.
                result.Value = customer != null;

                return result;
            }
            catch (PartnerException ex)
            {
                result.AddError(ex.Message);
                return result;
            }
        }


        public void SetCustomerBudget(Guid tenantId, decimal budget)
        {
            var customer = UserPartnerOperations.Customers.ById(tenantId.ToString());
            // Only Amount is set on the budget sent to Patch. Nothing is caught here, so SDK
            // failures reach the caller.
            var spend = new SpendingBudget() { Amount = budget};
            customer.UsageBudget.Patch(spend);
        }

        public decimal? GetCustomerBudget(Guid tenantId)
        {
            var customer = UserPartnerOperations.Customers.ById(tenantId.ToString());

            // The nullable Amount is returned as the service reports it, so null passes through to
            // the caller.
            return customer.UsageBudget.Get().Amount;
        }

        public O365Profile GetCustomerProfile(Guid tenantId)
        {
            var customer = UserPartnerOperations.Customers.ById(tenantId.ToString());

            var readOnlyProfile = customer.Profiles.Billing.Get();

            // The profile is read fresh on every call, and Convert maps it into the caller-facing
            // shape.
            return Convert(readOnlyProfile);
        }

        private O365Profile Convert(CustomerBillingProfile billingProfile)
        {
            // The nested Address initializer has no "new", so it sets members on the Address
            // object that O365Profile.Address returns rather than assigning a new instance.
            // DefaultAddress.State is copied into Region.
            return new O365Profile()
            {
                Email = billingProfile.Email,
                CompanyName = billingProfile.CompanyName,
                Culture = billingProfile.Culture,
                Language = billingProfile.Language,
                FirstName = billingProfile.FirstName,
                LastName = billingProfile.LastName,
                Address =
                {
                    AddressLine1 = billingProfile.DefaultAddress.AddressLine1,
                    AddressLine2 = billingProfile.DefaultAddress.AddressLine2,
                    City = billingProfile.DefaultAddress.City,
                    Country = billingProfile.DefaultAddress.Country,
                    FirstName = billingProfile.DefaultAddress.FirstName,
                    LastName = billingProfile.DefaultAddress.LastName,
                    PostalCode = billingProfile.DefaultAddress.PostalCode,
                    Region = billingProfile.DefaultAddress.State,
                    PhoneNumber = billingProfile.DefaultAddress.PhoneNumber
                }
            };
        }


        public ResultObject UpdateProfile(Guid tenantId, O365Profile profile)
        {
            var result = new ResultObject() { IsSuccess = true };
            try
            {
                var customer = UserPartnerOperations.Customers.ById(tenantId.ToString());


                // Reading the current profile first means any fields that Copy does not write keep
                // the values just read when Update sends the object back.
                var readOnlyProfile = customer.Profiles.Billing.Get();

                readOnlyProfile = Copy(readOnlyProfile, profile);

                // The customer is resolved again by the same tenant id instead of reusing the
                // variable above. Both resolve to the same customer path.
                UserPartnerOperations.Customers.ById(tenantId.ToString()).Profiles.Billing.Update(readOnlyProfile);

                return result;
            }
            catch (PartnerException ex)
            {
                result.AddError(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Mutates and returns the same instance, overwriting every mapped field even when the
        /// source value is null. Region is written to State. DefaultAddress must already exist,
        /// because its members are assigned directly.
        /// </summary>
        private CustomerBillingProfile Copy(CustomerBillingProfile billingProfile, O365Profile profile)
        {
            billingProfile.Email = profile.Email;
            billingProfile.CompanyName = profile.CompanyName;
            billingProfile.Culture = profile.Culture;
            billingProfile.Language = profile.Language;
            billingProfile.FirstName = profile.FirstName;
            billingProfile.LastName = profile.LastName;
            billingProfile.DefaultAddress.AddressLine1 = profile.Address.AddressLine1;
            billingProfile.DefaultAddress.AddressLine2 = profile.Address.AddressLine2;
            billingProfile.DefaultAddress.City = profile.Address.City;
            billingProfile.DefaultAddress.Country = profile.Address.Country;
            billingProfile.DefaultAddress.FirstName = profile.Address.FirstName;
            billingProfile.DefaultAddress.LastName = profile.Address.LastName;
            billingProfile.DefaultAddress.PostalCode = profile.Address.PostalCode;
            billingProfile.DefaultAddress.State = profile.Address.Region;
            billingProfile.DefaultAddress.PhoneNumber = profile.Address.PhoneNumber;
            return billingProfile;
        }


        public O365CustomerCreateResult CreateCustomer(O365CreateCustomer profile)
        {
            var result = new O365CustomerCreateResult() { IsSuccess = true };
            try
            {
               
                // DefaultAddress is created here because Copy writes into it and does not create
                // it.
                var customer = new Microsoft.Store.PartnerCenter.Models.Customers.Customer
                {
                    CompanyProfile = new CustomerCompanyProfile { Domain = profile.Domain },
                    BillingProfile = new CustomerBillingProfile
                    {
                        DefaultAddress = new Address()
                    }                    
                };

                customer.BillingProfile = Copy(customer.BillingProfile, profile.Profile);

                // The domain is checked only after the customer object is built. If the domain
                // already exists, the method returns an error and never calls Create.
                if (UserPartnerOperations.Domains.ByDomain(profile.Domain).Exists())
                {
                    result.AddError($"Domain '{profile.Domain}' is unavailable");
                    return result;
                }

                 var created = UserPartnerOperations.Customers.Create(customer);

                // Both ids come back as strings and are parsed into Guids. A malformed value would
                // throw FormatException, which the PartnerException handler below does not catch.
                result.CustomerId = new Guid(created.Id);
                result.TenantId = new Guid(created.CompanyProfile.TenantId);

                return result;
            }
            catch (PartnerException ex)
            {
                // The exception object is passed along with its message.
                result.AddError(ex.Message,ex);

                // These lines run only when the exception carries a ServiceErrorPayload. The
                // error text is already recorded by AddError, so these lines add only the
                // service's detail messages.
                if (ex.ServiceErrorPayload != null)
                {
                    result.InfoMessages.Add(ex.ServiceErrorPayload.ErrorMessage);
                    foreach (var errData in ex.ServiceErrorPayload.ErrorData)
                    {
                        result.InfoMessages.Add(errData.ToString());
                    }
                }
                return result;
            }
        }

        public void DeleteCustomer(Guid tenantId)
        {
            // Deletion is not wrapped in a try block, so failures surface as exceptions to the
            // caller.
            UserPartnerOperations.Customers.ById(tenantId.ToString()).Delete();
        }

        public void DeletePartnerCustomerRelationship(Guid tenantId)
        {
            // The patch body sets only RelationshipToPartner to None, so the request changes just
            // the customer's relationship with the partner.
            var customer = new Customer() {RelationshipToPartner = CustomerPartnerRelationship.None};
            UserPartnerOperations.Customers.ById(tenantId.ToString()).Patch(customer);
        }

        public void CreateCustomerAgreement(string customerId, string userId, MSCloudAgreement cloudAgreement, Guid? attestationId)
        {
            // Each call fetches the template id with an extra request through
            // GetAgreementTemplateId before the agreement is created.
            var agreement = new Agreement
            {
                DateAgreed = cloudAgreement.DateAgreedUtc,
                TemplateId = GetAgreementTemplateId(),
                // The customer's enhanced attestation, when the agreement was accepted through one.
                AttestationId = attestationId,
                PrimaryContact = new Contact
                {
                    FirstName = cloudAgreement.Contact.FirstName,
                    LastName = cloudAgreement.Contact.LastName,
                    Email = cloudAgreement.Contact.Email,
                    PhoneNumber = cloudAgreement.Contact.PhoneNumber
                }
            };
            // Unlike most methods here, this one takes the customer id as a plain string rather
            // than a tenant Guid.
            UserPartnerOperations.Customers.ById(customerId).Agreements.Create(agreement);
        }

        public MSCloudAgreement[] GetCustomerAgreements(string customerId)
        {
            string agreementType = "MicrosoftCustomerAgreement";
            // Returns one MSCloudAgreement per returned item, in the same order, copying the date,
            // template id and primary contact. AttestationId is not copied into the result.
            return UserPartnerOperations
                .Customers.ById(customerId)
                .Agreements.ByAgreementType(agreementType)
                .Get().Items
                .Select(i =>
                    new MSCloudAgreement
                    {
                        DateAgreedUtc = i.DateAgreed,
                        TemplateId = i.TemplateId,
                        Contact = new AgreementContact
                        {
                            FirstName = i.PrimaryContact.FirstName,
                            LastName = i.PrimaryContact.LastName,
                            Email = i.PrimaryContact.Email,
                            PhoneNumber = i.PrimaryContact.PhoneNumber
                        }
                    })
                .ToArray();
        }

        private string GetAgreementTemplateId()
        {
            string agreementType = "MicrosoftCustomerAgreement";
            // Single requires exactly one agreement detail for this type. Zero or several items
            // make it throw InvalidOperationException, which this class does not catch.
            return UserPartnerOperations
                .AgreementDetails.ByAgreementType(agreementType)
                .Get().Items.Single()
                .TemplateId;
        }

        public List<string> GetUsers(Guid tenantId)
        {
         // Returns only each user's UserPrincipalName from the returned Items, in the order the
         // service lists them.
         return   UserPartnerOperations.Customers.ById(tenantId.ToString())
                .Users.Get().Items.Select(u => u.UserPrincipalName).ToList();
        }
    }
}
