// Stand-in for the engine's sound plug-in: the plug-in object of the native module, sound objects
// and sound collision meshes. No audio is played; each object keeps what it was given.

/// <summary>
/// The plug-in object as the native module (stubs/SoundPlugin) lays it out.
/// </summary>
public struct SoundEnginePlugin_cl
{
    public int m_bInitialized;
    public int m_iInitCount;
    public int m_iDeInitCount;
}

/// <summary>
/// A sound in the scene; it is a 3D object first.
/// </summary>
public unsafe struct VSoundObject
{
    public VisObject3D_cl m_Object3D;
    public sbyte* m_szFilename;
    public int iFlags;
    public float m_fYaw, m_fPitch, m_fRoll;
    public float m_fVolume;
    public float m_fFadeMin, m_fFadeMax;
    public float m_fConeInside, m_fConeOutside;
    public bool m_bPlaying;
    public float m_fStartTime;
    public bool m_bPlayInEditingMode;
    public bool m_bDisposed;

    public static int s_iSoundsAlive;

    public static VSoundObject* Create(string filename, int iFlags)
    {
        VSoundObject* pSound = NativeHeap.New<VSoundObject>();
        pSound->m_szFilename = NativeHeap.NewString(filename);
        pSound->iFlags = iFlags;
        pSound->m_fVolume = 1.0f;
        s_iSoundsAlive++;
        return pSound;
    }

    public void SetPosition(float x, float y, float z) { m_Object3D.SetPosition(x, y, z); }
    public void SetOrientation(float yaw, float pitch, float roll) { m_fYaw = yaw; m_fPitch = pitch; m_fRoll = roll; }
    public void SetVolume(float fVolume) { m_fVolume = fVolume; }
    public void Set3DFadeDistance(float fMin, float fMax) { m_fFadeMin = fMin; m_fFadeMax = fMax; }
    public void SetConeAngles(float fInside, float fOutside) { m_fConeInside = fInside; m_fConeOutside = fOutside; }

    public void Play(float fStartTime, bool bAlsoInEditingMode)
    {
        m_bPlaying = true;
        m_fStartTime = fStartTime;
        m_bPlayInEditingMode = bAlsoInEditingMode;
    }

    public bool IsPlaying() { return m_bPlaying; }
    public void Stop() { m_bPlaying = false; }

    public void DisposeObject()
    {
        if (m_bDisposed)
            return;
        m_bDisposed = true;
        m_bPlaying = false;
        s_iSoundsAlive--;
    }
}

/// <summary>
/// The collision mesh of a sound; it is a 3D object first.
/// </summary>
public unsafe struct VSoundCollisionMeshInstance
{
    public VisObject3D_cl m_Object3D;
    public VVertex3f m_vOrientation;

    public static VSoundCollisionMeshInstance* Create()
    {
        return NativeHeap.New<VSoundCollisionMeshInstance>();
    }

    public void SetPosition(float x, float y, float z) { m_Object3D.SetPosition(x, y, z); }

    public void SetOrientationValues(float yaw, float pitch, float roll)
    {
        m_vOrientation.x = yaw; m_vOrientation.y = pitch; m_vOrientation.z = roll;
    }
}
