/*
 * Common base of the joint states: it holds the breakable settings and defines how a state becomes
 * a native descriptor. GetNativeDesc first has the subclass create a descriptor of its joint type
 * and then lets it copy its own fields in; SetFromNativeDesc runs the reverse copy. Subclasses
 * chain serialization and cloning through this class, so the breakable settings go along with
 * every subclass.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using CSharpFramework;
using CSharpFramework.UndoRedo;
using System.Runtime.Serialization;
using CSharpFramework.Serialization;

namespace PhysXManaged
{
	[Serializable()]
	public abstract class JointStateBase : ISerializable, ICloneable
	{
		// ctor for serialization
		protected JointStateBase(SerializationInfo si, StreamingContext sc)
		{
			m_pBreakableDesc = (si.GetValue("m_pBreakableDesc", typeof(JointBreakableDesc)) as JointBreakableDesc);
		}

		// normal ctor, resets to defaults.
		public JointStateBase()
		{
			m_pBreakableDesc = new JointBreakableDesc();
		}

		[PropertyOrder(100), Description("Properties for the breakable settings.")]
		[TypeConverter(typeof(UndoableObjectConverter))]
		public PhysXManaged.JointBreakableDesc BreakableSettings
		{
			get { return m_pBreakableDesc; }
			set { m_pBreakableDesc = value; }
		}

		public virtual unsafe void Visualize(IVRenderInterface* pRenderer, VVertex3f* startPos, VVertex3f* endPos, VVertex3f* jointPos, VVertex3f* jointDir)
		{
		}

		/// <summary>
		/// Each subclass returns a descriptor of its own joint type, and its ManagedToNative and
		/// NativeToManaged rely on that layout.
		/// </summary>
		protected unsafe abstract NxJointDesc* CreateNativeDesc();
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool SupportsRotation() { return false; }
		/// <summary>
		/// These are no-ops by default, so a state with no settings of its own leaves the
		/// descriptor as created.
		/// </summary>
		protected virtual unsafe void NativeToManaged(NxJointDesc* nativeDesc) { }
		protected virtual unsafe void ManagedToNative(NxJointDesc* nativeDesc) { }

		/// <summary>
		/// A native descriptor of this joint's kind, filled from the state.
		/// </summary>
		public unsafe NxJointDesc* GetNativeDesc()
		{
			// Creation must come first, because ManagedToNative writes into the descriptor that
			// creation returns.
			NxJointDesc* pDesc = CreateNativeDesc();
			ManagedToNative(pDesc);
			return pDesc;
		}

		/// <summary>
		/// Reads the state back from a native descriptor.
		/// </summary>
		public unsafe void SetFromNativeDesc(NxJointDesc* pDesc)
		{
			NativeToManaged(pDesc);
		}

		#region ISerializable Members

		public virtual void GetObjectData(SerializationInfo si, StreamingContext sc)
		{
			si.AddValue("m_pBreakableDesc", m_pBreakableDesc);
		}

		#endregion

		#region ICloneable Members

		public virtual object Clone()
		{
			// MemberwiseClone keeps the runtime type, so a subclass gets back an instance of its
			// own type with its value fields copied. The breakable settings are cloned so the copy
			// does not share them.
			JointStateBase t_Object = this.MemberwiseClone() as JointStateBase;
			t_Object.m_pBreakableDesc = m_pBreakableDesc.Clone() as JointBreakableDesc;
			return t_Object;
		}

		#endregion

		protected JointBreakableDesc m_pBreakableDesc;
	}
}
