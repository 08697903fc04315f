using ManagedFramework;
using System.Runtime.InteropServices;
using CSharpFramework;
using CSharpFramework.Shapes;
using CSharpFramework.Math;
using CSharpFramework.Serialization;

namespace SoundManaged
{
	/// <summary>
	/// Type to visualize a VSoundObject. 
	/// </summary>
	public class EngineInstanceSound : IEngineInstanceObject3D
	{
        /// <summary>
        /// Starts visible with no native sound attached, so every pointer-guarded call below is a
        /// no-op until a sound is assigned.
        /// </summary>
        public unsafe EngineInstanceSound()
            : base()
        {
            m_bIsVisible = true;
            m_pSound = null;
            m_eSoundFlags = SoundCreationFlags_e.None;
        }


        public unsafe override void DisposeObject()
        {
            DisposeNativeInstance();
        }


        /// <summary>
        /// Creates the native sound from the sound file with the creation flags, in place of any
        /// earlier one.
        /// </summary>
        public unsafe void CreateNativeInstance(string filename, SoundCreationFlags_e eFlags)
        {
            DisposeNativeInstance();
            m_pSound = VSoundObject.Create(filename, (int)eFlags);
            m_eSoundFlags = eFlags;
        }


        /// <summary>
        /// Releases the native sound; later calls to the setters that check for a null sound do
        /// nothing, while AddFlag and RemoveFlag still need a sound.
        /// </summary>
        public unsafe void DisposeNativeInstance()
        {
            if (m_pSound != null)
            {
                m_pSound->DisposeObject();
                m_pSound = null;
            }
        }


        public override void SetVisible(bool bStatus)
        {
            m_bIsVisible = bStatus;
        }


        public unsafe override void SetPosition(float x, float y, float z)
        {
            if (m_pSound != null)
                m_pSound->SetPosition(x, y, z);
        }


        public unsafe override void SetOrientation(float yaw, float pitch, float roll)
        {
            if (m_pSound != null)
                m_pSound->SetOrientation(yaw, pitch, roll);
        }

        public unsafe override void SetScaling(float x, float y, float z)
        {
            // not possible
        }


        /// <summary>
        /// Scaling is ignored, so the box is a fixed cube of half-size five times the global unit
        /// scaling, e.g. scaling 1 gives -5..5 on each axis.
        /// </summary>
        public unsafe override bool GetLocalBoundingBox(ref BoundingBox bbox)
        {
            // take fixed bounding box
            float fHalfSize = EditorManager.Settings.GlobalUnitScaling * 5.0f;
            float fStart = -fHalfSize;
            bbox.Set(fStart, fStart, fStart, fHalfSize, fHalfSize, fHalfSize);
            return true;
        }


        public override void TraceShape(Shape3D ownerShape, Vector3F rayStart, Vector3F rayEnd, ref ShapeTraceResult result)
        {
        }


        public unsafe override void* GetObject3D()
        {
            // cast to a VisObject3D_cl pointer
            return this.m_pSound;
        }


        public unsafe void SetVolume(float fVol)
        {
            if (m_pSound != null)
                m_pSound->SetVolume(fVol);
        }


        public unsafe void Set3DFadeDistance(float fMin, float fMax)
        {
            if (m_pSound != null)
                m_pSound->Set3DFadeDistance(fMin, fMax);
        }

        /// <summary>
        /// When not directional, both angles are sent as -1 instead of the given values.
        /// </summary>
        public unsafe void SetConeAngles(bool bDirectional, float fInside, float fOutside)
        {
            if (m_pSound != null)
                m_pSound->SetConeAngles(bDirectional ? fInside : -1.0f, bDirectional ? fOutside : -1.0f);
        }



        /// <summary>
        /// Playback always starts at offset 0.
        /// </summary>
        public unsafe void Play([MarshalAs(UnmanagedType.U1)] bool bAlsoInEditingMode)
        {
            if (m_pSound != null)
                m_pSound->Play(0.0f, bAlsoInEditingMode);
        }




        public unsafe bool IsPlaying()
        {
            if (m_pSound != null)
                return m_pSound->IsPlaying();
            return false;
        }



        public unsafe void Stop()
        {
            if (m_pSound != null)
                m_pSound->Stop();
        }



        public unsafe bool IsValid()
        {
            return m_pSound != null;
        }


        // the bool options of the VSoundObject
        // {
        //      is3D
        //      muted
        //      streaming
        //      is Music
        // }
        // are changed by manipulating the internal flags after creation.

        public unsafe void AddFlag(SoundCreationFlags_e flagToAdd)
        {
            // Unlike the other setters this does not check for a null sound, so it requires a
            // valid native sound.
            m_pSound->iFlags	|= (int)flagToAdd;
	        // The managed copy is kept alongside the native flags so both hold the same bits.
	        m_eSoundFlags |= flagToAdd;
        }


        public unsafe void RemoveFlag(SoundCreationFlags_e flagToRem)
        {
            // The mask clears only the given bits, e.g. removing Mute (8) keeps Looped (1) and
            // Is3D (256).
            int iFlagToKeep = ~((int)flagToRem);
            m_pSound->iFlags &= iFlagToKeep;
	        // The same mask is applied to the managed copy so it stays in step with the native
	        // flags.
	        m_eSoundFlags = (SoundCreationFlags_e)((int)m_eSoundFlags & iFlagToKeep);
        }


        // Standard Variables
        bool m_bIsVisible;


        // custom variables
        private unsafe VSoundObject* m_pSound;
        private SoundCreationFlags_e m_eSoundFlags;
	}
}
