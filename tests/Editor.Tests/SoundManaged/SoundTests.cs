/*
 * Tests the managed sound layer. Module start and stop drive the sound plugin. A sound instance
 * creates a native sound from a file and flags, then forwards position, orientation, volume, fade
 * and cone settings to it until disposed. A collision instance moves its entity and mesh together
 * and controls the entity's visibility. Native fields and private managed state are read through
 * pointers and reflection.
 */
using System.Reflection;
using SoundManaged;
using Xunit;

namespace Editor.Tests.SoundManagedTests
{
    public unsafe class SoundTests
    {
        [Fact]
        public void ModuleStartsAndStopsTheNativePlugin()
        {
            // Invoke boxes the pointer returned by the non-public static getter, and Pointer.Unbox
            // gives back the raw plugin pointer.
            var pPlugin = (SoundEnginePlugin_cl*)Pointer.Unbox(typeof(ManagedModule).GetMethod("GetEnginePlugin_SoundEnginePlugin", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            int inits = pPlugin->m_iInitCount;
            ManagedModule.InitManagedModule();
            // Init marks the plugin initialized and counts one more init, and deinit clears the
            // initialized flag.
            Assert.Equal(1, pPlugin->m_bInitialized);
            Assert.Equal(inits + 1, pPlugin->m_iInitCount);
            ManagedModule.DeInitManagedModule();
            Assert.Equal(0, pPlugin->m_bInitialized);
        }

        /// <summary>
        /// Reads the private managed copy of the creation flags so it can be compared with the
        /// native flag word.
        /// </summary>
        static SoundCreationFlags_e ManagedFlags(EngineInstanceSound sound)
        {
            return (SoundCreationFlags_e)typeof(EngineInstanceSound).GetField("m_eSoundFlags", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sound);
        }

        [Fact]
        public void SoundInstanceDrivesItsNativeSoundUntilDisposed()
        {
            var sound = new EngineInstanceSound();
            // Without a native instance the sound is invalid and Play is ignored.
            Assert.False(sound.IsValid());
            sound.Play(true);
            Assert.False(sound.IsPlaying());

            // The count of live native sounds is taken before creating one, because disposing must
            // bring it back to this value.
            int alive = VSoundObject.s_iSoundsAlive;
            sound.CreateNativeInstance("Sounds/wind.wav", SoundCreationFlags_e.Looped | SoundCreationFlags_e.Is3D);
            var pSound = (VSoundObject*)sound.GetObject3D();
            Assert.Equal("Sounds/wind.wav", new string(pSound->m_szFilename));
            Assert.Equal(257, pSound->iFlags);
            sound.SetUniqueID(9);
            sound.SetPosition(1, 2, 3);
            sound.SetOrientation(90, 10, 0);
            sound.SetVolume(0.5f);
            sound.Set3DFadeDistance(10, 200);
            sound.SetConeAngles(true, 30, 60);
            Assert.Equal(9UL, pSound->m_Object3D.m_iUniqueID);
            Assert.Equal(new[] { 3f, 90f, 0.5f, 10f, 200f, 30f, 60f }, new[] { pSound->m_Object3D.m_fPosZ, pSound->m_fYaw, pSound->m_fVolume, pSound->m_fFadeMin, pSound->m_fFadeMax, pSound->m_fConeInside, pSound->m_fConeOutside });
            // Turning the cone off sets both native cone angles to -1, whatever angles are passed.
            sound.SetConeAngles(false, 30, 60);
            Assert.Equal(new[] { -1f, -1f }, new[] { pSound->m_fConeInside, pSound->m_fConeOutside });

            // Play(true) also sets the native sound to play in editing mode.
            sound.Play(true);
            Assert.True(sound.IsPlaying());
            Assert.True(pSound->m_bPlayInEditingMode);
            sound.Stop();
            Assert.False(sound.IsPlaying());

            // After DisposeObject the native sound is marked disposed and no longer counted. Later
            // setters and Play no longer reach it, so its volume stays 0.5.
            sound.DisposeObject();
            Assert.True(pSound->m_bDisposed);
            Assert.Equal(alive, VSoundObject.s_iSoundsAlive);
            Assert.False(sound.IsValid());
            sound.SetVolume(0.1f);
            sound.Play(false);
            Assert.False(sound.IsPlaying());
            Assert.Equal(0.5f, pSound->m_fVolume);
        }

        [Fact]
        public void FlagsStayEqualOnBothSides()
        {
            var sound = new EngineInstanceSound();
            sound.CreateNativeInstance("Sounds/rain.wav", SoundCreationFlags_e.Looped | SoundCreationFlags_e.Is3D);
            var pSound = (VSoundObject*)sound.GetObject3D();
            // AddFlag and RemoveFlag change the managed flags and the native flag word together,
            // so both read Mute|Is3D.
            sound.AddFlag(SoundCreationFlags_e.Mute);
            sound.RemoveFlag(SoundCreationFlags_e.Looped);
            Assert.Equal(SoundCreationFlags_e.Mute | SoundCreationFlags_e.Is3D, ManagedFlags(sound));
            Assert.Equal((int)ManagedFlags(sound), pSound->iFlags);

            // Creating the sound again disposes the existing native sound and replaces the managed
            // flags with the new ones instead of merging them.
            sound.CreateNativeInstance("Sounds/rain.wav", SoundCreationFlags_e.Music);
            Assert.True(pSound->m_bDisposed);
            Assert.Equal(SoundCreationFlags_e.Music, ManagedFlags(sound));
            sound.DisposeObject();
        }

        [Fact]
        public void CollisionInstanceMovesEntityAndMeshAndShowsTheEntityOnlyWhenVisibleAndSelected()
        {
            var collision = new EngineInstanceSoundCollision { m_pEntity = VisBaseEntity_cl.Create(), m_pMeshInstance = VSoundCollisionMeshInstance.Create() };
            // Position and orientation go to both the entity and the mesh, and GetObject3D returns
            // the mesh.
            collision.SetPosition(4, 5, 6);
            collision.SetOrientation(1, 2, 3);
            Assert.Equal(new[] { 6f, 6f, 3f, 3f }, new[] { collision.m_pEntity->m_vPosition.z, collision.m_pMeshInstance->m_Object3D.m_fPosZ, collision.m_pEntity->m_vOrientation.z, collision.m_pMeshInstance->m_vOrientation.z });
            Assert.True(collision.GetObject3D() == collision.m_pMeshInstance);

            // The entity's visible bitmask is all ones only while the instance is both visible and
            // selected. Being visible alone, or being hidden while selected, leaves it at 0.
            collision.SetVisible(true);
            Assert.Equal(0u, collision.m_pEntity->m_iVisibleBitmask);
            collision.SetSelected(true);
            Assert.Equal(0xFFFFFFFFu, collision.m_pEntity->m_iVisibleBitmask);
            collision.SetVisible(false);
            Assert.Equal(0u, collision.m_pEntity->m_iVisibleBitmask);

            // Without an entity, the setters still move the mesh and do not fail.
            var meshOnly = new EngineInstanceSoundCollision { m_pMeshInstance = VSoundCollisionMeshInstance.Create() };
            meshOnly.SetPosition(1, 1, 1);
            meshOnly.SetSelected(true);
            Assert.Equal(1f, meshOnly.m_pMeshInstance->m_Object3D.m_fPosX);
        }
    }
}
