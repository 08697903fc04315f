/*
 * Holds the editable settings of a distance joint (min and max separation, whether each is
 * enforced, and the spring values) and moves them between serialized keys, cloned copies and a
 * native joint descriptor. JointStateBase.GetNativeDesc calls CreateNativeDesc to get a
 * distance-type descriptor and then ManagedToNative to fill it, while SetFromNativeDesc reads it
 * back through NativeToManaged. Both native methods use the same byte offsets and flag bits, so
 * changing one without the other breaks the round trip.
 */
using System;
using System.ComponentModel;
using CSharpFramework;
using CSharpFramework.UndoRedo;
using System.Runtime.Serialization;
using CSharpFramework.Serialization;

namespace PhysXManaged
{
	[Serializable()]
	public partial class DistanceJointState : JointStateBase
	{
		/// <summary>
		/// The base reads the breakable settings first. Each key here must match a key written in
		/// GetObjectData, because GetSingle and GetBoolean throw when a key is missing.
		/// </summary>
		protected DistanceJointState(SerializationInfo si, StreamingContext sc)
			: base(si, sc)
		{
			this.m_fMaxDistance = si.GetSingle("m_fMaxDistance");
			this.m_fMinDistance = si.GetSingle("m_fMinDistance");
			this.m_bMaxDistanceEnabled = si.GetBoolean("m_bMaxDistanceEnabled");
			this.m_bMinDistanceEnabled = si.GetBoolean("m_bMinDistanceEnabled");
			this.m_bSpringy = si.GetBoolean("m_bSpringy");
			this.m_fSpringCoefficient = si.GetSingle("m_fSpringCoefficient");
			this.m_fSpringDamper = si.GetSingle("m_fSpringDamper");
		}

		/// <summary>
		/// New states start with neither distance enforced, no spring, and every number at zero.
		/// </summary>
		public DistanceJointState()
		{
			this.SetToDefault();
		}

		[PropertyOrder(1), Description("true if the joint enforces the minimum separate distance.")]
		public bool MinDistanceEnabled
		{
			get { return m_bMinDistanceEnabled; }
			set { m_bMinDistanceEnabled = value; }
		}

		[PropertyOrder(2), Description("True if the joint enforces the maximum separate distance.")]
		public bool MaxDistanceEnabled
		{
			get { return m_bMaxDistanceEnabled; }
			set { m_bMaxDistanceEnabled = value; }
		}

		/// <summary>
		/// The setters do not clamp to the ranges given in the descriptions, and they do not keep
		/// min below max; values are stored as given and written to the native descriptor
		/// unchanged.
		/// </summary>
		[PropertyOrder(3), Description("The minimum rest length of the rope or rod between the two anchor points. Range: 0 to maxDistance.")]
		public float MinDistance
		{
			get { return m_fMinDistance; }
			set { m_fMinDistance = value; }
		}

		[PropertyOrder(4), Description("The maximum rest length of the rope or rod between the two anchor points.. Range: minDistance to inf.")]
		public float MaxDistance
		{
			get { return m_fMaxDistance; }
			set { m_fMaxDistance = value; }
		}

		[PropertyOrder(5), Description("Makes the joint springy. Configure the spring with the SpringCoefficient and SpringDamper properties.")]
		public bool IsSpringy
		{
			get { return m_bSpringy; }
			set { m_bSpringy = value; }
		}

		[PropertyOrder(6), Description("Spring coefficient (0 to inf). The higher the value, the more springy the joint is.")]
		public float SpringCoefficient
		{
			get { return m_fSpringCoefficient; }
			set { m_fSpringCoefficient = value; }
		}

		[PropertyOrder(7), Description("Damper coefficient (0 to inf).")]
		public float SpringDamper
		{
			get { return m_fSpringDamper; }
			set { m_fSpringDamper = value; }
		}

		// visualization: double beam if spring is activated, otherwise single beam
		public unsafe override void Visualize(IVRenderInterface* pRenderer, VVertex3f* startPos, VVertex3f* endPos, VVertex3f* jointPos, VVertex3f* jointDir)
		{
			if ( m_bSpringy )
			{
				// double beam
				Module1.DrawDoubleBeam(pRenderer, startPos, endPos);
			}
			else
			{
				// single beam
				Module1.DrawBeam(pRenderer, startPos, endPos);
			}
		}

		#region ISerializable Members

