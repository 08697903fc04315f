/*
 * Tests the managed PhysX joint layer. Joint state objects hold per-type settings, serialize with
 * BinaryFormatter, clone deeply, convert to and from a native joint descriptor, and draw
 * themselves into a render interface that records lines. Joint instances collect up to two actors,
 * rebuild their native joint each time the type or an actor changes, release the previous one, and
 * export it into an archive. Several checks read native structures directly through pointers and
 * raw byte offsets, which is why the test classes are unsafe.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using CSharpFramework;
using CSharpFramework.Math;
using CSharpFramework.Scene;
using CSharpFramework.Shapes;
using PhysXManaged;
using VisionManaged;
using Xunit;

namespace Editor.Tests.PhysXManagedTests
{
    public unsafe class JointStateTests
    {
        /// <summary>
        /// Returns a fresh object built only from what BinaryFormatter wrote to the stream, so any
        /// setting the state does not serialize shows up as a mismatch in the callers' asserts.
        /// </summary>
        static T RoundTrip<T>(T state)
        {
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, state);
            stream.Position = 0;
            return (T)formatter.Deserialize(stream);
        }

        [Fact]
        public void ModuleStartsAndStopsThePhysicsPlugin()
        {
            // The plugin getter is a static method on a type looked up by name in the managed
            // module's assembly. Invoke boxes its pointer result, and Pointer.Unbox turns it back
            // into a raw pointer to the plugin.
            var pPlugin = (IVisPlugin_cl*)Pointer.Unbox(typeof(ManagedModule).Assembly.GetType("PhysXManaged.Module1").GetMethod("GetEnginePlugin_vPhysX").Invoke(null, null));
            // The counters are read before the calls so that each assert checks exactly one
            // increment, whatever earlier tests did to the shared plugin.
            int inits = pPlugin->m_iInitCount, deinits = pPlugin->m_iDeInitCount;
            ManagedModule.InitManagedModule();
            Assert.Equal(inits + 1, pPlugin->m_iInitCount);
            ManagedModule.DeInitManagedModule();
            Assert.Equal(deinits + 1, pPlugin->m_iDeInitCount);
        }

        [Fact]
        public void StatesHaveDefaultsSurviveSaveAndLoadAndCloneDeeply()
        {
            var revolute = new RevoluteJointState();
            // Defaults: every option is off, the motor velocity target is 40000, and breaking is
            // off with a float.MaxValue force.
            Assert.False(revolute.LimitEnabled || revolute.MotorEnabled || revolute.IsSpringy);
            Assert.Equal(40000f, revolute.MotorDescription.VelocityTarget);
            Assert.False(revolute.BreakableSettings.IsBreakable);
            Assert.Equal(float.MaxValue, revolute.BreakableSettings.MaxForce);
            var distance = new DistanceJointState();
            Assert.False(distance.MinDistanceEnabled || distance.MaxDistanceEnabled || distance.IsSpringy);

            // Values changed on nested descriptions must survive the round trip, while the
            // untouched motor target keeps its default of 40000.
            revolute.LimitEnabled = true;
            revolute.LimitDescription.HighLimit.Value = 90;
            revolute.SpringDescription.Damper = 3;
            revolute.BreakableSettings.IsBreakable = true;
            RevoluteJointState loaded = RoundTrip(revolute);
            Assert.True(loaded.LimitEnabled && loaded.BreakableSettings.IsBreakable);
            Assert.Equal(new[] { 90f, 3f, 40000f }, new[] { loaded.LimitDescription.HighLimit.Value, loaded.SpringDescription.Damper, loaded.MotorDescription.VelocityTarget });
            distance.MaxDistance = 12;
            distance.IsSpringy = true;
            DistanceJointState distanceLoaded = RoundTrip(distance);
            Assert.Equal(12f, distanceLoaded.MaxDistance);
            Assert.True(distanceLoaded.IsSpringy);
            // The fixed and prismatic states have no settings checked here, so their round trip
            // only has to give back the same concrete type.
            Assert.IsType<FixedJointState>(RoundTrip(new FixedJointState()));
            Assert.IsType<PrismaticJointState>(RoundTrip(new PrismaticJointState()));

            // Clone must copy each nested description. Changing the limit, motor, spring and
            // breakable settings on the clone leaves the original at 90, 0, 0 and float.MaxValue.
            var clone = (RevoluteJointState)revolute.Clone();
            clone.LimitDescription.HighLimit.Value = 10;
            clone.MotorDescription.MaxForce = 5;
            clone.SpringDescription.Spring = 5;
            clone.BreakableSettings.MaxForce = 5;
            Assert.Equal(90f, revolute.LimitDescription.HighLimit.Value);
            Assert.Equal(new[] { 0f, 0f, float.MaxValue }, new[] { revolute.MotorDescription.MaxForce, revolute.SpringDescription.Spring, revolute.BreakableSettings.MaxForce });
        }

        [Fact]
        public void StatesGoToTheNativeDescriptorAndBack()
        {
            var revolute = new RevoluteJointState { LimitEnabled = true, MotorEnabled = true, IsSpringy = true };
            revolute.LimitDescription.LowLimit.Value = 30;
            revolute.LimitDescription.HighLimit.Value = 90;
            revolute.LimitDescription.HighLimit.Restitution = 0.5f;
            revolute.MotorDescription.MaxForce = 100;
            revolute.MotorDescription.FreeSpin = true;
            revolute.SpringDescription.Spring = 2;
            // GetNativeDesc returns a pointer to a native descriptor filled from the state. With
            // limit, motor and spring all enabled, the revolute flags word is 7.
            NxJointDesc* pDesc = revolute.GetNativeDesc();
            Assert.Equal(NxJointType.NX_JOINT_REVOLUTE, pDesc->Type);
            Assert.Equal(7, pDesc->Flags);
            // Limits are given in degrees and stored in radians, so 30 becomes PI/6 and 90 becomes
            // PI/2, compared to 5 decimals.
            Assert.Equal(Math.PI / 6, pDesc->LowLimit.Value, 5);
            Assert.Equal(Math.PI / 2, pDesc->HighLimit.Value, 5);
            Assert.Equal(new[] { 0.5f, 100f, 2f }, new[] { pDesc->HighLimit.Restitution, pDesc->Motor.MaximumForce, pDesc->Spring.Spring });
            // The managed bool FreeSpin arrives as the native integer 1.
            Assert.Equal(1, pDesc->Motor.FreeSpin);

            // Reading the descriptor into a fresh state turns the flags back into the enabled
            // options and the radians back into degrees, within 3 decimals.
            var back = new RevoluteJointState();
            back.SetFromNativeDesc(pDesc);
            Assert.True(back.LimitEnabled && back.MotorEnabled && back.IsSpringy && back.MotorDescription.FreeSpin);
            Assert.Equal(30, back.LimitDescription.LowLimit.Value, 3);
            Assert.Equal(90, back.LimitDescription.HighLimit.Value, 3);

            var distance = new DistanceJointState { MaxDistanceEnabled = true, IsSpringy = true, MaxDistance = 8, SpringCoefficient = 3 };
            pDesc = distance.GetNativeDesc();
            // The distance descriptor's own fields are read at raw byte offsets. The int at 136 is
            // its flags word, which is 5 with max distance and spring enabled, and the float at
            // 116 is the maximum distance.
            Assert.Equal(5, *(int*)((byte*)pDesc + 136));
            Assert.Equal(8f, *(float*)((byte*)pDesc + 116));
            var distanceBack = new DistanceJointState();
            distanceBack.SetFromNativeDesc(pDesc);
            Assert.True(distanceBack.MaxDistanceEnabled && distanceBack.IsSpringy && !distanceBack.MinDistanceEnabled);
            Assert.Equal(3f, distanceBack.SpringCoefficient);
            // Enabling the minimum distance as well raises that word from 5 to 7. Each
            // GetNativeDesc call reflects the state at the moment of the call.
            distance.MinDistanceEnabled = true;
            Assert.Equal(7, *(int*)((byte*)distance.GetNativeDesc() + 136));
        }

        /// <summary>
        /// Visualizes a joint running from x=0 to x=4, with its anchor at x=2 and its axis along z.
        /// It returns the recording render interface so callers can count and inspect the lines
        /// drawn.
        /// </summary>
        static IVRenderInterface* Draw(JointStateBase state)
        {
            VVertex3f start = new VVertex3f { x = 0 }, end = new VVertex3f { x = 4 }, pos = new VVertex3f { x = 2 }, dir = new VVertex3f { z = 1 };
            IVRenderInterface* pRenderer = IVRenderInterface.Create();
            state.Visualize(pRenderer, &start, &end, &pos, &dir);
            return pRenderer;
        }

        [Fact]
        public void EachStateDrawsItsJointIntoTheRenderInterface()
        {
            IVRenderInterface* pFixed = Draw(new FixedJointState());
            // A fixed joint draws a single line, which ends at the end point x=4.
            Assert.Equal(4f, Assert.Single(pFixed->Lines).End.x);
            Assert.Single(Draw(new DistanceJointState())->Lines);
            // A springy distance joint adds a second line to the single line of the plain one.
            Assert.Equal(2, Draw(new DistanceJointState { IsSpringy = true })->Lines.Count);
            Assert.Equal(4, Draw(new PrismaticJointState())->Lines.Count);
            IVRenderInterface* pRevolute = Draw(new RevoluteJointState());
            // The revolute joint draws 28 lines, and each starts within 1.001 of z=0, the anchor's
            // height along the axis.
            Assert.Equal(28, pRevolute->Lines.Count);
            foreach (var line in pRevolute->Lines)
                Assert.InRange(line.Start.z, -1.001f, 1.001f);
        }
    }

    public unsafe class JointInstanceTests
    {
        /// <summary>
        /// Wraps a newly created native entity so it can be given to the joint as an entity actor.
        /// </summary>
        static EngineInstanceEntity Entity()
        {
            return new EngineInstanceEntity { NativeEntity = (IntPtr)VisBaseEntity_cl.Create() };
        }

        /// <summary>
        /// Casts the joint's native object handle to the native joint for direct inspection. The
        /// handle is IntPtr.Zero while no native joint exists.
        /// </summary>
        static vPhysXJoint* Joint(EngineInstancePhysXJoint joint)
        {
            return (vPhysXJoint*)joint.GetNativeObject();
        }

        [Fact]
        public void JointTakesTwoActorsAndRecreatesItsNativeJointOnEachChange()
        {
            var joint = new EngineInstancePhysXJoint();
            joint.SetPosition(1, 2, 3);
            var distance = new DistanceJointState { MaxDistanceEnabled = true, MaxDistance = 4 };
            joint.SetJointType(PhysXJointType_e.Distance, distance);
            var anchor = new Shape3D("anchor") { Position = new Vector3F(5, 6, 7) };
            // One actor is not enough: the joint accepts it but builds no native joint and reports
            // its configuration as invalid.
            Assert.True(joint.AddWorldActor(1, anchor));
            Assert.True(joint.GetNativeObject() == IntPtr.Zero);
            Assert.False(joint.IsConfigurationValid());

            EngineInstanceEntity entity = Entity();
            var local = new Vector3F(0, 0, 1);
            // The second actor completes the pair, so a native joint is created at once from the
            // distance state.
            Assert.True(joint.AddEntityActor(2, entity, ref local));
            vPhysXJoint* pFirst = Joint(joint);
            Assert.True(joint.IsConfigurationValid());
            Assert.Equal(NxJointType.NX_JOINT_DISTANCE, pFirst->m_pDesc->Type);
            Assert.Equal(4f, *(float*)((byte*)pFirst->m_pDesc + 116));
            // Actor 0 is a world shape, so its local anchor is the shape's world position (x=5).
            // The entity's local anchor is the passed offset (z=1), and the global anchor is the
            // joint position (z=3).
            Assert.Equal(5f, pFirst->m_pDesc->LocalAnchor0.x);
            Assert.Equal(1f, pFirst->m_pDesc->LocalAnchor1.z);
            Assert.True(pFirst->m_pDesc->Actor1 == (VisBaseEntity_cl*)entity.NativeEntity);
            Assert.Equal(3f, pFirst->m_pDesc->GlobalAnchor.z);
            // The distance state is not breakable, so the native joint keeps breaking off and a
            // max force of 0.
            Assert.False(pFirst->m_bBreakable);
            Assert.Equal(0f, pFirst->m_fMaxForce);

            // With both actors held, a third one is refused whether it is a shape, an entity, or
            // an entity without a native object. Index 3 itself is not the reason, since an empty
            // joint accepts index 3.
            Assert.False(joint.AddWorldActor(3, anchor));
            Assert.False(joint.AddEntityActor(3, Entity(), ref local));
            Assert.False(joint.AddEntityActor(3, new EngineInstanceEntity(), ref local));

            var revolute = new RevoluteJointState();
            revolute.BreakableSettings.IsBreakable = true;
            revolute.BreakableSettings.MaxForce = 50;
            revolute.BreakableSettings.MaxTorque = 60;
            // Changing the type rebuilds the native joint. The earlier one drops to a reference
            // count of 0, and the new one takes the breakable limits plus a global axis of (0,1,0)
            // from the 90 degree orientation set before it, compared after rounding to 5 decimals.
            joint.SetOrientation(90, 0, 0);
            joint.SetJointType(PhysXJointType_e.Revolute, revolute);
            vPhysXJoint* pSecond = Joint(joint);
            VVertex3f axis = pSecond->m_pDesc->GlobalAxis;
            Assert.Equal(new[] { 0f, 1f, 0f }, new[] { axis.x, axis.y, axis.z }.Select(v => (float)Math.Round(v, 5)));
            Assert.Equal(0, pFirst->m_iRefCount);
            Assert.Equal(NxJointType.NX_JOINT_REVOLUTE, pSecond->m_pDesc->Type);
            Assert.True(pSecond->m_bBreakable);
            Assert.Equal(new[] { 50f, 60f }, new[] { pSecond->m_fMaxForce, pSecond->m_fMaxTorque });

            // Removing an actor breaks the pair, so the native joint is released and none is left.
            Assert.True(joint.RemoveActor(1));
            Assert.Equal(0, pSecond->m_iRefCount);
            Assert.True(joint.GetNativeObject() == IntPtr.Zero);
        }

        [Fact]
        public void JointExportsItsNativeJointAndHasAFixedBoundingBox()
        {
            var joint = new EngineInstancePhysXJoint();
            // The archive is allocated on the native heap so the joint can write into it through
            // the raw pointer carried by the export info.
            VArchive* pArchive = NativeHeap.New<VArchive>();
            var info = new SceneExportInfo { NativeShapeArchivePtr = (IntPtr)pArchive };
            // Without actors there is no native joint, yet export still succeeds and writes no
            // object.
            Assert.True(joint.OnExport(info));
            Assert.Equal(0, pArchive->m_iObjectCount);

            joint.SetJointType(PhysXJointType_e.Fixed, new FixedJointState());
            joint.AddWorldActor(1, new Shape3D("a"));
            joint.AddWorldActor(2, new Shape3D("b"));
            Assert.True(joint.OnExport(info));
            // Once the joint is built, export writes it, and the archive records it as a pointer 8
            // bytes past the native object's start.
            Assert.True((byte*)pArchive->m_pLastObject == (byte*)joint.GetNativeObject() + 8);

            // The bounding box follows the global unit scaling: with a factor of 2 it spans -10 to
            // 10 on the checked axes. The factor is set back to 1 afterwards because the editor
            // settings are shared by all tests.
            EditorManager.Settings.GlobalUnitScaling = 2;
            var box = new BoundingBox();
            Assert.True(joint.GetLocalBoundingBox(ref box));
            Assert.Equal(new[] { -10f, 10f }, new[] { box.X1, box.Z2 });
            EditorManager.Settings.GlobalUnitScaling = 1;
        }

        [Fact]
        public void RemovingAnActorTheJointDoesNotHoldIsRefused()
        {
            var joint = new EngineInstancePhysXJoint();
            // RemoveActor returns false for an index the joint does not hold, both on an empty
            // joint and for a free index next to a held one.
            Assert.False(joint.RemoveActor(1));
            joint.AddWorldActor(1, new Shape3D("a"));
            Assert.False(joint.RemoveActor(2));
            Assert.True(joint.RemoveActor(1));
            // Once empty again, the joint accepts a new actor, even at index 3 and with a null
            // shape.
            Assert.True(joint.AddWorldActor(3, null));
        }
    }
}
