/*
 * Motor settings for a joint: target velocity, maximum force and a free-spin flag. They are
 * serialized, cloned, and copied to or from a native motor descriptor that holds the target
 * velocity at byte 0, the max force at byte 4 and an int flag at byte 8.
 */
using System;
using System.ComponentModel;
using CSharpFramework;
using CSharpFramework.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace PhysXManaged
{
	[Serializable()]
	public class JointMotorDesc : ISerializable, ICloneable
	{
		/// <summary>
		/// Values are stored as given, with no range check.
		/// </summary>
		public JointMotorDesc(float fVelTarget, float fMaxForce, [MarshalAs(UnmanagedType.U1)] bool bFreeSpin)
		{
			this.m_fVelTarget = fVelTarget;
			this.m_fMaxForce = fMaxForce;
			this.m_bFreeSpin = bFreeSpin;
		}

		/// <summary>
		/// The default target velocity is float.MaxValue with max force zero; per the MaxForce
		/// description, zero force leaves the motor disabled until a force is set.
		/// </summary>
		public JointMotorDesc()
		{
			this.m_fVelTarget = float.MaxValue;
			this.m_fMaxForce = 0.0f;
			this.m_bFreeSpin = false;
		}

		protected JointMotorDesc(SerializationInfo si, StreamingContext sc)
		{
			this.m_fVelTarget = si.GetSingle("m_fVelTarget");
			this.m_fMaxForce = si.GetSingle("m_fMaxForce");
			this.m_bFreeSpin = si.GetBoolean("m_bFreeSpin");
		}


		[PropertyOrder(1), Description("Relative velocity the motor is trying to achieve [0 to INF]. The sign of this variable determines the rotation direction.")]
		public float VelocityTarget
		{
			get { return m_fVelTarget; }
			set { m_fVelTarget = value; }
		}

		[PropertyOrder(2), Description("Maximum force (or torque) the motor can exert [0 to INF]. Zero disables the motor. Setting this to a very large value if VelocityTarget is also very large may cause unexpected results.")]
		public float MaxForce
		{
			get { return m_fMaxForce; }
			set { m_fMaxForce = value; }
		}

		[PropertyOrder(3), Description("If true, motor will not brake when it spins faster than VelocityTarget")]
		public bool FreeSpin
		{
			get { return m_bFreeSpin; }
			set { m_bFreeSpin = value; }
		}

		public unsafe void NativeToManaged(NxMotorDesc* nativeDesc)
		{
			m_fVelTarget = *((float*)nativeDesc);
			m_fMaxForce = *((float*)((byte*)nativeDesc + 4));
			// Only an exact 1 counts as free spin; 0 and any other value read back as false.
			m_bFreeSpin = *((int*)((byte*)nativeDesc + 8)) == 1;
		}

		/// <summary>
		/// The bool is written as 1 or 0, so NativeToManaged reads back the same value.
		/// </summary>
		public unsafe void ManagedToNative(NxMotorDesc* nativeDesc)
		{
			*((float*)nativeDesc) = m_fVelTarget;
			*((float*)((byte*)nativeDesc + 4)) = m_fMaxForce;
			*((int*)((byte*)nativeDesc + 8)) = m_bFreeSpin ? 1 : 0;
		}

		#region ISerializable Members

		public virtual void GetObjectData(SerializationInfo si, StreamingContext sc)
		{
			si.AddValue("m_fVelTarget", this.m_fVelTarget);
			si.AddValue("m_fMaxForce", this.m_fMaxForce);
			si.AddValue("m_bFreeSpin", this.m_bFreeSpin);
		}
		#endregion
		#region ICloneable Members
		public virtual object Clone()
		{
			// All three fields are value types, so MemberwiseClone gives an independent copy.
			object t_Object = this.MemberwiseClone();
			return t_Object;
		}
		#endregion

		protected float m_fVelTarget;
		protected float m_fMaxForce;
		protected bool m_bFreeSpin;
	}
}
