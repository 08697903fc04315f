namespace ManagedBase
{
    /// <summary>
    /// Calls from the managed classes into their native halves.
    /// </summary>
    internal static class Managed
    {
        public static void OnRCSProviderActivate(bool bActive)
        {
            VisUIDC.IVRevisionControlSystem.ProviderActive = bActive;
        }
    }
}
