namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    /// <summary>
    /// Namespace documentation has to be associated with a type
    /// </summary>
    class NamespaceDoc
    {
    }
}
