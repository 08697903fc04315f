/*
 * Settings of a fixed joint, which adds nothing to the breakable settings kept in JointStateBase.
 * Serialization and cloning defer to the base, and because ManagedToNative is not overridden,
 * GetNativeDesc returns the descriptor exactly as NxJointDesc.Create made it.
 */
using System;
using CSharpFramework;
using CSharpFramework.UndoRedo;
using System.Runtime.Serialization;
using CSharpFramework.Serialization;

namespace PhysXManaged
{
	[Serializable()]
	public partial class FixedJointState : JointStateBase
	{
		protected FixedJointState(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{
		}

		public FixedJointState()
		{
			this.SetToDefault();
		}

		public unsafe override void Visualize(IVRenderInterface* pRenderer, VVertex3f* startPos, VVertex3f* endPos, VVertex3f* jointPos, VVertex3f* jointDir)
		{
			// vertical beam
			Module1.DrawBeam(pRenderer, startPos, endPos);
		}

		#region ISerializable Members

		public override void GetObjectData(SerializationInfo si, StreamingContext sc)
		{
			base.GetObjectData(si, sc);
		}

		#endregion

		#region ICloneable Members

		public override object Clone()
		{
			FixedJointState t_Object = base.Clone() as FixedJointState;
			return t_Object;
		}

		#endregion

		/// <summary>
		/// A fixed joint has no settings of its own.
		/// </summary>
		public void SetToDefault()
		{
		}

		/// <summary>
		/// The joint type passed here is the only thing that sets this state's native descriptor
		/// apart from those of other states without settings of their own.
		/// </summary>
		protected unsafe override NxJointDesc* CreateNativeDesc()
		{
			return NxJointDesc.Create(NxJointType.NX_JOINT_FIXED);
		}
	}
}
