using System;

namespace PhysXManaged
{
	/// <summary>
	/// The module's native helpers: the physics plug-in, joint settings handed to the engine and
	/// the joint beams drawn through the render interface.
	/// </summary>
	internal static class Module1
	{
		static unsafe IVisPlugin_cl* g_pPhysXPlugin;

		static readonly VColorRef g_BeamColor = new VColorRef { r = 255, g = 255, b = 0, a = 255 };

		public static unsafe IVisPlugin_cl* GetEnginePlugin_vPhysX()
		{
			if (g_pPhysXPlugin == null)
				g_pPhysXPlugin = NativeHeap.New<IVisPlugin_cl>();
			return g_pPhysXPlugin;
		}

		public static unsafe void InitEnginePlugin(IVisPlugin_cl* pPlugin)
		{
			pPlugin->InitEnginePlugin();
		}

		public static unsafe void DeInitEnginePlugin(IVisPlugin_cl* pPlugin)
		{
			pPlugin->DeInitEnginePlugin();
		}

		public static unsafe void SetJointBreakable(vPhysXJoint* pJoint, bool bBreakable, float fMaxForce, float fMaxTorque)
		{
			pJoint->SetBreakable(bBreakable, fMaxForce, fMaxTorque);
		}

		public static unsafe void WriteObjectToArchive(VArchive* pArchive, VTypedObject* pObject)
		{
			pArchive->WriteObject(pObject);
		}

		/// <summary>
		/// Two beams side by side.
		/// </summary>
		public static unsafe void DrawDoubleBeam(IVRenderInterface* pRenderer, VVertex3f* pStart, VVertex3f* pEnd)
		{
			DrawOffsetBeam(pRenderer, pStart, pEnd, 1.0f);
			DrawOffsetBeam(pRenderer, pStart, pEnd, -1.0f);
		}

		/// <summary>
		/// One beam from start to end.
		/// </summary>
		public static unsafe void DrawBeam(IVRenderInterface* pRenderer, VVertex3f* pStart, VVertex3f* pEnd)
		{
			pRenderer->DrawLine(pStart, pEnd, g_BeamColor);
		}

		/// <summary>
		/// The double beam closed at both ends, as a rail the joint slides along.
		/// </summary>
		public static unsafe void DrawRail(IVRenderInterface* pRenderer, VVertex3f* pStart, VVertex3f* pEnd)
		{
			DrawDoubleBeam(pRenderer, pStart, pEnd);
			VHelpers.Line(pRenderer, Offset(pStart, pEnd, pStart, 1.0f), Offset(pStart, pEnd, pStart, -1.0f), g_BeamColor);
			VHelpers.Line(pRenderer, Offset(pStart, pEnd, pEnd, 1.0f), Offset(pStart, pEnd, pEnd, -1.0f), g_BeamColor);
		}

		static unsafe void DrawOffsetBeam(IVRenderInterface* pRenderer, VVertex3f* pStart, VVertex3f* pEnd, float fSide)
		{
			VHelpers.Line(pRenderer, Offset(pStart, pEnd, pStart, fSide), Offset(pStart, pEnd, pEnd, fSide), g_BeamColor);
		}

		/// <summary>
		/// The point moved sideways off the beam by a twentieth of its length.
		/// </summary>
		static unsafe VVertex3f Offset(VVertex3f* pStart, VVertex3f* pEnd, VVertex3f* pPoint, float fSide)
		{
			VVertex3f dir = new VVertex3f { x = pEnd->x - pStart->x, y = pEnd->y - pStart->y, z = pEnd->z - pStart->z };
			VVertex3f side = VHelpers.Perpendicular(dir);
			float fScale = fSide * 0.05f * (float)Math.Sqrt(dir.x * dir.x + dir.y * dir.y + dir.z * dir.z);
			return new VVertex3f { x = pPoint->x + side.x * fScale, y = pPoint->y + side.y * fScale, z = pPoint->z + side.z * fScale };
		}
	}
}
