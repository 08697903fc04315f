/*
 * Settings of a prismatic joint, which has none beyond the inherited breakable settings.
 * Serialization and cloning defer to JointStateBase, the native descriptor is returned as created,
 * and Visualize draws a rail between the start and end positions.
 */
using System;
using CSharpFramework;
using CSharpFramework.UndoRedo;
using System.Runtime.Serialization;
using CSharpFramework.Serialization;

namespace PhysXManaged
{
	[Serializable()]
	public partial class PrismaticJointState : JointStateBase
	{
		protected PrismaticJointState(SerializationInfo si, StreamingContext sc) : base(si, sc)
		{
		}

		public PrismaticJointState()
		{
			this.SetToDefault();
		}

		public unsafe override void Visualize(IVRenderInterface* pRenderer, VVertex3f* startPos, VVertex3f* endPos, VVertex3f* jointPos, VVertex3f* jointDir)
		{
			Module1.DrawRail(pRenderer, startPos, endPos);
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
			PrismaticJointState t_Object = base.Clone() as PrismaticJointState;
			return t_Object;
		}

		#endregion

		/// <summary>
		/// A prismatic joint has no settings of its own.
		/// </summary>
		public void SetToDefault()
		{
		}

		/// <summary>
		/// The prismatic joint type is the only thing that sets this state's native descriptor
		/// apart from the fixed joint's.
		/// </summary>
		protected unsafe override NxJointDesc* CreateNativeDesc()
		{
			return NxJointDesc.Create(NxJointType.NX_JOINT_PRISMATIC);
		}
	}
}
