internal partial class Module1
{
    /// <summary>
    /// A component ID to its ID string in the engine's string table.
    /// </summary>
    internal static unsafe byte* GetComponentIDString(int iID)
    {
        return (byte*)IVObjectComponent.GetIDString(iID);
    }
}
