/*
 * Puts this module's five manager singletons into the editor's slots and removes them again, gives
 * native code the engine's scene manager, and binds five Lua C API functions from the shared Lua
 * library. DeInitManagedSingletons undoes InitManagedSingletons, disposing the platform manager
 * before it clears the slots.
 */
using System.Runtime.InteropServices;
using CSharpFramework;
using ManagedFramework;

/// <summary>
/// Global functions of the module's native half: the singletons it gives the editor, the engine's
/// scene manager and the Lua API it reads scripts with.
/// </summary>
internal static unsafe class Fn
{
    const string Lua = "liblua5.1.so.0";

    public static void InitManagedSingletons()
    {
        EditorManager.AssetManager = new VisionAssetManager();
        EditorManager.PlatformManager = new VisionPlatformManager();
        EditorManager.ShapeComponentManager = new EngineComponentManager();
        EditorManager.RendererNodeManager = new VisionRendererNodeManager();
        EditorManager.VisibilityBuilder = new VisionVisibilityBuilder();
    }

    public static void DeInitManagedSingletons()
    {
        // DisposeManager runs while the slot still holds the manager. The null check lets DeInit
        // run before Init, or twice.
        if (EditorManager.PlatformManager != null)
            EditorManager.PlatformManager.DisposeManager();
        EditorManager.AssetManager = null;
        EditorManager.PlatformManager = null;
        EditorManager.ShapeComponentManager = null;
        EditorManager.RendererNodeManager = null;
        EditorManager.VisibilityBuilder = null;
    }

    public static IVisSceneManager_cl* GetSceneManager()
    {
        return IVisSceneManager_cl.Instance;
    }

    [DllImport(Lua)] public static extern void lua_pushnil(lua_State* L);
    /// <summary>
    /// Pops a key and pushes the next key and value of the table at idx, returning 0 with nothing
    /// pushed once the table is done, so a walk starts with lua_pushnil.
    /// </summary>
    [DllImport(Lua)] public static extern int lua_next(lua_State* L, int idx);
    /// <summary>
    /// Passing 0 for len is a null size_t pointer, so no length is written back. The returned bytes
    /// belong to Lua.
    /// </summary>
    [DllImport(Lua)] public static extern byte* lua_tolstring(lua_State* L, int idx, nint len);
    [DllImport(Lua)] public static extern int lua_type(lua_State* L, int idx);
    /// <summary>
    /// A negative idx counts from the top of the stack, so -2 pops one value.
    /// </summary>
    [DllImport(Lua)] public static extern void lua_settop(lua_State* L, int idx);
}
