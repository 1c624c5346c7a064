using System;

// Result types that the provider interfaces name but no line of the first commit fills or
// reads; they carry no members until a caller needs one.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    [Serializable]
    public class NewCommercePrice
    {
    }
}
