/*
 * Holds one license as returned by a lookup: its id, keycode, seat counts, storage size, optional
 * start and end dates, external account id and modules.
 */
using System;
using System.Collections.Generic;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model

{

   public  class GetLicenseResponse_License
   {
       public int LicenseId { get; set; } 
       public string Keycode { get; set; } 
       public int Seats { get; set; } 
       public int SeatsUsed { get; set; } 
       public int StorageGb { get; set; } 
       /// <summary>
       /// Nullable, so a license with no start or expiration date holds null instead of a default
       /// date.
       /// </summary>
       public DateTime? StartDate { get; set; } 
       public DateTime? ExpirationDate { get; set; } 
       public string ExternalAccountId { get; set; } 
       public IEnumerable<GetLicenseResponse_Module> Modules { get; set; } 

   }

}
