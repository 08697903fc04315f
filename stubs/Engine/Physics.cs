// Stand-in for the physics SDK's joint descriptors and the engine's physics plug-in, joints,
// entities, archives and line rendering. No simulation happens; each object keeps what it was
// given.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public enum NxJointType
{
    NX_JOINT_FIXED,
    NX_JOINT_DISTANCE,
    NX_JOINT_PRISMATIC,
    NX_JOINT_REVOLUTE,
}

public enum NxRevoluteJointFlags
{
    NX_RJF_LIMIT_ENABLED = 1,
    NX_RJF_MOTOR_ENABLED = 2,
    NX_RJF_SPRING_ENABLED = 4,
}

public struct NxJointLimitDesc
{
    public float Value;
    public float Restitution;
    public float Hardness;
}

public struct NxJointLimitPairDesc
{
    public NxJointLimitDesc Low;
    public NxJointLimitDesc High;
}

public struct NxMotorDesc
{
    public float VelTarget;
    public float MaximumForce;
    public int FreeSpin;
}

public struct NxSpringDesc
{
    public float Spring;
    public float Damper;
    public float TargetValue;
}

/// <summary>
/// A joint descriptor of any type: the common part, then the type's own fields. A distance joint
/// keeps max and min distance, spring, damper and its flags at 116-136; a revolute joint its
/// limits, motor, spring and flags from 116 on.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 168)]
public unsafe struct NxJointDesc
{
    [FieldOffset(0)] public NxJointType Type;
    [FieldOffset(8)] public VisBaseEntity_cl* Actor0;
    [FieldOffset(16)] public VisBaseEntity_cl* Actor1;
    [FieldOffset(24)] public VVertex3f LocalAnchor0;
    [FieldOffset(36)] public VVertex3f LocalAnchor1;
    [FieldOffset(48)] public VVertex3f GlobalAnchor;
    [FieldOffset(60)] public VVertex3f GlobalAxis;
    [FieldOffset(116)] public NxJointLimitDesc LowLimit;
    [FieldOffset(128)] public NxJointLimitDesc HighLimit;
    [FieldOffset(140)] public NxMotorDesc Motor;
    [FieldOffset(152)] public NxSpringDesc Spring;
    [FieldOffset(164)] public int Flags;

    public static NxJointDesc* Create(NxJointType type)
    {
        NxJointDesc* pDesc = NativeHeap.New<NxJointDesc>();
        pDesc->Type = type;
        return pDesc;
    }
}

/// <summary>
/// An entity; its owner is itself.
/// </summary>
public unsafe struct VisBaseEntity_cl
{
    public VisBaseEntity_cl* m_spOwner;
    public VVertex3f m_vPosition;
    public VVertex3f m_vOrientation;
    public uint m_iVisibleBitmask;

    public static VisBaseEntity_cl* Create()
    {
        VisBaseEntity_cl* pEntity = NativeHeap.New<VisBaseEntity_cl>();
        pEntity->m_spOwner = pEntity;
        pEntity->m_iVisibleBitmask = 0xFFFFFFFF;
        return pEntity;
    }

    public void SetPosition(float x, float y, float z)
    {
        m_vPosition.x = x; m_vPosition.y = y; m_vPosition.z = z;
    }

    public void SetOrientationValues(float yaw, float pitch, float roll)
    {
        m_vOrientation.x = yaw; m_vOrientation.y = pitch; m_vOrientation.z = roll;
    }

    public void SetVisibleBitmask(uint iMask)
    {
        m_iVisibleBitmask = iMask;
    }
}

/// <summary>
/// A joint made from a descriptor; the exported object stands 8 bytes in.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 48)]
public unsafe struct vPhysXJoint
{
    [FieldOffset(0)] public int m_iRefCount;
    [FieldOffset(8)] public VTypedObject m_Object;
    [FieldOffset(16)] public NxJointDesc* m_pDesc;
    [FieldOffset(24)] public bool m_bBreakable;
    [FieldOffset(28)] public float m_fMaxForce;
    [FieldOffset(32)] public float m_fMaxTorque;

    /// <summary>
    /// A new joint with a copy of the descriptor.
    /// </summary>
    public static vPhysXJoint* Create(NxJointDesc* pDesc)
    {
        vPhysXJoint* pJoint = NativeHeap.New<vPhysXJoint>();
        pJoint->m_pDesc = NativeHeap.New<NxJointDesc>();
        *pJoint->m_pDesc = *pDesc;
        pJoint->m_iRefCount = 1;
        return pJoint;
    }

    public void SetBreakable(bool bBreakable, float fMaxForce, float fMaxTorque)
    {
        m_bBreakable = bBreakable;
        m_fMaxForce = fMaxForce;
        m_fMaxTorque = fMaxTorque;
    }

    public void Release()
    {
        m_iRefCount--;
    }
}

/// <summary>
/// An archive that counts the objects written to it and keeps the last one.
/// </summary>
public unsafe struct VArchive
{
    public int m_iObjectCount;
    public VTypedObject* m_pLastObject;

    public void WriteObject(VTypedObject* pObject)
    {
        m_iObjectCount++;
        m_pLastObject = pObject;
    }
}


/// <summary>
/// The render interface; it keeps the lines drawn with it.
/// </summary>
public unsafe struct IVRenderInterface
{
    public struct Line
    {
        public VVertex3f Start, End;
        public VColorRef Color;
    }

    static readonly Dictionary<IntPtr, List<Line>> s_Lines = new Dictionary<IntPtr, List<Line>>();

    public static IVRenderInterface* Create()
    {
        IVRenderInterface* p = NativeHeap.New<IVRenderInterface>();
        s_Lines[(IntPtr)p] = new List<Line>();
        return p;
    }

    public List<Line> Lines
    {
        get { fixed (IVRenderInterface* p = &this) return s_Lines[(IntPtr)p]; }
    }

    public void DrawLine(VVertex3f* pStart, VVertex3f* pEnd, VColorRef color)
    {
        Lines.Add(new Line { Start = *pStart, End = *pEnd, Color = color });
    }
}

/// <summary>
/// An engine plug-in; it counts how often it was started and stopped.
/// </summary>
public struct IVisPlugin_cl
{
    public int m_iInitCount;
    public int m_iDeInitCount;

    public void InitEnginePlugin() { m_iInitCount++; }
    public void DeInitEnginePlugin() { m_iDeInitCount++; }
}
