/*
 * Breakable settings shared by every joint state: a flag plus force and torque thresholds, which
 * are stored, serialized and cloned. EngineInstancePhysXJoint.UpdateBreakableState passes them to
 * the native joint and sends zeros instead when the flag is off.
 */
using System;
using System.ComponentModel;
using CSharpFramework;
using CSharpFramework.Serialization;
using System.Runtime.Serialization;

namespace PhysXManaged
{
	[Serializable()]
	public class JointBreakableDesc : ISerializable, ICloneable
	{
		protected JointBreakableDesc(SerializationInfo si, StreamingContext sc)
		{
			this.m_bIsBreakable = si.GetBoolean("m_bIsBreakable");
			this.m_fMaxForce = si.GetSingle("m_fMaxForce");
			this.m_fMaxTorque = si.GetSingle("m_fMaxTorque");
		}

		/// <summary>
		/// Defaults leave the joint unbreakable, with both thresholds at float.MaxValue, so turning
		/// on IsBreakable alone does not make the joint break until the thresholds are lowered.
		/// </summary>
		public JointBreakableDesc()
		{
			this.m_bIsBreakable = false;
			this.m_fMaxForce = float.MaxValue;
			this.m_fMaxTorque = float.MaxValue;
		}

		[PropertyOrder(1), Description("Set this value to TRUE if the joint is breakable.")]
		public bool IsBreakable
		{
			get { return m_bIsBreakable; }
			set { m_bIsBreakable = value; }
		}

		[PropertyOrder(2), Description("Maximum force the joint can withstand without breaking. Range: (0,inf]. Only relevant if IsBreakable is TRUE.")]
		public float MaxForce
		{
			get { return m_fMaxForce; }
			set { m_fMaxForce = value; }
		}

		[PropertyOrder(3), Description("Maximum torque the joint can withstand without breaking. Range: (0,inf]. Only relevant if IsBreakable is TRUE.")]
		public float MaxTorque
		{
			get { return m_fMaxTorque; }
			set { m_fMaxTorque = value; }
		}

		public virtual void GetObjectData(SerializationInfo si, StreamingContext sc)
		{
			si.AddValue("m_bIsBreakable", this.m_bIsBreakable);
			si.AddValue("m_fMaxForce", this.m_fMaxForce);
			si.AddValue("m_fMaxTorque", this.m_fMaxTorque);
		}
		public virtual object Clone()
		{
			// MemberwiseClone gives a full independent copy here because every field is a value
			// type.
			object t_Object = this.MemberwiseClone();
			return t_Object;
		}
		protected bool m_bIsBreakable;
		protected float m_fMaxForce;
		protected float m_fMaxTorque;
	}
}
