/*
 * Inherits all three AddAdminRequest fields unchanged and adds none.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class AddAdminStatusRequest: AddAdminRequest
    {
    }
}
