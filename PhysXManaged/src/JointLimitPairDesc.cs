/*
 * A low and a high JointLimitDesc kept together and mapped onto one native limit pair. The low
 * limit uses bytes 0 (value) and 4 (restitution); the high limit uses bytes 12 (value) and 16
 * (restitution). When the pair is rotational, both limits follow the same degrees-to-radians rule
 * as JointLimitDesc. Cloning copies both limits, so a clone can be edited without changing the
 * original.
 */
using System;
using System.ComponentModel;
using CSharpFramework;
using CSharpFramework.UndoRedo;
using System.Runtime.InteropServices;
using CSharpFramework.Serialization;
using System.Runtime.Serialization;

namespace PhysXManaged
{
	[Serializable()]
	public class JointLimitPairDesc : ISerializable, ICloneable
	{
		/// <summary>
		/// Each limit is stored as a nested serialized object. The as cast leaves a field null if
		/// the stored object is not a JointLimitDesc.
		/// </summary>
		protected JointLimitPairDesc(SerializationInfo si, StreamingContext sc)
		{
			this.m_pLowLimit = si.GetValue("m_pLowLimit", typeof(PhysXManaged.JointLimitDesc)) as PhysXManaged.JointLimitDesc;
			this.m_pHighLimit = si.GetValue("m_pHighLimit", typeof(PhysXManaged.JointLimitDesc)) as PhysXManaged.JointLimitDesc;
		}

		public JointLimitPairDesc()
		{
			this.m_pLowLimit = new PhysXManaged.JointLimitDesc();
			this.m_pHighLimit = new PhysXManaged.JointLimitDesc();
		}

		[TypeConverter(typeof(UndoableObjectConverter))]
		[PropertyOrder(1), Description("The low limit (smaller value)")]
		public JointLimitDesc LowLimit
		{
			get { return m_pLowLimit; }
			set { m_pLowLimit = value; }
		}
		[TypeConverter(typeof(UndoableObjectConverter))]
		[PropertyOrder(2), Description("The high limit (larger value)")]
		public JointLimitDesc HighLimit
		{
			get { return m_pHighLimit; }
			set { m_pHighLimit = value; }
		}

		/// <summary>
		/// Writes through the existing limit objects rather than replacing them, so any reference
		/// already held to LowLimit or HighLimit sees the new values.
		/// </summary>
		public unsafe void NativeToManaged(NxJointLimitPairDesc* nativeDesc, [MarshalAs(UnmanagedType.U1)] bool bIsRotationalLimit)
		{
			JointLimitDesc pLow = this.m_pLowLimit;
			pLow.Restitution = *((float*)((byte*)nativeDesc + 4));
			pLow.Value = *((float*)nativeDesc);
			if (bIsRotationalLimit)
				pLow.Value = (*((float*)nativeDesc)) * (180.0f / (float)System.Math.PI);

			JointLimitDesc pHigh = this.m_pHighLimit;
			pHigh.Restitution = *((float*)((byte*)nativeDesc + 12 + 4));
			pHigh.Value = *((float*)((byte*)nativeDesc + 12));
			if (bIsRotationalLimit)
				pHigh.Value = (*((float*)((byte*)nativeDesc + 12))) * (180.0f / (float)System.Math.PI);
		}

		/// <summary>
		/// Converts into local copies so the managed limits keep their degree values and only the
		/// native floats hold radians; for example, a low limit of 45 is written as about 0.785.
		/// </summary>
		public unsafe void ManagedToNative(NxJointLimitPairDesc* nativeDesc, [MarshalAs(UnmanagedType.U1)] bool bIsRotationalLimit)
		{
			JointLimitDesc pLow = this.m_pLowLimit;

			*((float*)((byte*)nativeDesc + 4)) = pLow.Restitution;
			float tmpLo = pLow.Value;
			if (bIsRotationalLimit)
				tmpLo = tmpLo * ((float)System.Math.PI / 180.0f);
			*((float*)nativeDesc) = tmpLo;

			JointLimitDesc pHigh = this.m_pHighLimit;
			*((float*)((byte*)nativeDesc + 12 + 4)) = pHigh.Restitution;
			float tmpHi = pHigh.Value;
			if (bIsRotationalLimit)
				tmpHi = tmpHi * ((float)System.Math.PI / 180.0f);
			*((float*)((byte*)nativeDesc + 12)) = tmpHi;


		}

		#region ISerializable Members

		public virtual void GetObjectData(SerializationInfo si, StreamingContext sc)
		{
			si.AddValue("m_pLowLimit", this.m_pLowLimit);
			si.AddValue("m_pHighLimit", this.m_pHighLimit);
		}
		#endregion
		#region ICloneable Members
		public virtual object Clone()
		{
			// MemberwiseClone alone would leave the original and the copy sharing the two limit
			// objects, so each limit is cloned in turn.
			JointLimitPairDesc t_Object = this.MemberwiseClone() as JointLimitPairDesc;
			t_Object.m_pLowLimit = this.m_pLowLimit.Clone() as JointLimitDesc;
			t_Object.m_pHighLimit = this.m_pHighLimit.Clone() as JointLimitDesc;
			return t_Object;
		}
		#endregion

		protected JointLimitDesc m_pLowLimit;
		protected JointLimitDesc m_pHighLimit;
	}
}
