// Stand-in for the engine's particle system: effect files with their emitters, effect instances,
// and the particle manager with its resource count.
public struct VVertex2f
{
    public float x, y;
}

public struct VVertex3f
{
    public float x, y, z;
}

public struct VisStochasticalParam_cl
{
    public float m_fAverage;
    public float m_fVariation;
}

public struct VCurvePoint2D
{
    public float x, y;
    public VVertex2f vIn;
    public VVertex2f vOut;
}

public unsafe struct VCurve2D
{
    public int m_iPointCount;
    public VCurvePoint2D* m_pPoints;

    public void AllocatePoints(int iCount)
    {
        m_iPointCount = iCount;
        m_pPoints = (VCurvePoint2D*)NativeHeap.Alloc(iCount * sizeof(VCurvePoint2D));
    }
}

public unsafe struct VisParticleEmitter_cl
{
    public enum VParticleEmitterType_t
    {
        Point = 0,
        Sphere = 1,
        Box = 2,
        Cone = 3,
    }

    public VParticleEmitterType_t m_eType;
    public VVertex3f m_vPos;
    public float m_fRadius;
    public float m_fConeAngle;
    public float m_fMinConeAngle;
    public VisStochasticalParam_cl m_ParticlesPerSecond;
    public VCurve2D m_CountCurve;
    public VisStochasticalParam_cl m_FixParticleCount;
    public VisStochasticalParam_cl m_StartupFillPercentage;
    public float m_fLookupTime;
    public bool m_bUseRandomOffset;
    public VVertex2f m_fPositionHelper_Offset;
}

/// <summary>
/// Counts the resources of a manager that are alive.
/// </summary>
public struct VResourceManager
{
    public int m_iResourceCount;

    public int GetResourceCount()
    {
        return m_iResourceCount;
    }
}

public unsafe struct VisParticleManager_cl
{
    public VResourceManager m_Resources;
    static VisParticleManager_cl* s_pGlobal;

    public static VisParticleManager_cl* GlobalManager()
    {
        return s_pGlobal != null ? s_pGlobal : (s_pGlobal = NativeHeap.New<VisParticleManager_cl>());
    }
}

/// <summary>
/// A particle effect resource: alive, and counted by its manager, while it is referenced.
/// </summary>
public unsafe struct VisParticleEffectFile_cl
{
    public int m_iRefCount;
    public VisParticleManager_cl* m_pManager;
    public int m_iEmitterCount;
    public VisParticleEmitter_cl* m_pEmitters;

    public static VisParticleEffectFile_cl* Create(VisParticleManager_cl* pManager)
    {
        VisParticleEffectFile_cl* pFX = NativeHeap.New<VisParticleEffectFile_cl>();
        pFX->m_pManager = pManager;
        pManager->m_Resources.m_iResourceCount++;
        return pFX;
    }

    public void AddRef()
    {
        m_iRefCount++;
    }

    public void Release()
    {
        if (--m_iRefCount == 0)
            m_pManager->m_Resources.m_iResourceCount--;
    }

    public void SetEmitterCount(int iCount)
    {
        m_iEmitterCount = iCount;
        m_pEmitters = (VisParticleEmitter_cl*)NativeHeap.Alloc(iCount * sizeof(VisParticleEmitter_cl));
    }

    public VisParticleEffect_cl* CreateParticleEffectInstance()
    {
        fixed (VisParticleEffectFile_cl* self = &this)
        {
            VisParticleEffect_cl* pInstance = NativeHeap.New<VisParticleEffect_cl>();
            pInstance->m_pSourceFX = self;
            AddRef();
            return pInstance;
        }
    }
}

/// <summary>
/// A particle effect placed in the scene; it holds its effect file until it is disposed.
/// </summary>
public unsafe struct VisParticleEffect_cl
{
    public VisParticleEffectFile_cl* m_pSourceFX;
    public bool m_bLooped;
    public bool m_bDisposed;

    public void DisposeObject()
    {
        if (m_bDisposed)
            return;
        m_bDisposed = true;
        m_pSourceFX->Release();
    }
}

public struct IVisApp_cl
{
}

public struct IVisRenderLoop_cl
{
}
