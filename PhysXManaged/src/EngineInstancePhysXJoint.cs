using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using CSharpFramework;
using CSharpFramework.Math;
using CSharpFramework.Shapes;
using CSharpFramework.Scene;
using CSharpFramework.Serialization;
using VisionManaged;

namespace PhysXManaged
{
	public partial class ActorDescription
	{
		protected long iActorId;
		// Either entity or static shape
		protected Shape3D m_pStaticAnchorShape;
		protected unsafe VisBaseEntity_cl* m_pEntityPtr;
		protected Vector3F vRelEntityPos;

		public unsafe ActorDescription(long iActorId, Shape3D pStaticAnchorShape)
		{
			this.iActorId = iActorId;
			m_pStaticAnchorShape = pStaticAnchorShape;
			m_pEntityPtr = null;
		}
		public unsafe VisBaseEntity_cl* GetEntity()
		{
			// Returns the entity's m_spOwner rather than the stored pointer itself, and null when
			// no entity is set.
			VisBaseEntity_cl* pRes = m_pEntityPtr;
			if (pRes != null)
				pRes = pRes->m_spOwner;
			return pRes;
		}

		public unsafe VVertex3f* GetAnchorPosition(VVertex3f* pOutPos)
		{
			if (m_pStaticAnchorShape != null)
			{
				Vector3F pos = m_pStaticAnchorShape.Position;
				pOutPos->x = pos.X;
				pOutPos->y = pos.Y;
				pOutPos->z = pos.Z;
			}
			else if(m_pEntityPtr != null)
			{
				// For an entity actor this is the entity-relative position, while for a static
				// shape it is the shape's world position.
				pOutPos->x = vRelEntityPos.X;
				pOutPos->y = vRelEntityPos.Y;
				pOutPos->z = vRelEntityPos.Z;
			}
			else
			{
				// With neither a static shape nor an entity, the anchor falls back to the origin
				// (0,0,0).
				pOutPos->z = 0.0f;
				pOutPos->y = 0.0f;
				pOutPos->x = 0.0f;
			}
			return pOutPos;
		}

		public unsafe ActorDescription(long iActorId, VisBaseEntity_cl* pEntity, ref Vector3F vLocalSpacePosition)
		{
			this.iActorId = iActorId;
			m_pStaticAnchorShape = null;
			m_pEntityPtr = pEntity;
			vRelEntityPos = vLocalSpacePosition;
		}

		/// <summary>
		/// Lets go of the entity.
		/// </summary>
		public unsafe void ReleaseNativeData()
		{
			m_pEntityPtr = null;
		}

		public long GetId() { return iActorId; }
		public void Dispose() { GC.SuppressFinalize(this); ReleaseNativeData(); }
	}

	/// <summary>
	/// Instance of the PhysXJoint shape. Allows to edit the properties of the joint.
	/// </summary>
	public partial class EngineInstancePhysXJoint : IEngineShapeInstance
	{
		// public methods
		public unsafe EngineInstancePhysXJoint()
		{
			// init with default data
			m_jointType = PhysXJointType_e.Fixed;
			m_pJoint = null;
			m_pJointState = null;
			m_pFirstActorSetup = null;
			m_pSecondActorSetup = null;
			m_bConfigurationValid = true;
		}

		// --------------------------------------------------------------------------------------
		// standard methods overridden
		// --------------------------------------------------------------------------------------
		public unsafe override IntPtr GetNativeObject()
		{
			return new IntPtr(m_pJoint);
		}

		public override void SetVisible(bool bStatus)
		{
		}

		public override void SetPosition(float x, float y, float z)
		{
			m_posX = x;
			m_posY = y;
			m_posZ = z;
		}

		/// <summary>
		/// Keeps the joint axis: the direction that the orientation (degrees; yaw about z, then
		/// pitch about y, then roll about x) turns the local x axis to.
		/// </summary>
		public override void SetOrientation(float yaw, float pitch, float roll)
		{
			double fYaw = yaw * Math.PI / 180.0, fPitch = pitch * Math.PI / 180.0;
			m_dirX = (float)(Math.Cos(fYaw) * Math.Cos(fPitch));
			m_dirY = (float)(Math.Sin(fYaw) * Math.Cos(fPitch));
			m_dirZ = (float)-Math.Sin(fPitch);
		}

