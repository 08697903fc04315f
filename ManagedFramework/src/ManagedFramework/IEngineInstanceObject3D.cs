using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CSharpFramework;
using CSharpFramework.Shapes;
using CSharpFramework.Math;
using CSharpFramework.Scene;

namespace ManagedFramework
{

    /// <summary>
    /// A default engine instance class for engine objects that hook up to their appropriate implementations
    /// </summary>
    public abstract class IEngineInstanceObject3D : IEngineShapeInstance
    {
        /// <summary>
        /// Obligatory method to return a pointer to a native type that implements Vision::VObject3D
        /// </summary>
        /// <returns>a pointer to a native type that implements Vision::VObject3D</returns>
        public abstract unsafe void* GetObject3D();

        public IEngineInstanceObject3D() : base()
        {
        }

        /// <summary>
        /// Sets the unique var script variable from native code so that VScript objects can find themselves in the scene
        /// </summary>
        /// <param name="iID">The ID of this object in EditorScene</param>
        public override unsafe void SetUniqueID(ulong iID)
        {
            // The native pointer can be null, for example before the engine object exists, so the
            // ID is only written when one is present.
            if (GetO3DPtr() != null)
                GetO3DPtr()->m_iUniqueID = iID;
        }

        /// <summary>
        /// Returns a pointer to the native object
        /// </summary>
        /// <returns>a pointer to the native object</returns>
        public override unsafe IntPtr GetNativeObject()
        {
            // return the same pointer
            return new IntPtr(GetObject3D());
        }

        /// <summary>
        /// Called when this object has just been attached to a new parent.
        /// </summary>
        /// <param name="pNewParent">reference to the new parent object, or null if the object was detached from its parent</param>
        public override unsafe void OnAttachToParent(IEngineShapeInstance pNewParent)
        {
            // Both ends must be native 3D objects; a parent of any other shape type, or a null
            // parent, leaves the native hierarchy untouched.
            VisObject3D_cl* pO3D = (VisObject3D_cl*)GetObject3D();
            IEngineInstanceObject3D pParent3D = pNewParent as IEngineInstanceObject3D;
            if (pO3D != null && pParent3D != null)
            {
                VisObject3D_cl* pParent = (VisObject3D_cl*)pParent3D.GetObject3D();
                VisObject3D_cl.OnAttachToParent_Makro(pO3D, pParent);
            }

        }

        /// <summary>
        /// Called when this object has just been detached from its parent.
        /// </summary>
        public override unsafe void OnDetachFromParent()
        {
            VisObject3D_cl* pO3D = (VisObject3D_cl*)GetObject3D();
            if (pO3D != null)
            {
                // Detaching is only forwarded when the native object still has a parent, so a
                // repeated detach does nothing natively.
                if (pO3D->GetParent() != null)
                    VisObject3D_cl.OnDetachFromParent_Makro(pO3D);
            }
        }

        /// <summary>
        /// Sets the position of this object
        /// </summary>
        /// <param name="x">new x component</param>
        /// <param name="y">new y component</param>
        /// <param name="z">new z component</param>
        public override unsafe void SetPosition(float x, float y, float z)
        {
            if (GetO3DPtr() != null)
                GetO3DPtr()->SetPosition(x, y, z);
        }

        /// <summary>
        /// Override this function to expose links to scripting components or links to other entities as defined in native components 
        /// </summary>
        /// <param name="pOwner">The owner object of the links, i.e. the Shape3D instance</param>
        /// <param name="pSrcCollection">Source links collection. Add the native links to this instance</param>
        /// <param name="pTgtCollection">Target links collection. Add the native links to this instance</param>
        public override unsafe void GetNativeLinks(Shape3D pOwner, LinkCollection pSrcCollection, LinkCollection pTgtCollection)
        {
            // default implementation fills script links
            base.GetNativeLinks(pOwner, pSrcCollection, pTgtCollection);
            // Native trigger links are matched after the base call, so they are added to the same
            // collections the script links already went into.
            VisObject3D_cl* pO3D = (VisObject3D_cl*)GetObject3D();
            if (pO3D != null)
            {
                VObjectComponentCollection* currentGroup = pO3D->GetComponentCollection();

                ConversionUtils.MatchupTriggerSourceLinks(pOwner, pSrcCollection, currentGroup, true);
                ConversionUtils.MatchupTriggerTargetLinks(pOwner, pTgtCollection, currentGroup, true);
            }
        }

        /// <summary>
        /// Routes the editor's visibility request to the public method, which derived classes can
        /// change by overriding this one.
        /// </summary>
        public override void OnRecomputeVisibility()
        {
            this.RecomputeVisibility(); // default implementation - can be overridden
        }

        public override unsafe bool SupportsComponents
        {
            get
            {
                // Components are only offered while a native object exists to receive them.
                return GetO3DPtr() != null;
            }
        }

        /// <summary>
        /// Checks whether the component can be attached to the native object.
        /// </summary>
        /// <param name="component">The component</param>
        /// <param name="sError">Receives the reason if the component cannot be attached</param>
        /// <returns>true if the component can be attached</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool CanAttachComponent(ShapeComponent component, ref string sError)
        {
            // The native pointer is passed through unchecked, so the null case is left to the
            // conversion helper.
            return ConversionUtils.CanAttachComponent((VisTypedEngineObject_cl*)GetO3DPtr(),component,ref sError);
        }

        /// <summary>
        /// Attach a script component to the entity.
        /// </summary>
        /// <param name="component">The script component</param>
        public override unsafe void OnAttachComponent(ShapeComponent component)
        {
            ConversionUtils.OnAttachComponent((VisTypedEngineObject_cl*)GetO3DPtr(),component);            
        }

        /// <summary>
        /// Remove the script component from the entity.
        /// </summary>
        /// <param name="component">The script component</param>
        public override unsafe void OnRemoveComponent(ShapeComponent component)
        {
            ConversionUtils.OnRemoveComponent((VisTypedEngineObject_cl*)GetO3DPtr(), component);
        }

        /// <summary>
        /// Recomputes the visibility of this object.
        /// </summary>
        public unsafe void RecomputeVisibility()
        {
            if (GetO3DPtr() != null)
                GetO3DPtr()->ReComputeVisibility();
        }

        /// <summary>
        /// Single cast point used by every member here that needs the native object as a 3D object.
        /// </summary>
        protected unsafe VisObject3D_cl* GetO3DPtr()
        {
            return (VisObject3D_cl*)GetObject3D();
        }
    }

}
