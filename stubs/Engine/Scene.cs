// Stand-in for the engine's scene side: shader effects, surfaces, visibility zones, the scene
// manager, the remote platform and the script manager with its Lua state.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public unsafe struct VShaderEffectLib
{
    public sbyte* m_szFilename;
    static readonly Dictionary<string, IntPtr> s_Libs = new Dictionary<string, IntPtr>();

    /// <summary>
    /// The library of that file; loading the same file again gives the same library.
    /// </summary>
    public static VShaderEffectLib* Load(string filename)
    {
        IntPtr pLib;
        if (!s_Libs.TryGetValue(filename, out pLib))
        {
            VShaderEffectLib* p = NativeHeap.New<VShaderEffectLib>();
            p->m_szFilename = NativeHeap.NewString(filename);
            s_Libs[filename] = pLib = (IntPtr)p;
        }
        return (VShaderEffectLib*)pLib;
    }

    public VShaderEffectResource* GetEffect(string name)
    {
        fixed (VShaderEffectLib* self = &this)
        {
            VShaderEffectResource* p = NativeHeap.New<VShaderEffectResource>();
            p->m_pOwnerLib = self;
            p->m_szName = NativeHeap.NewString(name);
            return p;
        }
    }
}

public unsafe struct VShaderEffectResource
{
    public VShaderEffectLib* m_pOwnerLib;
    public sbyte* m_szName;

    public VCompiledEffect* CompileEffect(string paramString, int iFlags)
    {
        fixed (VShaderEffectResource* self = &this)
        {
            VCompiledEffect* p = NativeHeap.New<VCompiledEffect>();
            p->m_pSourceEffect = self;
            p->m_szParamString = NativeHeap.NewString(paramString ?? string.Empty);
            p->m_iFlags = iFlags;
            return p;
        }
    }
}

public unsafe struct VCompiledEffect
{
    public VShaderEffectResource* m_pSourceEffect;
    public sbyte* m_szParamString;
    public int m_iFlags;
}

public struct VColorRef
{
    public byte r, g, b, a;
}

[StructLayout(LayoutKind.Explicit, Size = 224)]
public struct VisSurface_cl
{
    [FieldOffset(86)] public sbyte m_iSortingKey;
    [FieldOffset(87)] public sbyte m_eLightingMethod;
    [FieldOffset(89)] public sbyte m_bDoubleSided;
    [FieldOffset(90)] public bool m_bCastStaticShadows;
    [FieldOffset(91)] public byte m_iDeferredID;
    [FieldOffset(92)] public VColorRef m_AmbientColor;
    [FieldOffset(100)] public float m_fSpecMul;
    [FieldOffset(104)] public float m_fSpecExp;
    [FieldOffset(108)] public float m_fParallaxScale;
    [FieldOffset(112)] public float m_fParallaxBias;
    [FieldOffset(116)] public float m_fAlphaTestThreshold;
    [FieldOffset(204)] public int m_eShaderMode;
    [FieldOffset(208)] public int m_iLightmapPageID;
    [FieldOffset(212)] public short m_iLightmapPageSizeX;
    [FieldOffset(214)] public short m_iLightmapPageSizeY;
    [FieldOffset(216)] public float m_fLightmapGranularity;
}

public struct VisZone_cl
{
    public int m_iIndex;
}

public unsafe struct IVisSceneManager_cl
{
    static IVisSceneManager_cl* s_pInstance;
    static readonly List<IntPtr> s_Zones = new List<IntPtr>();

    public static IVisSceneManager_cl* Instance
    {
        get { return s_pInstance != null ? s_pInstance : (s_pInstance = NativeHeap.New<IVisSceneManager_cl>()); }
    }

    public int VisibilityZoneCount
    {
        get { return s_Zones.Count; }
    }

    public VisZone_cl* GetVisibilityZone(int i)
    {
        return (VisZone_cl*)s_Zones[i];
    }

    public void AddVisibilityZone(VisZone_cl* pZone)
    {
        s_Zones.Add((IntPtr)pZone);
    }

    public void ReleaseVisibilityZones()
    {
        s_Zones.Clear();
    }
}

/// <summary>
/// The remote device the editor plays scenes on: it keeps the connection, the loaded scene and the
/// camera it was given.
/// </summary>
public unsafe struct vPlatformStubBase
{
    public bool m_bConnected;
    public sbyte* m_szSceneDir;
    public sbyte* m_szSceneName;
    public int m_iLoadCount;
    public fixed float m_Camera[6];

    public static vPlatformStubBase* Create()
    {
        return NativeHeap.New<vPlatformStubBase>();
    }

    public bool Connect()
    {
        return m_bConnected = true;
    }

    public bool LoadScene(string dir, string name)
    {
        if (!m_bConnected)
            return false;
        m_szSceneDir = NativeHeap.NewString(dir);
        m_szSceneName = NativeHeap.NewString(name);
        m_iLoadCount++;
        return true;
    }

    public void SetCamera(float x, float y, float z, float yaw, float pitch, float roll)
    {
        m_Camera[0] = x; m_Camera[1] = y; m_Camera[2] = z;
        m_Camera[3] = yaw; m_Camera[4] = pitch; m_Camera[5] = roll;
    }
}

public struct lua_State
{
}

public unsafe struct IVScriptManager
{
    public lua_State* MainState;
}

namespace ManagedWrapper
{
    public static unsafe class VScriptManager
    {
        static IVScriptManager* s_pInstance;

        [DllImport("liblua5.1.so.0")]
        static extern lua_State* luaL_newstate();

        /// <summary>
        /// The engine's script manager; its main state is a real Lua state.
        /// </summary>
        public static IVScriptManager* Instance
        {
            get
            {
                if (s_pInstance == null)
                {
                    s_pInstance = NativeHeap.New<IVScriptManager>();
                    s_pInstance->MainState = luaL_newstate();
                }
                return s_pInstance;
            }
        }
    }
}