		public override void SetScaling(float x, float y, float z)
		{
		}

		public override void TraceShape(Shape3D ownerShape, Vector3F rayStart, Vector3F rayEnd, ref ShapeTraceResult result)
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetLocalBoundingBox(ref BoundingBox bbox)
		{
			// The box is a fixed cube of five global units in each direction from the origin, not
			// the real extent of the joint; at a scaling of 1 it spans -5 to 5.
			float distanceToVisualize = EditorManager.Settings.GlobalUnitScaling * 5f;
			float neg = -distanceToVisualize;
			bbox.Set(neg, neg, neg, distanceToVisualize, distanceToVisualize, distanceToVisualize);
			return true;
		}

		/// <summary>
		/// Serialization. Overridden. Exports the native joint
		/// </summary>
		/// <param name="info">The export info that holds the native shape archive</param>
		/// <returns>true if successful</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override unsafe bool OnExport(SceneExportInfo info)
		{
			// A joint with no native object is skipped but still reported as successful, so an
			// incomplete joint does not fail the whole scene export.
			if (m_pJoint == null)
				return true;

			void* archive = info.NativeShapeArchivePtr.ToPointer();
			// The native joint object is not passed at its own address but 8 bytes past m_pJoint;
			// export depends on that offset matching the native layout.
			vPhysXJoint *pNative = (m_pJoint != null) ? (vPhysXJoint*)((byte*)m_pJoint + 8) : null;
			Module1.WriteObjectToArchive((VArchive*)archive, (VTypedObject*)pNative);
			return true;
		}

