/*
 * Keeps a sound collision mesh instance and an entity in step for the editor. Position and
 * orientation go to each native object that is set, and only the mesh instance is returned as the
 * 3D object. The entity is shown only while the instance is both visible and selected, so
 * SetVisible and SetSelected each store their flag and then recompute the entity's bitmask. Both
 * pointers are public fields assigned from outside, and a null pointer is skipped.
 */
using ManagedFramework;
using CSharpFramework;
using CSharpFramework.Shapes;

using System.Windows.Forms;

using CSharpFramework.Math;

namespace SoundManaged
{
	/// <summary>
	/// Engine instance for a sound collision mesh and its entity.
	/// </summary>
	public class EngineInstanceSoundCollision : IEngineInstanceObject3D
	{
        public override void SetVisible(bool bStatus)
        {
            m_bIsVisible = bStatus;
            UpdateVisibleStatus();
        }


        unsafe public override void SetPosition(float x, float y, float z)
        {
            if (m_pEntity != null)
                m_pEntity->SetPosition(x, y, z);

            if (m_pMeshInstance != null)
                m_pMeshInstance->SetPosition(x, y, z);
        }


        unsafe public override void SetOrientation(float yaw, float pitch, float roll)
        {
            if (m_pEntity != null)
                m_pEntity->SetOrientationValues(yaw, pitch, roll);

            if (m_pMeshInstance != null)
                m_pMeshInstance->SetOrientationValues(yaw, pitch, roll);
        }


        public override void TraceShape(Shape3D ownerShape, Vector3F rayStart, Vector3F rayEnd, ref ShapeTraceResult result)
        {
        }


        public override unsafe void* GetObject3D()
        {
            // cast to a VisObject3D_cl pointer
            return m_pMeshInstance;
        }


        public unsafe void UpdateVisibleStatus()
        {
            if (m_pEntity != null)
            {
                // Both flags must be true for the full mask. Visible but unselected, or selected
                // but hidden, clears every bit.
                if (m_bIsVisible && m_bSelected)
                {
                    m_pEntity->SetVisibleBitmask(0xFFFFFFFF);
                }
                else
                {
                    m_pEntity->SetVisibleBitmask(0x00000000);
                }
            }
        }


        public void SetSelected(bool bStatus)
        {
            m_bSelected = bStatus;
            UpdateVisibleStatus();
        }

        // Standard Variables
        public bool m_bIsVisible;
        public bool m_bSelected;

        // Custom Variables
        public unsafe VisBaseEntity_cl* m_pEntity;
        public unsafe VSoundCollisionMeshInstance* m_pMeshInstance;
    }
}
