/*
 * One limit of a joint: a restitution and a limit value that can be edited and copied to or from a
 * native limit descriptor. Rotational values are kept in degrees on the managed side and converted
 * to radians only at the native boundary.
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
	public class JointLimitDesc : ISerializable, ICloneable
	{
		public JointLimitDesc()
		{
			this.m_fRestitution = 0.0f;
			this.m_fValue = 0.0f;
		}

		protected JointLimitDesc(SerializationInfo si, StreamingContext sc)
		{
			this.m_fRestitution = si.GetSingle("m_fRestitution");
			this.m_fValue = si.GetSingle("m_fValue");
		}

		[PropertyOrder(1), Description("Specifies the limit bounce.")]
		public float Restitution
		{
			get { return m_fRestitution; }
			set { m_fRestitution = value; }
		}

		[PropertyOrder(2), Description("The angle / position beyond which the limit is active. Which side the limit restricts depends on whether this is a high or low limit. Angular: [0 to 360]. Postional: [-INF to INF].")]
		public float Value
		{
			get { return m_fValue; }
			set { m_fValue = value; }
		}

		/// <summary>
		/// Restitution is the float at byte offset 4 and the value is the float at offset 0. For a
		/// rotational limit the radians read are turned into degrees, e.g. 1.5708 becomes about 90.
		/// </summary>
		public unsafe void NativeToManaged(NxJointLimitDesc* nativeDesc, [MarshalAs(UnmanagedType.U1)] bool bIsRotationalLimit)
		{
			m_fRestitution = *((float*)((byte*)nativeDesc + 4));
			m_fValue = *((float*)nativeDesc);
			if (bIsRotationalLimit)
				m_fValue = (*((float*)nativeDesc)) * (180.0f / (float)System.Math.PI);
		}

		/// <summary>
		/// The inverse of NativeToManaged: the degree value is written first and then scaled in
		/// place in native memory, so m_fValue itself stays in degrees. For example, 180 is written
		/// as about 3.1416.
		/// </summary>
		public unsafe void ManagedToNative(NxJointLimitDesc* nativeDesc, [MarshalAs(UnmanagedType.U1)] bool bIsRotationalLimit)
		{
			*((float*)((byte*)nativeDesc + 4)) = m_fRestitution;
			*((float*)nativeDesc) = m_fValue;
			if (bIsRotationalLimit)
				*((float*)nativeDesc) = (*((float*)nativeDesc)) * ((float)System.Math.PI / 180.0f);
		}

		public virtual void GetObjectData(SerializationInfo si, StreamingContext sc)
		{
			si.AddValue("m_fRestitution", this.m_fRestitution);
			si.AddValue("m_fValue", this.m_fValue);
		}
		public virtual object Clone()
		{
			// Both fields are floats, so MemberwiseClone gives an independent copy.
			object t_Object = this.MemberwiseClone();
			return t_Object;
		}
		protected float m_fRestitution;
		protected float m_fValue;
	}
}
