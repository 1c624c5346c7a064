/*
 * Client-side proxy methods for remote payment-profile, transaction, subscription and pricing
 * operations, each one a SOAP document-literal call. Every method puts its parameters into an
 * object array in declaration order and passes that array, with an operation name equal to the
 * method's own name, to the Invoke method inherited from ServiceProxy. Methods that return data
 * read element 0 of the array Invoke gives back and cast it to the declared type. Void methods
 * discard that result. No method keeps state of its own or checks its arguments, so each call
 * stands alone.
 */
namespace TalleRex.EnterpriseServer {
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Data;
    using TalleRex.EnterpriseServer.Base.Ecommerce;
    using TalleRex.Providers.Ecommerce;
    using TalleRex.Core.Web;

    public partial class esEcommerce : TalleRex.Core.Web.ServiceProxy, IesEcommerceContract {

        /// <summary>
        /// The attribute sets the SOAP action and the request and response namespaces for this
        /// operation, with literal encoding and the parameters wrapped in one element named after
        /// the operation. Each method below repeats this pattern with its own action, so renaming
        /// an operation means changing both the action in the attribute and the name string passed
        /// to Invoke.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateCustomerPaymentProfile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile) {
            // The profile object is passed as it stands, so whatever the caller set on it is what
            // gets sent. There is no try/catch, so any exception from Invoke reaches the caller
            // unchanged.
            this.Invoke("UpdateCustomerPaymentProfile", new object[] {
                        userId,
                        customerPaymentProfile});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteCustomerPaymentProfile", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteCustomerPaymentProfile(int userId, int id) {
            // Only the user id and the profile id are sent. Nothing is returned, so the caller
            // knows the call succeeded only because it finished without an exception.
            this.Invoke("DeleteCustomerPaymentProfile", new object[] {
                        userId,
                        id});
        }

