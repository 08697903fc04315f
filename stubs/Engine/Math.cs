// Stand-in for the engine's math types: plain float layouts as the decompiled code reads them.
public unsafe struct VisVector_cl
{
    public float x, y, z, w;
}

public unsafe struct VisMatrix3x3_cl
{
    public fixed float m[9];
}

public unsafe struct VisMatrix4x4_cl
{
    public fixed float m[16];
}

public struct VisBoundingBox_cl
{
    public VisVector_cl m_vMin;
    public VisVector_cl m_vMax;
}
