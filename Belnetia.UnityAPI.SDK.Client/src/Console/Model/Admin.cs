using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// An administrator as the service reports it.
    /// </summary>
    public class Admin
    {
        public System.String UserId {get;set;}

        public System.String Email {get;set;}

        public System.String FirstName {get;set;}

        public System.String LastName {get;set;}

        public System.String DisplayName {get;set;}

        public System.String MobileTel {get;set;}

        public System.String OfficeTel {get;set;}

        public System.String UserState {get;set;}

        public System.Int32 AccessLevel {get;set;}

        public System.Boolean BRILALINUser {get;set;}

        public System.Boolean Confirmed {get;set;}
    }
}