		/// <summary>
		/// Writes the base keys first, then the seven distance keys that the serialization
		/// constructor reads back.
		/// </summary>
		public override void GetObjectData(SerializationInfo si, StreamingContext sc)
		{
			base.GetObjectData(si, sc);

			si.AddValue("m_fMaxDistance", this.m_fMaxDistance);
			si.AddValue("m_fMinDistance", this.m_fMinDistance);
			si.AddValue("m_bMaxDistanceEnabled", this.m_bMaxDistanceEnabled);
			si.AddValue("m_bMinDistanceEnabled", this.m_bMinDistanceEnabled);
			si.AddValue("m_bSpringy", this.m_bSpringy);
			si.AddValue("m_fSpringCoefficient", this.m_fSpringCoefficient);
			si.AddValue("m_fSpringDamper", this.m_fSpringDamper);
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// base.Clone uses MemberwiseClone, which keeps the runtime type, so the cast succeeds and
		/// all seven value fields are already copied; only the breakable settings get a separate
		/// copy, made in the base.
		/// </summary>
		public override object Clone()
		{
			DistanceJointState t_Object = base.Clone() as DistanceJointState;
			return t_Object;
		}

		#endregion

		/// <summary>
		/// Reads the floats at byte offsets 116 and 120 as max and min distance, and those at 124
		/// and 128 as spring coefficient and damper. The int at 136 holds flags: bit 0 is max
		/// enforced, bit 1 min enforced, bit 2 springy. For example, flags 6 give min enforced and
		/// springy, with max not enforced.
		/// </summary>
		protected unsafe override void NativeToManaged(NxJointDesc* nativeDesc)
		{
			m_fMaxDistance = *((float*)((byte*)nativeDesc + 116));
			m_fMinDistance = *((float*)((byte*)nativeDesc + 120));
			m_bMinDistanceEnabled = ((*((int*)((byte*)nativeDesc + 136)) >> 1) & 1) != 0;
			m_bMaxDistanceEnabled = (*((int*)((byte*)nativeDesc + 136)) & 1) != 0;
			m_bSpringy = ((*((int*)((byte*)nativeDesc + 136)) >> 2) & 1) != 0;
			m_fSpringCoefficient = *((float*)((byte*)nativeDesc + 124));
			m_fSpringDamper = *((float*)((byte*)nativeDesc + 128));
		}

		/// <summary>
		/// Mirrors NativeToManaged at the same offsets. The flag int is cleared first so that bits
		/// left in the descriptor do not survive. Min then assigns 2 instead of OR-ing it in, which
		/// works only because it runs right after the clear and before the other two bits are
		/// OR-ed. Example: min and max enabled, not springy, gives 2|1 = 3.
		/// </summary>
		protected unsafe override void ManagedToNative(NxJointDesc* nativeDesc)
		{
			*((float*)((byte*)nativeDesc + 116)) = m_fMaxDistance;
			*((float*)((byte*)nativeDesc + 120)) = m_fMinDistance;
			// reset flags to zero
			*((int*)((byte*)nativeDesc + 136)) = 0;
			// enable flags if neccessary
			if (m_bMinDistanceEnabled)
				*((int*)((byte*)nativeDesc + 136)) = 2;
			if (m_bMaxDistanceEnabled)
				*((int*)((byte*)nativeDesc + 136)) = *((int*)((byte*)nativeDesc + 136)) | 1;
			if (m_bSpringy)
				*((int*)((byte*)nativeDesc + 136)) = *((int*)((byte*)nativeDesc + 136)) | 4;

			*((float*)((byte*)nativeDesc + 124)) = m_fSpringCoefficient;
			*((float*)((byte*)nativeDesc + 128)) = m_fSpringDamper;
		}

		protected float m_fMaxDistance;
		protected float m_fMinDistance;
		protected bool m_bMaxDistanceEnabled;
		protected bool m_bMinDistanceEnabled;
		protected bool m_bSpringy;
		protected float m_fSpringCoefficient;
		protected float m_fSpringDamper;

		/// <summary>
		/// Neither distance is enforced and the joint is not springy.
		/// </summary>
		public void SetToDefault()
		{
			m_fMinDistance = 0.0f;
			m_fMaxDistance = 0.0f;
			m_bMinDistanceEnabled = false;
			m_bMaxDistanceEnabled = false;
			m_bSpringy = false;
			m_fSpringCoefficient = 0.0f;
			m_fSpringDamper = 0.0f;
		}

		/// <summary>
		/// The joint type chosen here decides the descriptor layout that ManagedToNative writes
		/// into through its fixed offsets.
		/// </summary>
		protected unsafe override NxJointDesc* CreateNativeDesc()
		{
			return NxJointDesc.Create(NxJointType.NX_JOINT_DISTANCE);
		}
	}
}