        /// <summary>
        /// With wrapped parameters, each argument is written as a child element named after its
        /// parameter. Names such as userid here and userId elsewhere are therefore not
        /// interchangeable, and renaming a parameter changes the message.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPaymentProfileTypes", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PaymentProfileType[] GetPaymentProfileTypes(int userid) {
            // Invoke takes its arguments as an array, so even a single user id is wrapped in a
            // one-element array.
            object[] results = this.Invoke("GetPaymentProfileTypes", new object[] {
                        userid});
            // Casting a null element 0 gives a null array rather than throwing, so a caller that
            // loops over the result needs a null check. An element of any other type throws
            // InvalidCastException.
            return ((PaymentProfileType[])(results[0]));
        }

        /// <summary>
        /// Sends the same single lowercase userid as GetPaymentProfileTypes but returns one value
        /// instead of an array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDefaultPaymentProfileType", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PaymentProfileType GetDefaultPaymentProfileType(int userid) {
            object[] results = this.Invoke("GetDefaultPaymentProfileType", new object[] {
                        userid});
            return ((PaymentProfileType)(results[0]));
        }

        /// <summary>
        /// This paged data source and the count operation below share the user and profile ids, but
        /// only this one takes sort and paging values.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPaymentProfileTransactionsDataSource", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows) {
            // All five values are forwarded unchanged in parameter order. For example, startRow 10
            // and maximumRows 10 arrive as exactly those numbers, and sortColumn may be null. How
            // the numbers map to rows is not decided here.
            object[] results = this.Invoke("GetPaymentProfileTransactionsDataSource", new object[] {
                        userId,
                        paymenProfileId,
                        sortColumn,
                        startRow,
                        maximumRows});
            // The result is cast straight to DataTable. A null element 0 yields null and is not
            // replaced by an empty table here.
            return ((System.Data.DataTable)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPaymentProfileTransactionsDataSourceCount", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymenProfileId) {
            // Takes the user and profile ids without the sort and paging values, so the count does
            // not depend on them.
            object[] results = this.Invoke("GetPaymentProfileTransactionsDataSourceCount", new object[] {
                        userId,
                        paymenProfileId});
            // Unboxing element 0 to int needs a boxed int. A null element throws
            // NullReferenceException, and a boxed value of another numeric type, such as a long
            // 42, throws InvalidCastException rather than converting.
            return ((int)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPaymentProfileTransactionsRow", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId) {
            // Although it returns a DataTable, this call is keyed by one transaction id. No row is
            // pulled out here, so the caller reads the row from the table itself.
            object[] results = this.Invoke("GetPaymentProfileTransactionsRow", new object[] {
                        userId,
                        transactionId});
            return ((System.Data.DataTable)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPaymentProfileBalance", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public decimal GetPaymentProfileBalance(int userid, int paymenProfileId) {
            object[] results = this.Invoke("GetPaymentProfileBalance", new object[] {
                        userid,
                        paymenProfileId});
            // The balance is unboxed straight to decimal, so element 0 must be a boxed decimal. A
            // value of 15.75m comes back as 15.75m, while a null element throws
            // NullReferenceException.
            return ((decimal)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ProcessPaymentProfilePayment", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment) {
            // The amount is sent as a decimal with no rounding or sign check here, so 19.999m goes
            // out as 19.999m. The comment may be null and is passed on as null.
            this.Invoke("ProcessPaymentProfilePayment", new object[] {
                        userId,
                        id,
                        paymentProfileId,
                        amount,
                        comment});
        }
        
        /// <summary>
        /// Unlike ProcessPaymentProfilePayment, the profile id here is nullable and attachment ids
        /// can be supplied, so this call can be made with no profile id at all.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ProcessPaymentProfileOfflinePayment", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ProcessPaymentProfileOfflinePayment(int userId, int id, System.Nullable<int> paymentProfileId, decimal amount, string comment, int[] attachmentId) {
            // A null paymentProfileId and a null or empty attachmentId array are both passed on
            // without any default put in their place.
            this.Invoke("ProcessPaymentProfileOfflinePayment", new object[] {
                        userId,
                        id,
                        paymentProfileId,
                        amount,
                        comment,
                        attachmentId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AdjustPaymentProfileBalance", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId) {
            // The amount is sent exactly as given, with no sign check, so an adjustment of -5.00m
            // goes out as -5.00m alongside the comment and attachment ids.
            this.Invoke("AdjustPaymentProfileBalance", new object[] {
                        userId,
                        id,
                        amount,
                        comment,
                        attachmentId});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/IsSameBillingDates", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsSameBillingDates(int userid) {
            object[] results = this.Invoke("IsSameBillingDates", new object[] {
                        userid});
            // A bool result is unboxed from element 0. A null element throws
            // NullReferenceException instead of reading as false.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// parentId carries XmlElement IsNullable=true, so under XmlSerializer a null is written as
        /// an explicit nil element rather than left out of the message.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSubscriptionsDataSource", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetSubscriptionsDataSource(int userId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> parentId, bool canceled) {
            // The optional parent id and the canceled flag are forwarded unchanged. For example,
            // parentId null with canceled false sends a nil parent element and false.
            object[] results = this.Invoke("GetSubscriptionsDataSource", new object[] {
                        userId,
                        parentId,
                        canceled});
            return ((System.Data.DataTable)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcSubscription", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Subscription GetEcSubscription(int userId, int id) {
            object[] results = this.Invoke("GetEcSubscription", new object[] {
                        userId,
                        id});
            // No not-found handling is added here. Whatever the service puts in element 0 is cast
            // to Subscription and handed back.
            return ((Subscription)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcSubscriptionsByUserId", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Subscription[] GetEcSubscriptionsByUserId(int userId) {
            object[] results = this.Invoke("GetEcSubscriptionsByUserId", new object[] {
                        userId});
            // A null element 0 gives a null array rather than an empty one, so callers should
            // check before iterating.
            return ((Subscription[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcSubscriptionAddons", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Subscription[] GetEcSubscriptionAddons(int userId, int parentId) {
            // parentId is a plain int here, unlike the nullable parentId of
            // GetSubscriptionsDataSource, so a parent id must always be given when listing
            // add-ons.
            object[] results = this.Invoke("GetEcSubscriptionAddons", new object[] {
                        userId,
                        parentId});
            return ((Subscription[])(results[0]));
        }
        
        /// <summary>
        /// The return attribute marks the response element as nillable. Together with the nullable
        /// return type, this lets a nil answer come back as null.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcSubscriptionIdByPackageId", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> GetEcSubscriptionIdByPackageId(int packageId) {
            object[] results = this.Invoke("GetEcSubscriptionIdByPackageId", new object[] {
                        packageId});
            // Casting a null element 0 to int? gives null instead of throwing, unlike the plain
            // int and decimal casts elsewhere. A boxed int 7 becomes 7.
            return ((System.Nullable<int>)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcSubscriptionCaption", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetEcSubscriptionCaption(int userId, int id) {
            object[] results = this.Invoke("GetEcSubscriptionCaption", new object[] {
                        userId,
                        id});
            // A null element 0 casts to a null string, so callers showing the caption should allow
            // for null.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// planid is sent under the lowercase element name planid, while the two add-on methods
        /// below send planId. Each name has to stay as it is for its own operation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPackagesWithoutSubscriptions", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid) {
            object[] results = this.Invoke("GetPackagesWithoutSubscriptions", new object[] {
                        userId,
                        planid});
            return ((PackageInfo[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPackageAddonsWithoutSubscriptions", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId) {
            object[] results = this.Invoke("GetPackageAddonsWithoutSubscriptions", new object[] {
                        packageId,
                        planId});
            return ((PackageAddonInfo[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPackageAddonsWithSubscriptions", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId) {
            // The with-subscriptions and without-subscriptions add-on queries take identical
            // arguments in identical order and differ only in the operation name. Mixing up the
            // name strings would swap the result sets without any error on this side.
            object[] results = this.Invoke("GetPackageAddonsWithSubscriptions", new object[] {
                        packageId,
                        planId});
            return ((PackageAddonInfo[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteEcSubscription", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteEcSubscription(int userId, int id) {
            // Only the user id and subscription id are sent, and nothing comes back to confirm the
            // removal.
            this.Invoke("DeleteEcSubscription", new object[] {
                        userId,
                        id});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateEcSubscription", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateEcSubscription(Subscription subscription, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> quantity) {
            // No userId is sent with this update, so the Subscription object is the only data that
            // identifies the record. quantity is optional, and a null is written as an explicit
            // nil element.
            this.Invoke("UpdateEcSubscription", new object[] {
                        subscription,
                        quantity});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSubscriptionBalance", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public decimal GetSubscriptionBalance(int userId, int id) {
            object[] results = this.Invoke("GetSubscriptionBalance", new object[] {
                        userId,
                        id});
            return ((decimal)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSubscriptionRevenue", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public decimal GetSubscriptionRevenue(int userId, int id, bool whole) {
            // whole is forwarded as a raw flag and has no meaning on this side. The decimal result
            // is unboxed, so a null element 0 throws.
            object[] results = this.Invoke("GetSubscriptionRevenue", new object[] {
                        userId,
                        id,
                        whole});
            return ((decimal)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetReactivationSurcharge", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, System.DateTime nextBillingAt) {
            // nextBillingAt is sent as the DateTime it was given, with no time zone conversion
            // here, together with the subscription and price ids.
            object[] results = this.Invoke("GetReactivationSurcharge", new object[] {
                        userId,
                        subscriptionId,
                        priceId,
                        nextBillingAt});
            return ((decimal)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetSubscriptionSurcharge", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public decimal GetSubscriptionSurcharge(Subscription subscription, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> quantity) {
            // Takes the same subscription and nullable quantity pair as UpdateEcSubscription, so
            // the same two values can be passed to both operations.
            object[] results = this.Invoke("GetSubscriptionSurcharge", new object[] {
                        subscription,
                        quantity});
            return ((decimal)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CancelEcSubscription", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CancelEcSubscription(int userId, int id, bool atEndOfPeriod, bool immediatly) {
            // atEndOfPeriod and immediatly are two independent flags sent side by side. Nothing
            // here rejects both being true or both false, so every combination is passed on.
            this.Invoke("CancelEcSubscription", new object[] {
                        userId,
                        id,
                        atEndOfPeriod,
                        immediatly});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ReactivateEcSubscription", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> quantity, System.DateTime nextBillingAt) {
            // The six values follow the parameter order, with the non-nullable paymentProfileId
            // before the nullable quantity. Unlike GetReactivationSurcharge, this call also
            // carries the payment profile and quantity.
            this.Invoke("ReactivateEcSubscription", new object[] {
                        userId,
                        id,
                        priceId,
                        paymentProfileId,
                        quantity,
                        nextBillingAt});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ProcessEcSubscriptionRefund", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ProcessEcSubscriptionRefund(int userId, int id, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> paymentProfileId, decimal amount, string comment) {
            // paymentProfileId is nullable and marked IsNullable=true, so a null is written as an
            // explicit nil element. amount and comment are forwarded unchanged.
            this.Invoke("ProcessEcSubscriptionRefund", new object[] {
                        userId,
                        id,
                        paymentProfileId,
                        amount,
                        comment});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ProcessEcSubscriptionOfflinePayment", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ProcessEcSubscriptionOfflinePayment(int userId, int id, System.Nullable<int> paymentProfileId, decimal amount, EcInvoicePayments[] invoiceAmount, string comment, int[] attachmentId, EsTransactionType transactionType, string checkNumber, bool offlineMode) {
            // Ten values go across in parameter order. invoiceAmount, an array of
            // EcInvoicePayments, travels beside the single amount, and nothing here checks that
            // they agree, so an amount of 100 with entries that add up to 90 is sent as it is.
            this.Invoke("ProcessEcSubscriptionOfflinePayment", new object[] {
                        userId,
                        id,
                        paymentProfileId,
                        amount,
                        invoiceAmount,
                        comment,
                        attachmentId,
                        transactionType,
                        checkNumber,
                        offlineMode});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AdjustSubscriptionBalance", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AdjustSubscriptionBalance(int userId, int id, decimal amount, string comment, int[] attachmentId) {
            // Matches AdjustPaymentProfileBalance argument for argument and differs only in the
            // operation name. Both ids are plain ints, so a profile id passed here by mistake
            // would not be caught on this side.
            this.Invoke("AdjustSubscriptionBalance", new object[] {
                        userId,
                        id,
                        amount,
                        comment,
                        attachmentId});
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetNewSubscriptionPrice", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TaxJarOrderPrice GetNewSubscriptionPrice(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons, System.Nullable<int> subscriptionId, TaxJarAddress address) {
            // Seven values are sent in parameter order. overridenPrice, addons, subscriptionId and
            // address may each be null and are forwarded without defaults, and the result is cast
            // from element 0.
            object[] results = this.Invoke("GetNewSubscriptionPrice", new object[] {
                        userId,
                        planId,
                        priceId,
                        overridenPrice,
                        addons,
                        subscriptionId,
                        address});
            return ((TaxJarOrderPrice)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetNewSubscriptionSurcharge", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TaxJarOrderPrice GetNewSubscriptionSurcharge(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, System.DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, System.Nullable<int> subscriptionId, TaxJarAddress address) {
            // Adds nextBillingAt and packageId to the GetNewSubscriptionPrice argument list, after
            // overridenPrice, so addons, subscriptionId and address sit at different positions
            // here. This array must follow the parameter list if either signature changes.
            object[] results = this.Invoke("GetNewSubscriptionSurcharge", new object[] {
                        userId,
                        planId,
                        priceId,
                        overridenPrice,
                        nextBillingAt,
                        packageId,
                        addons,
                        subscriptionId,
                        address});
            // The surcharge comes back as the same TaxJarOrderPrice type as the full price and is
            // cast from element 0 with no further handling.
            return ((TaxJarOrderPrice)(results[0]));
        }
    }
}
