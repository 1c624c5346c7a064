/*
 * Is a flat record of one endpoint. It holds identifiers, group and policy links, timestamps,
 * agent and OS details, network and directory fields, and status flags. None of its members
 * carries a validation attribute. Nullable types mark the values that can be absent; the plain
 * bool and DateTime-free flags always hold a value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class Endpoint
    {
        
        /// <summary>
        /// A nullable Int32, while LastScanSeq further down is a string.
        /// </summary>
        public System.Nullable<System.Int32> Seq {get;set;}
        
        public System.String EndpointId {get;set;}
        
        public System.String HostName {get;set;}
        
        public System.String GroupName {get;set;}
        
        /// <summary>
        /// FirstSeen, LastSeen, LastInfected and ModifiedDate are all nullable, so null stands for
        /// no recorded time instead of DateTime.MinValue.
        /// </summary>
        public System.Nullable<System.DateTime> FirstSeen {get;set;}
        
        public System.Nullable<System.DateTime> LastSeen {get;set;}
        
        public System.String AgentVersion {get;set;}
        
        public System.String LicenseKey {get;set;}
        
        /// <summary>
        /// Expired, VM, InfectedNow, Mac and Deactivated are plain bools, so an unset value reads
        /// as false.
        /// </summary>
        public System.Boolean Expired {get;set;}
        
        public System.String LastChangesUserId {get;set;}
        
        public System.String MachineId {get;set;}
        
        public System.String PolicyId {get;set;}
        
        public System.Boolean VM {get;set;}
        
        public System.String AgentLanguage {get;set;}
        
        public System.String FriendlyPCName {get;set;}
        
        public System.String GroupId {get;set;}
        
        public System.String PolicyName {get;set;}
        
        public System.Nullable<System.DateTime> LastInfected {get;set;}
        
        public System.Boolean InfectedNow {get;set;}
        
        /// <summary>
        /// NumUsers and MaxUsers are both nullable, so either one can be null on its own.
        /// </summary>
        public System.Nullable<System.Int32> NumUsers {get;set;}
        
        public System.Nullable<System.Int32> MaxUsers {get;set;}
        
        public System.String InternalIP {get;set;}
        
        public System.String MACAddress {get;set;}
        
        public System.String ADDomain {get;set;}
        
        public System.String ADOU {get;set;}
        
        public System.String Workgroup {get;set;}
        
        public System.String CurrentUser {get;set;}
        
        public System.Boolean Mac {get;set;}
        
        public System.String WindowsFullOS {get;set;}
        
        public System.String LastPublicIP {get;set;}
        
        public System.Boolean Deactivated {get;set;}
        
        public System.String LastScanSeq {get;set;}
        
        public System.Nullable<System.DateTime> ModifiedDate {get;set;}
        
    }
}
