/*
 * Declares an empty class that is internal because it has no access modifier, with no members or
 * behavior.
 */
namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
    class NamespaceDoc
    {
    }
}
