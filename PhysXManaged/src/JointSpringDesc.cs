/*
 * Holds the three spring parameters of a joint (spring coefficient, damper coefficient and target
 * value) as editable, serializable and cloneable managed data. NativeToManaged and ManagedToNative
 * copy the three floats unchanged to and from a native NxSpringDesc. The values persist through
 * GetObjectData and the protected deserializing constructor, which must use the same three keys.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using CSharpFramework;

namespace PhysXManaged
{
  [Serializable]
  public class JointSpringDesc : ISerializable, ICloneable
  {
    /// <summary>
    /// Deserializing constructor; it reads the keys written by GetObjectData, and SerializationInfo
    /// throws if a key is missing.
    /// </summary>
    protected JointSpringDesc(SerializationInfo si, StreamingContext sc)
    {
      m_fSpring = si.GetSingle("m_fSpring");
      m_fDamper = si.GetSingle("m_fDamper");
      m_fTargetValue = si.GetSingle("m_fTargetValue");
    }

    public JointSpringDesc(float fSpring, float fDamper, float fTargetValue)
    {
      this.m_fSpring = fSpring;
      this.m_fDamper = fDamper;
      this.m_fTargetValue = fTargetValue;
    }

    /// <summary>
    /// All three values default to zero; RevoluteJointState builds its spring descriptor with this
    /// constructor.
    /// </summary>
    public JointSpringDesc() 
    {
      m_fSpring = 0.0f;
      m_fDamper = 0.0f;
      m_fTargetValue = 0.0f;
    }

    [PropertyOrder(1)]
    [Description("Spring coefficient (0 to inf). The higher the value, the more springy the joint is.")]
    public float Spring
    {
      get
      {
        return m_fSpring;
      }
      set
      {
        m_fSpring = value;
      }
    }

    [PropertyOrder(2)]
    [Description("Damper coefficient (0 to inf).")]
    public float Damper
    {
      get
      {
        return m_fDamper;
      }
      set
      {
        m_fDamper = value;
      }
    }

    [PropertyOrder(3)]
    [Description("Target value (angle/position) of spring where the spring force is zero. [Angular: -PI to PI, Positional: -INF to INF]")]
    public float TargetValue
    {
      get
      {
        return m_fTargetValue;
      }
      set
      {
        m_fTargetValue = value;
      }
    }

    /// <summary>
    /// Overwrites all three fields from the native struct without conversion or range checks; the
    /// pointer must address a valid struct.
    /// </summary>
    public unsafe void NativeToManaged(NxSpringDesc* nativeDesc)
    {
      m_fSpring = nativeDesc->Spring;
      m_fDamper = nativeDesc->Damper;
      m_fTargetValue = nativeDesc->TargetValue;
    }

    public unsafe void ManagedToNative(NxSpringDesc* nativeDesc)
    {
      nativeDesc->Spring = m_fSpring;
      nativeDesc->Damper = m_fDamper;
      nativeDesc->TargetValue = m_fTargetValue;
    }

    // impl of ISerializable
    public virtual void GetObjectData(SerializationInfo si, StreamingContext sc)
    {
      si.AddValue("m_fSpring", m_fSpring);
      si.AddValue("m_fDamper", m_fDamper);
      si.AddValue("m_fTargetValue", m_fTargetValue);
    }

    // Impl of ICloneable
    public virtual object Clone()
    {
      // A shallow copy is a full copy here, because the only fields are floats.
      return MemberwiseClone();
    }

    protected float m_fSpring;
    protected float m_fDamper;
    protected float m_fTargetValue;
  }
}
