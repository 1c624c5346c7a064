using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// A site as the service reports it.
    /// </summary>
    public class Site
    {
        public System.String SiteId {get;set;}

        public System.String SiteName {get;set;}

        public System.String SiteType {get;set;}

        public System.String Description {get;set;}

        public System.String AccountKeyCode {get;set;}

        public System.String PolicyId {get;set;}

        public System.String PolicyName {get;set;}

        public System.String PolicyDescription {get;set;}

        public System.Boolean AllKeysExpired {get;set;}

        public System.Boolean GlobalAlerts {get;set;}

        public System.Boolean GlobalOverrides {get;set;}

        public System.Boolean GlobalPolicies {get;set;}

        public System.String CreatedBy {get;set;}

        public System.String SuspendedBy {get;set;}

        public System.String DeactivatedBy {get;set;}

        public System.String CompanyComments {get;set;}

        public System.String BillingDate {get;set;}

        public System.String BillingCycle {get;set;}

        public System.String Emails {get;set;}

        public System.Boolean Device {get;set;}

        public System.Nullable<System.DateTime> EndDate {get;set;}

        public System.Boolean Suspended {get;set;}

        public System.Boolean Deactivated {get;set;}

        public System.Int32 MobileSeats {get;set;}

        public System.Int32 DevicesAllowed {get;set;}

        public System.Int32 PCsInfected24 {get;set;}

        public System.Int32 TotalEndpoints {get;set;}

        public System.Int32 AccessLevel {get;set;}

        public System.Boolean Infect {get;set;}

        public System.Collections.Generic.IEnumerable<GetGSMDetailsModule> Modules {get;set;}
    }
}
