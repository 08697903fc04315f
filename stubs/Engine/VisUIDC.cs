// Stand-in for the engine's revision-control interface (native side of ManagedBase's RCS).
namespace VisUIDC
{
    /// <summary>
    /// A native revision-control object. The engine keeps the active one and whether the managed
    /// provider on top of it is active.
    /// </summary>
    public unsafe struct IVRevisionControlSystem
    {
        public static IVRevisionControlSystem* ActiveInstance;
        public static bool ProviderActive;
    }
}
