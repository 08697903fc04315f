namespace ManagedBase
{
    /// <summary>
    /// Calls from the managed classes into their native halves.
    /// </summary>
    internal static class Managed
    {
        public static void _manBridged_ManagedBase_ManagedBase_IRCSProvider_OnActivate(bool bActive)
        {
            VisUIDC.IVRevisionControlSystem.ProviderActive = bActive;
        }
    }
}
