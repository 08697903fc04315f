/*
 * Describes a revolute joint for editing: three enable flags plus limit, motor and spring
 * sub-descriptors, shown in a property grid in the given order. CreateNativeDesc, ManagedToNative
 * and NativeToManaged are protected overrides that create a revolute NxJointDesc, fill it from the
 * managed state and read it back. Limit values are converted between native and managed units on
 * each crossing, while motor and spring values pass through unchanged. Serialization and Clone
 * give each state its own sub-descriptor objects.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.ComponentModel;
using CSharpFramework;
using CSharpFramework.UndoRedo;

namespace PhysXManaged
{
  [Serializable]
  public class RevoluteJointState : JointStateBase
  {
    /// <summary>
    /// Reads back the keys written by GetObjectData; the 'as' casts leave a sub-descriptor null if
    /// the stored value has another type.
    /// </summary>
    protected RevoluteJointState(SerializationInfo si, StreamingContext sc) : base (si, sc)
    {
      m_bLimitEnabled = si.GetBoolean("m_bLimitEnabled");
      m_bMotorEnabled = si.GetBoolean("m_bMotorEnabled");
      m_bSpringy = si.GetBoolean("m_bSpringy");

      m_pMotorDesc = si.GetValue("m_pMotorDesc", typeof (JointMotorDesc)) as JointMotorDesc;
      m_pSpringDesc = si.GetValue("m_pSpringDesc", typeof (JointSpringDesc)) as JointSpringDesc;
      m_pLimitDesc = si.GetValue("m_pLimitDesc", typeof(JointLimitPairDesc)) as JointLimitPairDesc;
    }

    /// <summary>
    /// The three sub-descriptors are built first so they exist before any property access, then
    /// every feature is switched off; the motor velocity target is set after SetToDefault, which
    /// only touches the flags.
    /// </summary>
    public RevoluteJointState() : base()
    {
      m_pMotorDesc = new JointMotorDesc();
      m_pSpringDesc = new JointSpringDesc();
      m_pLimitDesc = new JointLimitPairDesc();

      // defaults
      this.SetToDefault();
      m_pMotorDesc.VelocityTarget = 40000.0f;    // motor moves the shaft fast around
    }

    [PropertyOrder(1)]
    [Description("True if the limits for the angular motion of the joint are enabled. Configure the limits with the parameters listed below.")]
    public bool LimitEnabled
    {
      [return : MarshalAs(UnmanagedType.U1)]
      get
      {
        return m_bLimitEnabled;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        m_bLimitEnabled = value;
      }
    }

    [PropertyOrder(2)]
    [Description("True if the motor for the joint is enabled. Configure the motor with the parameters listed below.")]
    public bool MotorEnabled
    {
      [return : MarshalAs(UnmanagedType.U1)]
      get
      {
        return m_bMotorEnabled;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        m_bMotorEnabled = value;
      }
    }

    [PropertyOrder(3)]
    [Description("Makes the joint springy. Configure the spring with the parameters listed below.")]
    public bool IsSpringy
    {
      [return : MarshalAs(UnmanagedType.U1)]
      get
      {
        return m_bSpringy;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        m_bSpringy = value;
      }
    }

    [PropertyOrder(4)]
    [Description("Configuration of the optional limit. Only relevant if LimitEnabled is set to TRUE. A revolute joint allows limits to be placed on how far it rotates around the joint axis.")]
    [TypeConverter(typeof(UndoableObjectConverter))]
    public JointLimitPairDesc LimitDescription
    {
      get
      {
        return m_pLimitDesc;
      }
      set
      {
        m_pLimitDesc = value;
      }
    }

    [PropertyOrder(5)]
    [Description("Configuration of the optional motor. Only relevant if MotorEnabled is set to TRUE.")]
    [TypeConverter(typeof(UndoableObjectConverter))]
    public JointMotorDesc MotorDescription
    {
      get
      {
        return m_pMotorDesc;
      }
      set
      {
        m_pMotorDesc = value;
      }
    }

    [PropertyOrder(6)]
    [Description("Configuration of the optional spring. Only relevant if IsSpringy is set to TRUE.")]
    [TypeConverter(typeof(UndoableObjectConverter))]
    public JointSpringDesc SpringDescription
    {
      get
      {
        return m_pSpringDesc;
      }
      set
      {
        m_pSpringDesc = value;
      }
    }

    //--- overrides ---
    public unsafe override void Visualize(IVRenderInterface* pRenderer, VVertex3f* startPos, VVertex3f* endPos, VVertex3f* jointPos, VVertex3f* jointDir)
    {
      float fDiffX = startPos->x - endPos->x;
      float fDiffY = startPos->y - endPos->y;
      float fDiffZ = startPos->z - endPos->z;
      // The cylinder width is half the distance between start and end; e.g. start (0,0,0) and end
      // (3,4,0) give sqrt(9+16)=5, so width 2.5.
      float fWidth = 0.5f * (float)Math.Sqrt(fDiffX * fDiffX + fDiffY * fDiffY + fDiffZ * fDiffZ);
      VHelpers.VisProjectedCylinder(pRenderer, jointPos, jointDir, fWidth);
    }

    [return : MarshalAs(UnmanagedType.U1)]
    public override bool SupportsRotation()
    {
      return true;
    }

    /// <summary>
    /// These keys must match those read by the deserializing constructor; the sub-descriptors are
    /// serialized as whole objects.
    /// </summary>
    public override void GetObjectData(SerializationInfo si, StreamingContext sc)
    {
      base.GetObjectData (si, sc);
      si.AddValue("m_bLimitEnabled", m_bLimitEnabled);
      si.AddValue("m_bMotorEnabled", m_bMotorEnabled);
      si.AddValue("m_bSpringy", m_bSpringy);

      si.AddValue("m_pMotorDesc", m_pMotorDesc);
      si.AddValue("m_pSpringDesc", m_pSpringDesc);
      si.AddValue("m_pLimitDesc", m_pLimitDesc);
    }

    public override object Clone()
    {

      // Assumes base.Clone returns a RevoluteJointState; otherwise pState is null and the next
      // line throws.
      RevoluteJointState pState = base.Clone() as RevoluteJointState;

      // Giving the copy its own clones of the sub-descriptors means editing one state's limits,
      // motor or spring leaves the other unchanged.
      pState.m_pMotorDesc = m_pMotorDesc.Clone() as JointMotorDesc;
      pState.m_pSpringDesc = m_pSpringDesc.Clone() as JointSpringDesc;
      pState.m_pLimitDesc = m_pLimitDesc.Clone() as JointLimitPairDesc;

      return pState;
    }

    // converts the raw memory at the given address to the managed state
    protected unsafe override void NativeToManaged(NxJointDesc* nativeDesc)
    {
      // bitfield
      int flags = nativeDesc->Flags;
      // Each flag is true when its bit is set in the native bitfield; other bits are ignored.
      m_bLimitEnabled = ((flags & ((int)NxRevoluteJointFlags.NX_RJF_LIMIT_ENABLED)) != 0);
      m_bMotorEnabled = ((flags & ((int)NxRevoluteJointFlags.NX_RJF_MOTOR_ENABLED)) != 0);
      m_bSpringy = ((flags & ((int)NxRevoluteJointFlags.NX_RJF_SPRING_ENABLED)) != 0);

      // limits
      JointLimitPairDesc pLimitDesc = m_pLimitDesc;

      // The existing LowLimit and HighLimit objects are updated in place, not replaced.
      JointLimitDesc pLowLimit = pLimitDesc.LowLimit;
      pLowLimit.Restitution = nativeDesc->LowLimit.Restitution;
      pLowLimit.Value = nativeDesc->LowLimit.Value;
      // The raw value is copied first and then converted with Utils.RadianToGrad; ManagedToNative
      // applies Utils.GradToRadian on the way back.
      pLowLimit.Value = Utils.RadianToGrad(pLowLimit.Value);

      JointLimitDesc pHighLimit = pLimitDesc.HighLimit;
      pHighLimit.Restitution = nativeDesc->HighLimit.Restitution;
      pHighLimit.Value = nativeDesc->HighLimit.Value;
      pHighLimit.Value = Utils.RadianToGrad(pHighLimit.Value);

      // motor
      JointMotorDesc pMotorDesc = m_pMotorDesc;

      pMotorDesc.VelocityTarget = nativeDesc->Motor.VelTarget;
      pMotorDesc.MaxForce = nativeDesc->Motor.MaximumForce;
      // Only a native value of exactly 1 turns FreeSpin on; 0 or any other value leaves it off.
      pMotorDesc.FreeSpin = (nativeDesc->Motor.FreeSpin == 1);

      // spring
      JointSpringDesc pSpringDesc = m_pSpringDesc;
      // Spring values, including the target value, are copied without unit conversion, unlike the
      // limit values.
      pSpringDesc.Spring = nativeDesc->Spring.Spring;
      pSpringDesc.Damper = nativeDesc->Spring.Damper;
      pSpringDesc.TargetValue = nativeDesc->Spring.TargetValue;
    }

    // converts the managed description to the raw memory at the given address
    protected unsafe override void ManagedToNative(NxJointDesc* nativeDesc)
    {
      // bitfield
      if (m_bLimitEnabled)
        nativeDesc->Flags |= (int)NxRevoluteJointFlags.NX_RJF_LIMIT_ENABLED;
      // Flag bits are only ORed in, never cleared, so a disabled feature leaves its bit as the
      // native descriptor already had it.
      if (m_bMotorEnabled)
        nativeDesc->Flags |= (int)NxRevoluteJointFlags.NX_RJF_MOTOR_ENABLED;
      if (m_bSpringy)
        nativeDesc->Flags |= (int)NxRevoluteJointFlags.NX_RJF_SPRING_ENABLED;

      // limits
      JointLimitPairDesc pLimitDesc = m_pLimitDesc;

      JointLimitDesc pLowLimit = pLimitDesc.LowLimit;
      nativeDesc->LowLimit.Restitution = pLowLimit.Restitution;
      nativeDesc->LowLimit.Value = Utils.GradToRadian(pLowLimit.Value);

      JointLimitDesc pHighLimit = pLimitDesc.HighLimit;
      nativeDesc->HighLimit.Restitution = pHighLimit.Restitution;
      nativeDesc->HighLimit.Value = Utils.GradToRadian(pHighLimit.Value);

      // motor
      JointMotorDesc pMotorDesc = m_pMotorDesc;
      nativeDesc->Motor.VelTarget = pMotorDesc.VelocityTarget;
      nativeDesc->Motor.MaximumForce = pMotorDesc.MaxForce;
      // FreeSpin is written as 1 or 0, the exact values NativeToManaged tests for.
      nativeDesc->Motor.FreeSpin = (pMotorDesc.FreeSpin ? 1 : 0);

      // spring
      JointSpringDesc pSpringDesc = m_pSpringDesc;
      nativeDesc->Spring.Spring = pSpringDesc.Spring;
      nativeDesc->Spring.Damper = pSpringDesc.Damper;
      nativeDesc->Spring.TargetValue = pSpringDesc.TargetValue;
    }

    /// <summary>
    /// Limits, motor and spring are all off.
    /// </summary>
    public void SetToDefault()
    {
      // Only the enable flags are reset; limit, motor and spring values stay as they are, so
      // re-enabling a feature restores its previous configuration.
      m_bLimitEnabled = false;
      m_bMotorEnabled = false;
      m_bSpringy = false;
    }

    protected unsafe override NxJointDesc* CreateNativeDesc()
    {
      // The native descriptor gets the revolute joint type, matching the revolute flag bits used
      // by both conversions.
      return NxJointDesc.Create(NxJointType.NX_JOINT_REVOLUTE);
    }

    protected JointLimitPairDesc m_pLimitDesc;
    protected JointMotorDesc m_pMotorDesc;
    protected JointSpringDesc m_pSpringDesc;
    protected bool m_bLimitEnabled;
    protected bool m_bMotorEnabled;
    protected bool m_bSpringy;
  }
}
