/*
 * Checks the ManagedFramework layer that links editor classes to native engine structs. The areas
 * covered are singleton setup, conversion of matrices, boxes, shader effects and native variables,
 * engine components, 3D instance objects, the Lua symbol lists, the remote platform, visibility
 * zones, surfaces and the extended module. Most tests allocate native structs with NativeHeap,
 * make one managed call and then read the struct's fields to check where each value landed. The
 * editor's managers live in static EditorManager fields, so tests that need them call OneTimeInit
 * first and OneTimeDeInit last.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using CSharpFramework;
using CSharpFramework.BaseTypes;
using CSharpFramework.DynamicProperties;
using CSharpFramework.Math;
using CSharpFramework.Scene;
using CSharpFramework.Shapes;
using ManagedBase;
using ManagedFramework;
using Xunit;

namespace Editor.Tests.ManagedFrameworkTests
{
    public unsafe class SingletonAndConversionTests
    {
        [Fact]
        public void OneTimeInitFillsTheEditorsSingletonsAndDeInitClearsThem()
        {
            ManagedFramework.ManagedFramework.OneTimeInit();
            Assert.IsType<VisionAssetManager>(EditorManager.AssetManager);
            Assert.IsType<VisionPlatformManager>(EditorManager.PlatformManager);
            Assert.IsType<EngineComponentManager>(EditorManager.ShapeComponentManager);
            Assert.Equal(0.5f, Assert.IsType<VisionRendererNodeManager>(EditorManager.RendererNodeManager).m_fDayTime);
            Assert.IsType<VisionVisibilityBuilder>(EditorManager.VisibilityBuilder);
            ManagedFramework.ManagedFramework.OneTimeDeInit();
            Assert.Null(EditorManager.AssetManager);
            Assert.Null(EditorManager.PlatformManager);
            Assert.Null(EditorManager.ShapeComponentManager);
            Assert.Null(EditorManager.RendererNodeManager);
            Assert.Null(EditorManager.VisibilityBuilder);
        }

        [Fact]
        public void MatricesAndBoxesConvertBothWays()
        {
            var m4 = new Matrix4F();
            m4.Set(1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16);
            VisMatrix4x4_cl* pNative4 = NativeHeap.New<VisMatrix4x4_cl>();
            // The twelfth value passed to Set, 12, appears at native index 11, so the sixteen
            // values keep their order in the native array. Converting back must give an equal
            // Matrix4F.
            ConversionUtils.Matrix4FToVisMatrix4x4(pNative4, ref m4);
            Assert.Equal(12f, pNative4->m[11]);
            var back4 = new Matrix4F();
            ConversionUtils.VisMatrix4x4ToMatrix4F(ref back4, pNative4);
            Assert.Equal(m4, back4);

            var m3 = new Matrix3F();
            m3.Set(1, 2, 3, 4, 5, 6, 7, 8, 9);
            VisMatrix3x3_cl* pNative3 = NativeHeap.New<VisMatrix3x3_cl>();
            // For the 3x3 matrix only the round trip is compared, not the native layout.
            ConversionUtils.Matrix3FToVisMatrix3x3(pNative3, ref m3);
            var back3 = new Matrix3F();
            ConversionUtils.VisMatrix3x3ToMatrix3F(ref back3, pNative3);
            Assert.Equal(m3, back3);

            VisBoundingBox_cl box;
            // The native box stores min and max as four components with w set to 1, so
            // (-1,-2,-3)/(4,5,6) becomes (-1,-2,-3,1)/(4,5,6,1).
            ConversionUtils.BoundingBoxToVBoundingBox(&box, new BoundingBox(-1, -2, -3, 4, 5, 6));
            Assert.Equal(new[] { -1f, -2f, -3f, 1f, 4f, 5f, 6f, 1f }, new[] { box.m_vMin.x, box.m_vMin.y, box.m_vMin.z, box.m_vMin.w, box.m_vMax.x, box.m_vMax.y, box.m_vMax.z, box.m_vMax.w });
            // A default BoundingBox comes through with min x at float.MaxValue and max z at
            // float.MinValue.
            ConversionUtils.BoundingBoxToVBoundingBox(&box, new BoundingBox());
            Assert.Equal(new[] { float.MaxValue, float.MinValue }, new[] { box.m_vMin.x, box.m_vMax.z });
        }

        [Fact]
        public void ShaderEffectIsCompiledFromAConfigAndDescribedBack()
        {
            var config = new ShaderEffectConfig(null) { ShaderLibFilename = "Shaders/Water.ShaderLib", EffectName = "Ripples", EffectParameter = "Speed=2;" };
            // The two flags give 3 when both are true and 1 when only the first is true, so the
            // second flag adds 2 to m_iFlags.
            VCompiledEffect* pFX = ConversionUtils.GetShaderEffect(config, true, true);
            Assert.Equal(3, pFX->m_iFlags);
            Assert.Equal(1, ConversionUtils.GetShaderEffect(config, true, false)->m_iFlags);

            // GetShaderEffectConfig follows the compiled effect to its resource and library and
            // returns their file name, effect name and parameter string. A null effect gives a
            // null config.
            ShaderEffectConfig described = ConversionUtils.GetShaderEffectConfig(null, null, pFX);
            Assert.Equal(new[] { "Shaders/Water.ShaderLib", "Ripples", "Speed=2;" }, new[] { described.ShaderLibFilename, described.EffectName, described.EffectParameter });
            Assert.Null(ConversionUtils.GetShaderEffectConfig(null, null, null));
            // A config with no library file or effect name gives a null native effect.
            Assert.True(ConversionUtils.GetShaderEffect(new ShaderEffectConfig(null), 0) == null);
        }

        [Fact]
        public void SceneSingletonsSerializeAndReplacementPathComesFromTheExportProfile()
        {
            // GetReplacementResourceFile reads the export profile of EditorManager.Scene, so a
            // scene must be set first. It returns null until AbsoluteReplacementResourcePath is
            // set, and after that it joins that path with the file name.
            EditorManager.Scene = new IScene();
            var assets = new VisionAssetManager();
            Assert.Null(assets.GetReplacementResourceFile("a.dds"));
            EditorManager.Scene.CurrentExportProfile.AbsoluteReplacementResourcePath = "/export/replace";
            Assert.Equal(Path.Combine("/export/replace", "a.dds"), assets.GetReplacementResourceFile("a.dds"));

            var formatter = new BinaryFormatter();
            // Each object is written and read back with BinaryFormatter, which needs both types to
            // be serializable. The object read back must have the same type as the one written.
            foreach (object o in new object[] { new VisionSky(), new VisionRenderer((ISceneObject)null) })
            {
                var stream = new MemoryStream();
                formatter.Serialize(stream, o);
                stream.Position = 0;
                Assert.IsType(o.GetType(), formatter.Deserialize(stream));
            }
        }
    }

    public unsafe class VariableAndComponentTests
    {
        /// <summary>
        /// Creates a native variable. The trailing optional arguments are category, editor hints,
        /// hint bits and a comma-separated list of enum values.
        /// </summary>
        static VisVariable_cl* Var(string name, int type, string def, string desc, string category = null, string hints = null, int hintBits = 0, string enumValues = null)
        {
            return VisVariable_cl.Create(name, type, def, desc, category, hints, hintBits, enumValues);
        }

        [Fact]
        public void NativeVariableBecomesAPropertyWithItsAttributes()
        {
            // Type code 2 gives a float property with "1.5" parsed to 1.5f. "Min=0; Max=10" is
            // split at the semicolon and trimmed into two hints, and hint bits 16 become the
            // IPix2D scene object key.
            DynamicPropertyType speed = ConversionUtils.ConvertVariable(Var("Speed", 2, "1.5", "How fast", "Motion", "Min=0; Max=10", 16));
            Assert.Equal(new object[] { "Speed", typeof(float), 1.5f, "How fast", "Motion" }, new object[] { speed.Name, speed.NativeType, speed.DefaultValue, speed.Description, speed.Category });
            Assert.Equal(new[] { "Min=0", "Max=10" }, speed.EditorHints);
            Assert.Equal(IEngineManager.ObjectKeyType_e.IPix2D, speed.SceneObjectKey);

            // Type code 9 becomes a bitmap-browse property. Here the same hint bits 16 and the
            // hint text give neither editor hints nor a key, so hint handling depends on the type
            // code.
            DynamicPropertyType texture = ConversionUtils.ConvertVariable(Var("Texture", 9, "a.dds", "", null, "Ignored", 16));
            Assert.True(texture.BitmapBrowse);
            Assert.Empty(texture.EditorHints);
            Assert.Null(texture.SceneObjectKey);
            Assert.Null(texture.Category);

            // Type code 3 with enum values builds an enum type whose member names follow the list
            // in order, and the default "Loop" becomes that member.
            DynamicPropertyType mode = ConversionUtils.ConvertVariable(Var("Mode", 3, "Loop", "", enumValues: "Once,Loop,PingPong"));
            Assert.True(mode.NativeType.IsEnum);
            Assert.Equal(new[] { "Once", "Loop", "PingPong" }, Enum.GetNames(mode.NativeType));
            Assert.Equal("Loop", mode.DefaultValue.ToString());

            // An unknown type code yields null instead of a property.
            Assert.Null(ConversionUtils.ConvertVariable(Var("Unknown", 42, "", "")));
        }

        static ShapeComponent NewComponent(string type)
        {
            // Registers the native type with a float Speed defaulting to "1" and an enum Mode of
            // Once or Loop. The managed component gets only Speed, with the value 2.5. The second
            // test calls this twice with the same type name, so registering a name again is
            // accepted.
            IVObjectComponent.RegisterType(type, (IntPtr)Var("Speed", 2, "1", ""), (IntPtr)Var("Mode", 3, "Once", "", enumValues: "Once,Loop"));
            var component = new ShapeComponent(new DynamicPropertyCollectionType(type));
            component.Properties.Add(new DynamicProperty(new DynamicPropertyType("Speed", typeof(float), 1f, ""), 2.5f));
            return component;
        }

        [Fact]
        public void ComponentIsCreatedNativelyWithItsIDAndPropertiesAndAttachesOncePerType()
        {
            ManagedFramework.ManagedFramework.OneTimeInit();
            var manager = (EngineComponentManager)EditorManager.ShapeComponentManager;
            ShapeComponent component = NewComponent("VMoverComponent");
            // The native component receives Speed as "2.5" from the managed property. Mode keeps
            // its native default "Once" because the component has no managed Mode.
            manager.CreateNativeComponent(component);
            var pNative = (VisTypedEngineObject_cl*)component.NativePtr;
            Assert.Equal("VMoverComponent", component.IDString);
            Assert.Equal("2.5", pNative->GetVariableValue("Speed"));
            Assert.Equal("Once", pNative->GetVariableValue("Mode"));

            // A property backed by a native variable gets no flags, while one without a native
            // variable is Hidden.
            Assert.Equal(PropertyFlags_e.None, manager.GetComponentPropertyFlags(component, (DynamicProperty)component.Properties[0]));
            Assert.Equal(PropertyFlags_e.Hidden, manager.GetComponentPropertyFlags(component, new DynamicProperty(new DynamicPropertyType("Other", typeof(int), 0, ""), 0)));
            var values = new StringCollection();
            // The standard values of an enum variable are its member names in declaration order.
            manager.GetComponentStandardValues(component, "Mode", values);
            Assert.Equal(new[] { "Once", "Loop" }, values.Cast<string>());

            var entity = new TestObject();
            string error = null;
            Assert.True(entity.CanAttachComponent(component, ref error));
            // TestObject wraps a native VisBaseEntity_cl, and attaching puts exactly one component
            // on it.
            entity.OnAttachComponent(component);
            Assert.Equal(1, ((VisTypedEngineObject_cl*)entity.pObject)->ComponentCount);

            ShapeComponent second = NewComponent("VMoverComponent");
            // A second component of the same type is refused with an error naming the type. An
            // unregistered type is refused, and so is any component on an object whose native
            // pointer is null.
            Assert.False(entity.CanAttachComponent(second, ref error));
            Assert.Contains("VMoverComponent", error);
            Assert.False(entity.CanAttachComponent(new ShapeComponent(new DynamicPropertyCollectionType("NoSuchType")), ref error));
            Assert.False(new TestObject { pObject = null }.CanAttachComponent(second, ref error));

            // Removing the component brings the native count back to 0, after which a component of
            // that type may attach again.
            entity.OnRemoveComponent(component);
            Assert.Equal(0, ((VisTypedEngineObject_cl*)entity.pObject)->ComponentCount);
            Assert.True(entity.CanAttachComponent(second, ref error));
            ManagedFramework.ManagedFramework.OneTimeDeInit();
        }

        [Fact]
        public void PropertiesAreWrittenToTheNativeObjectAndUnknownOnesRefused()
        {
            ShapeComponent component = NewComponent("VWriterComponent");
            var pNative = (VisTypedEngineObject_cl*)IVObjectComponent.Create("VWriterComponent");
            component.Properties.Add(null);
            component.Properties.Add(new DynamicProperty(new DynamicPropertyType("Mode", typeof(string), "", ""), "Loop"));
            // SetObjectVariables skips the null entry in the list. It writes Speed and Mode, and
            // Mode is accepted as the string "Loop" for an enum variable.
            ConversionUtils.SetObjectVariables(pNative, component);
            Assert.Equal(new[] { "2.5", "Loop" }, new[] { pNative->GetVariableValue("Speed"), pNative->GetVariableValue("Mode") });
            // SetObjectVariable returns false for a name with no native variable and for a null
            // object.
            Assert.False(ConversionUtils.SetObjectVariable(pNative, new DynamicProperty(new DynamicPropertyType("Missing", typeof(int), 0, ""), 1)));
            Assert.False(ConversionUtils.SetObjectVariable(null, (DynamicProperty)component.Properties[0]));
        }
    }

    public unsafe class TestObject : IEngineInstanceObject3D
    {
        /// <summary>
        /// Each instance creates its own native object when it is constructed. A test can replace
        /// pObject with null to model an object that has no native side.
        /// </summary>
        public VisObject3D_cl* pObject = VisObject3D_cl.Create("VisBaseEntity_cl");
        public override void* GetObject3D() { return pObject; }
    }

    public unsafe class InstanceAndSceneTests
    {
        [Fact]
        public void EngineInstanceMovesParentsAndListsTriggerLinks()
        {
            var child = new TestObject();
            var parent = new TestObject();
            child.SetUniqueID(77);
            // SetUniqueID and SetPosition write straight into the native object, and
            // GetNativeObject returns that same pointer.
            child.SetPosition(1, 2, 3);
            Assert.Equal(77UL, child.pObject->m_iUniqueID);
            Assert.Equal(new[] { 1f, 2f, 3f }, new[] { child.pObject->m_fPosX, child.pObject->m_fPosY, child.pObject->m_fPosZ });
            Assert.Equal((IntPtr)child.pObject, child.GetNativeObject());
            Assert.True(child.SupportsComponents);

            child.OnAttachToParent(parent);
            Assert.True(child.pObject->m_pParent == parent.pObject);
            child.OnDetachFromParent();
            // A second detach with no parent leaves the parent null. The single recompute call
            // counts one visibility update.
            child.OnDetachFromParent();
            Assert.True(child.pObject->m_pParent == null);
            child.OnRecomputeVisibility();
            Assert.Equal(1, child.pObject->m_iVisibilityUpdates);

            IVObjectComponent.RegisterType("VisTriggerSourceComponent_cl");
            IVObjectComponent.RegisterType("VisTriggerTargetComponent_cl");
            foreach (string name in new[] { "OnTouch", "OnLeave" })
            {
                IVObjectComponent* pSource = IVObjectComponent.Create("VisTriggerSourceComponent_cl");
                // Each source component carries the trigger name as its component ID string. Two
                // sources, OnTouch and OnLeave, go on the child, followed by one target component.
                pSource->m_iComponentID = IVObjectComponent.RegisterIDString(name);
                ((VisTypedEngineObject_cl*)child.pObject)->AddComponent(pSource);
            }
            ((VisTypedEngineObject_cl*)child.pObject)->AddComponent(IVObjectComponent.Create("VisTriggerTargetComponent_cl"));
            var owner = new Shape3D("door");
            var sources = new LinkCollection { new LinkSource(owner, "OnTouch") };
            var targets = new LinkCollection();
            // sources already holds an OnTouch link before the call, yet afterwards each trigger
            // name appears once, so an existing link is not added twice. The target component
            // gives a single LinkTarget.
            child.GetNativeLinks(owner, sources, targets);
            Assert.Equal(new[] { "OnTouch", "OnLeave" }, sources.Select(l => l.PrimaryStringId));
            Assert.IsType<LinkTarget>(Assert.Single(targets));
        }

        /// <summary>
        /// These bind the same Lua 5.1 library that opens the script manager's main state.
        /// </summary>
        [DllImport("liblua5.1.so.0")] static extern int luaL_loadstring(lua_State* L, string s);
        [DllImport("liblua5.1.so.0")] static extern int lua_pcall(lua_State* L, int nargs, int nresults, int errfunc);
        [DllImport("liblua5.1.so.0")] static extern int luaL_newmetatable(lua_State* L, string name);
        [DllImport("liblua5.1.so.0")] static extern void lua_setfield(lua_State* L, int idx, string k);
        [DllImport("liblua5.1.so.0")] static extern int luaL_ref(lua_State* L, int t);

        [Fact]
        public void LuaGlobalsAndMetatableFunctionsAreListed()
        {
            lua_State* L = ManagedWrapper.VScriptManager.Instance->MainState;
            luaL_newmetatable(L, "VisObject");
            // In Lua 5.1, -10002 is the globals table and -10000 the registry. This call pops the
            // new metatable into the global VisObjectMeta, and luaL_newmetatable has also stored
            // it in the registry under "VisObject".
            lua_setfield(L, -10002, "VisObjectMeta");
            Assert.Equal(0, luaL_loadstring(L, "count = 3; name = 'x'; function Spawn() end; VisObjectMeta.__index = function() end; function VisObjectMeta.SetPosition() end; function VisObjectMeta.Spawn() end; return 5, VisObjectMeta"));
            // The chunk defines a number, a string and a function global and adds three functions
            // to the metatable. Running it with two results leaves 5 and the metatable on the
            // stack for the two luaL_ref calls, which pop the metatable first and then 5.
            Assert.Equal(0, lua_pcall(L, 0, 2, 0));
            luaL_ref(L, -10000); // the metatable again, under a number key of the registry
            luaL_ref(L, -10002); // a number-keyed global

            var globals = ScriptManager.GetGlobalSymbols().ToDictionary(s => s.Name, s => s.Type);
            Assert.Equal(SymbolType.Number, globals["count"]);
            Assert.Equal(SymbolType.String, globals["name"]);
            Assert.Equal(SymbolType.Function, globals["Spawn"]);
            Assert.Equal(SymbolType.Table, globals["VisObjectMeta"]);
            // __index holds a function but is not listed, Spawn is listed even though a global of
            // that name exists, and each name appears once although the metatable is reachable
            // twice. The names are sorted because their order is not fixed.
            Assert.Equal(new[] { "SetPosition", "Spawn" }, ScriptManager.GetFunctionsFromMetaTables().Select(s => s.Name).OrderBy(n => n));
        }

        [Fact]
        public void RemoteSceneIsLoadedAndRestartedWithTheEditorCamera()
        {
            var platform = new VisionPlatformManager();
            // Before any load, the manager is uninitialized and cannot restart. LoadScene connects
            // the device and loads, which marks it initialized.
            Assert.False(platform.IsInitialized());
            Assert.False(platform.RestartCurrentScene());
            Assert.False(platform.CanRestart());
            Assert.True(platform.LoadScene("/data/levels", "Harbour.vscene"));
            Assert.True(platform.IsInitialized());
            Assert.True(platform.CanRestart());

            EditorManager.ActiveView = new VisionViewBase { CameraPosition = new Vector3F(10, 20, 30), CameraAngles = new Vector3F(90, 0, 0) };
            // Restarting loads the scene again with the active view's camera, so the device's load
            // count is 2. The camera position and the first CameraAngles component, 90, go to the
            // first four camera slots.
            Assert.True(platform.RestartCurrentScene());
            Assert.True(platform.RegisterMessageCallback());
            // The device is reached through the callback target installed by
            // RegisterMessageCallback.
            var device = (vPlatformStubBase*)IPlatformManager.InstalledCallbackTarget;
            Assert.Equal(2, device->m_iLoadCount);
            Assert.Equal("Harbour.vscene", new string(device->m_szSceneName));
            Assert.Equal(new[] { 10f, 20f, 30f, 90f }, new[] { device->m_Camera[0], device->m_Camera[1], device->m_Camera[2], device->m_Camera[3] });
        }

        [Fact]
        public void VisibilityZonesAreAppliedToTheEngineAndReleased()
        {
            IVisSceneManager_cl* pScene = IVisSceneManager_cl.Instance;
            var builder = new VisionVisibilityBuilder();
            var zones = new[] { new VisibilityZoneShape("a"), new VisibilityZoneShape("b") };
            builder.VisibilityZones.AddRange(zones);

            EditorManager.EngineManager.DeInitEngine();
            // ApplyToEngine refuses while the engine is not initialized. After InitEngine it hands
            // each zone's native pointer to the scene manager in list order, so zone "b" is at
            // index 1.
            Assert.False(builder.ApplyToEngine());
            EditorManager.EngineManager.InitEngine();
            Assert.True(builder.ApplyToEngine());
            Assert.Equal(2, pScene->VisibilityZoneCount);
            Assert.Equal(zones[1].NativeZonePointer, (IntPtr)pScene->GetVisibilityZone(1));

            builder.UseInEngine = false;
            // With UseInEngine off, applying releases the zones: the engine count drops to 0 and
            // every shape's pointer becomes zero.
            Assert.True(builder.ApplyToEngine());
            Assert.Equal(0, pScene->VisibilityZoneCount);
            Assert.All(zones, z => Assert.Equal(IntPtr.Zero, z.NativeZonePointer));
            EditorManager.EngineManager.DeInitEngine();
        }

        [Fact]
        public void SurfaceSettingsLandAtTheirNativeOffsets()
        {
            var surface = new VisionSurface();
            VisSurface_cl* pNative = NativeHeap.New<VisSurface_cl>();
            surface.m_pSurface = pNative;
            // Each setter writes into the native struct at its fixed offset. Dynamic is stored as
            // 2, true as 1, and the ARGB colour as r, g, b, a bytes.
            surface.SetLightingMethod(LightingMethod_e.Dynamic);
            surface.SetDoubleSided(true);
            surface.SetAmbientColor(Color.FromArgb(40, 10, 20, 30));
            surface.SetSpecularMul(2f);
            surface.SetLightmapProperties(3, 512, 70000, 0.25f);
            surface.SetShaderMode(ISurface.SHADERMODE.MANUAL);
            surface.SetSortingKey(300);
            Assert.Equal((sbyte)2, pNative->m_eLightingMethod);
            Assert.Equal((sbyte)1, pNative->m_bDoubleSided);
            Assert.Equal(new byte[] { 10, 20, 30, 40 }, new[] { pNative->m_AmbientColor.r, pNative->m_AmbientColor.g, pNative->m_AmbientColor.b, pNative->m_AmbientColor.a });
            Assert.Equal(2f, pNative->m_fSpecMul);
            // The size values 512 and 70000 go into shorts, so 70000 wraps to 70000 - 65536 =
            // 4464.
            Assert.Equal(new[] { 512, 70000 - 65536 }, new int[] { pNative->m_iLightmapPageSizeX, pNative->m_iLightmapPageSizeY });
            Assert.Equal(ISurface.SHADERMODE.MANUAL, surface.GetShaderMode());
            // The sorting key 300 is stored in an sbyte and wraps to 300 - 256 = 44.
            Assert.Equal((sbyte)44, pNative->m_iSortingKey);
            Assert.True(surface.GetNativeSurfacePointer() == (IntPtr)pNative);
        }

        [Fact]
        public void ExtendedModuleStartsAndSavesAMaterial()
        {
            ExtendedManaged.ManagedModule.InitManagedModule();
            var material = new ExtendedManaged.Material { fname = System.Text.Encoding.ASCII.GetBytes("Stone.material") };
            string path = Path.GetTempFileName();
            using (var file = new FileStream(path, FileMode.Create))
                Assert.True(material.SaveToFile(file));
            Assert.Equal("Stone.material", File.ReadAllText(path));
            ExtendedManaged.ManagedModule.DeInitManagedModule();
        }
    }
}