		// --------------------------------------------------------------------------------------
		// joint specific methods
		// --------------------------------------------------------------------------------------
		/// <summary>
		/// Add an actor to this joint.
		/// </summary>
		/// <param name="iActorId">Actor ID</param>
		/// <param name="pStaticAnchorShape">If the actor is static, then this must be set to non-NULL</param>
		/// <returns>
		/// Returns FALSE if more than two actors are added, or if both actors are already defined.
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool AddWorldActor(long iActorId, Shape3D pStaticAnchorShape)
		{
			// exit if joint configuration is already complete or an entity has been specified
			if (AreBothActorsDefined())
				return false;

			// if joint not configured yet, setup first actor
			if (m_pFirstActorSetup == null)
				m_pFirstActorSetup = new ActorDescription(iActorId, pStaticAnchorShape);
			// setup second actor if first one already done
			else if (m_pSecondActorSetup == null)
				m_pSecondActorSetup = new ActorDescription(iActorId, pStaticAnchorShape);
			else
			{
				// Not reachable while AreBothActorsDefined guards the entry; the assert catches
				// the two slots getting out of step.
				Debug.Assert(false);
				return false;
			}

			// Every change to the actor slots rebuilds the native joint, so one call can recreate
			// the native object.
			RecreateNativeJoint();

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool AddEntityActor(long iActorId, EngineInstanceEntity pEntity, ref Vector3F pLocalSpacePosition)
		{
			// exit if joint configuration is already complete or a static world shape has been specified
			if ( AreBothActorsDefined() )
				return false;

			// Returns false without changing any state if the engine instance has no native
			// entity.
			VisBaseEntity_cl *pEntityNative = GetNativeEntityFromEngineInstance(pEntity);
			if (pEntityNative == null)
				return false;

			// if joint not configured yet, setup first actor
			if (m_pFirstActorSetup == null)
				m_pFirstActorSetup = new ActorDescription(iActorId, pEntityNative, ref pLocalSpacePosition);
			// setup second actor if first one already done
			else if (m_pSecondActorSetup == null)
				m_pSecondActorSetup = new ActorDescription(iActorId, pEntityNative, ref pLocalSpacePosition);
			else
			{
				Debug.Assert(false);
				return false;
			}

			RecreateNativeJoint();

			return true;
		}


		/// <summary>
		/// Remove an actor that was previously added to this joint
		/// </summary>
		/// <param name="iActorId"></param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool RemoveActor(long iActorId)
		{
			// exit if no actors are present
			if (m_pFirstActorSetup == null && m_pSecondActorSetup == null)
				return false;

			// find correct actor to remove
			if (m_pFirstActorSetup != null && m_pFirstActorSetup.GetId() == iActorId)
			{
				// dispose and clear to mark unused
				m_pFirstActorSetup.Dispose();
				// Only the first match is removed; if both slots share the same id, the second one
				// stays.
				m_pFirstActorSetup = null;
			}
			else if (m_pSecondActorSetup != null && m_pSecondActorSetup.GetId() == iActorId)
			{
				m_pSecondActorSetup.Dispose();
				m_pSecondActorSetup = null;
			}
			else
			{
				// An id that is in neither slot is treated as a caller error, and the joint is not
				// rebuilt.
				Debug.Assert(false);
				return false;
			}

			RecreateNativeJoint();

			return true;
		}

		/// <summary>
		/// Define the joint type.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="jointState"></param>
		public void SetJointType(PhysXJointType_e type, JointStateBase jointState)
		{
			// The state object is stored by reference and not copied, so later edits to it reach
			// this joint.
			m_pJointState = jointState;
			m_jointType = type;
			RecreateNativeJoint();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool AreBothActorsDefined()
		{
			if (m_pFirstActorSetup != null && m_pSecondActorSetup != null)
				return true;

			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool IsConfigurationValid()
		{
			// While a native joint exists the configuration is always reported as valid; the
			// stored flag only counts when no native joint is there.
			return (m_pJoint != null) ? true : m_bConfigurationValid;
		}

		protected unsafe void UpdateBreakableState()
		{
			vPhysXJoint* pJoint = m_pJoint;
			if (pJoint != null)
			{
				JointStateBase jointState = m_pJointState;
				if (jointState != null)
				{
					if (jointState.BreakableSettings.IsBreakable)
					{
						Module1.SetJointBreakable(pJoint, true, jointState.BreakableSettings.MaxForce, jointState.BreakableSettings.MaxTorque);
					}
					else
					{
						// A non-breakable joint is sent zero force and torque together with the
						// false flag, so the stored MaxForce and MaxTorque are not passed on.
						Module1.SetJointBreakable(pJoint, false, 0.0f, 0.0f);
					}
				}
			}
		}

		/// <summary>
		/// Releases the native joint and, once both actors and the joint state are set, builds
		/// the descriptor from the state and the actors and creates the native joint again.
		/// </summary>
		protected unsafe void RecreateNativeJoint()
		{
			if (m_pJoint != null)
			{
				m_pJoint->Release();
				m_pJoint = null;
			}

			m_bConfigurationValid = m_pJointState != null && AreBothActorsDefined();
			if (!m_bConfigurationValid)
				return;

			NxJointDesc* pDesc = m_pJointState.GetNativeDesc();
			pDesc->Actor0 = m_pFirstActorSetup.GetEntity();
			pDesc->Actor1 = m_pSecondActorSetup.GetEntity();
			m_pFirstActorSetup.GetAnchorPosition(&pDesc->LocalAnchor0);
			m_pSecondActorSetup.GetAnchorPosition(&pDesc->LocalAnchor1);
			pDesc->GlobalAnchor.x = m_posX; pDesc->GlobalAnchor.y = m_posY; pDesc->GlobalAnchor.z = m_posZ;
			pDesc->GlobalAxis.x = m_dirX; pDesc->GlobalAxis.y = m_dirY; pDesc->GlobalAxis.z = m_dirZ;
			m_pJoint = vPhysXJoint.Create(pDesc);
			UpdateBreakableState();
		}

		protected unsafe VisBaseEntity_cl* GetNativeEntityFromEngineInstance(EngineInstanceEntity pEntity)
		{
			return pEntity != null ? (VisBaseEntity_cl*)pEntity.GetNativeObject().ToPointer() : null;
		}

		// --------------------------------------------------------------------------------------
		// protected members
		// --------------------------------------------------------------------------------------
		protected PhysXJointType_e m_jointType;
		protected JointStateBase m_pJointState;
		protected float m_posX;
		protected float m_posY;
		protected float m_posZ;
		protected float m_dirX;
		protected float m_dirY;
		protected float m_dirZ;
		protected unsafe vPhysXJoint* m_pJoint;
		protected ActorDescription m_pFirstActorSetup;
		protected ActorDescription m_pSecondActorSetup;
		protected bool m_bConfigurationValid;
	}
}
