using System;
using CSharpFramework;
using CSharpFramework.Scene;
using CSharpFramework.Shapes;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace ManagedFramework
{
    [Serializable()]
    public class VisionRenderer : Renderer
    {
        public VisionRenderer(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public VisionRenderer(ISceneObject pOwner)
            : base(pOwner)
        {
        }

        public override void Update([MarshalAs(UnmanagedType.U1)]bool bRecreate)
        {
        }
    }

    public class VisionRendererNodeManager : IRendererNodeManager
    {
        public float m_fDayTime;

        public VisionRendererNodeManager()
        {
            // Defaults to 0.5, the middle of the range if the day time is a fraction of a day.
            m_fDayTime = 0.5f;
        }
    }
    [Serializable()]
    public class VisionSky : SkyConfig
    {

        public VisionSky(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }        
        
        public VisionSky(): base(){}


    }

    public partial class VisionVisibilityBuilder : IVisibilityBuilder
    {
        private unsafe VisZone_cl** m_pspTempZones;

        public unsafe VisionVisibilityBuilder()
        {
            m_pspTempZones = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool ApplyToEngine()
        {
            // reset all zone pointers (will set back upon successfull native transfer)
            for (int i = 0; i < VisibilityZones.Count; i++)
                ((VisibilityZoneShape)VisibilityZones[i]).NativeZonePointer = new IntPtr(null);

            if (!EditorManager.EngineManager.IsInitialized())
                return false;
            IVisSceneManager_cl* pMan = Fn.GetSceneManager();

            // only apply if enabled
            if (!UseInEngine)
            {
                if (pMan != null)
                    pMan->ReleaseVisibilityZones();
                FinishVisibility();
                return true;
            }

            // call base to create cache
            if (!base.ApplyToEngine())
            {
                // re-calc failed so plugin native data might be invalid
                return false;
            }

            // create native zones
            BuildNativeZones();

            // now create internal engine structures and use cache format in-engine
            if (pMan != null)
            {
                // clear previous ones
                pMan->ReleaseVisibilityZones();
                // set again
                for (int i = 0; i < VisibilityZones.Count; i++)
                    pMan->AddVisibilityZone(m_pspTempZones[i]);
            }

            // Runs on both the disabled and the applied paths.
            FinishVisibility();

            return true;
        }

        /// <summary>
        /// One native zone per visibility zone shape, kept in m_pspTempZones and set on the shape.
        /// </summary>
        private unsafe void BuildNativeZones()
        {
            m_pspTempZones = (VisZone_cl**)NativeHeap.Alloc(VisibilityZones.Count * sizeof(VisZone_cl*));
            for (int i = 0; i < VisibilityZones.Count; i++)
            {
                VisZone_cl* pZone = NativeHeap.New<VisZone_cl>();
                pZone->m_iIndex = i;
                m_pspTempZones[i] = pZone;
                ((VisibilityZoneShape)VisibilityZones[i]).NativeZonePointer = new IntPtr(pZone);
            }
        }

        /// <summary>
        /// The engine holds the zones now, so the temporary list is dropped.
        /// </summary>
        private unsafe void FinishVisibility()
        {
            m_pspTempZones = null;
        }
    }
}
