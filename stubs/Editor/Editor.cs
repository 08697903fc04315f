// Stand-in for the level editor that hosts the modules: its manager singletons, engine manager,
// view and scene, and the base classes the modules derive from.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using CSharpFramework.Math;
using CSharpFramework.Scene;
using CSharpFramework.Shapes;
using CSharpFramework.AssetManagement;

namespace CSharpFramework
{
    public static class EditorManager
    {
        public enum Mode
        {
            Editing,
            PlayingInEditor,
        }

        static IScene s_Scene;
        public static VisionViewBase ActiveView;
        public static IEngineManager EngineManager = new IEngineManager();
        public static ApplicationLayout ApplicationLayout = new ApplicationLayout();
        public static EditorGUI GUI = new EditorGUI();
        public static event SceneChangedEventHandler SceneChanged;

        /// <summary>
        /// The open scene; setting it tells the plug-ins.
        /// </summary>
        public static EditorSettings Settings = new EditorSettings();

        public static IScene Scene
        {
            get { return s_Scene; }
            set
            {
                s_Scene = value;
                if (SceneChanged != null)
                    SceneChanged(null, new SceneChangedArgs(value));
            }
        }

        // The slots the framework fills with its singletons, one per base type.
        public static IAssetManager AssetManager;
        public static IPlatformManager PlatformManager;
        public static IShapeComponentManager ShapeComponentManager;
        public static IRendererNodeManager RendererNodeManager;
        public static IVisibilityBuilder VisibilityBuilder;
    }

    public class EditorSettings
    {
        public float GlobalUnitScaling = 1.0f;
    }

    /// <summary>
    /// The order of a property in the property grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        public int Order;

        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }
    }

    public static class Utils
    {
        public static float RadianToGrad(float fRadian) { return fRadian * (180.0f / (float)System.Math.PI); }
        public static float GradToRadian(float fGrad) { return fGrad * ((float)System.Math.PI / 180.0f); }
    }

    public class ApplicationLayout
    {
        public Control DockingArea = new Panel { Dock = DockStyle.Right, Width = 320 };
    }

    public class EditorGUI
    {
        public ToolStrip MainToolBar = new ToolStrip();
    }

    public class SceneChangedArgs : EventArgs
    {
        public IScene NewScene;

        public SceneChangedArgs(IScene newScene)
        {
            NewScene = newScene;
        }
    }

    public delegate void SceneChangedEventHandler(object sender, SceneChangedArgs e);

    /// <summary>
    /// The base of an editor plug-in; the editor creates it and calls InitPluginModule.
    /// </summary>
    public abstract class IEditorPluginModule
    {
        protected int _version;
        protected string _name;

        public string Name { get { return _name; } }
        public abstract bool InitPluginModule();
        public abstract bool DeInitPluginModule();
        public virtual bool IsStandardPlugin { get { return false; } }
    }

    public class IEngineManager
    {
        public delegate void RenderSceneEventHandler(object sender, EventArgs e);

        public event RenderSceneEventHandler OnBeforeRenderScene;

        internal void RaiseBeforeRenderScene(object sender)
        {
            if (OnBeforeRenderScene != null)
                OnBeforeRenderScene(sender, EventArgs.Empty);
        }

        public enum ObjectKeyType_e
        {
            IPix2D,
        }

        bool m_bInitialized;

        /// <summary>
        /// In this stub it only sets the flag IsInitialized reports, unlike the editor's engine
        /// manager, which starts the native engine here.
        /// </summary>
        public void InitEngine() { m_bInitialized = true; }
        public void DeInitEngine() { m_bInitialized = false; }
        public bool IsInitialized() { return m_bInitialized; }
    }

    /// <summary>
    /// One thing drawn in a frame: 3D text, a cross or an arrow, with its colour.
    /// </summary>
    public class DrawnPrimitive
    {
        public string Kind;
        public Vector3F Position;
        public Vector3F End;
        public string Text;
        public uint Color;

        public override string ToString()
        {
            return string.Format("{0} ({1}, {2}, {3}){4} '{5}' color {6:X8}", Kind, Position.X, Position.Y, Position.Z,
                Kind == "Arrow" ? string.Format(" -> ({0}, {1}, {2})", End.X, End.Y, End.Z) : "", Text, Color);
        }
    }

    /// <summary>
    /// The engine view. It draws nothing: a frame keeps what was drawn in it, and UpdateView renders
    /// a frame and prints it when it differs from the one before.
    /// </summary>
    public class VisionViewBase : Panel
    {
        public Vector3F CameraPosition;
        public Vector3F CameraAngles;
        public List<DrawnPrimitive> LastFrame = new List<DrawnPrimitive>();
        string m_sLastPrinted = string.Empty;

        public void WriteText3D(Vector3F pos, string text, uint color)
        {
            LastFrame.Add(new DrawnPrimitive { Kind = "Text3D", Position = pos, Text = text, Color = color });
        }

        public void RenderCross(Vector3F pos, float size, uint color, float width)
        {
            LastFrame.Add(new DrawnPrimitive { Kind = "Cross", Position = pos, Text = size.ToString(), Color = color });
        }

        public void RenderArrow(Vector3F start, Vector3F end, uint color, float size, float headSize)
        {
            LastFrame.Add(new DrawnPrimitive { Kind = "Arrow", Position = start, End = end, Color = color });
        }

        public void UpdateView(bool bImmediate)
        {
            LastFrame = new List<DrawnPrimitive>();
            EditorManager.EngineManager.RaiseBeforeRenderScene(this);
            string printed = string.Join(Environment.NewLine, LastFrame);
            if (printed != m_sLastPrinted)
                Console.WriteLine("frame: " + LastFrame.Count + " drawn" + (printed.Length > 0 ? Environment.NewLine + printed : ""));
            m_sLastPrinted = printed;
        }
    }

    public static class VisionColors
    {
        public static readonly uint Red = RGB(255, 0, 0);
        public static readonly uint Green = RGB(0, 255, 0);
        public static readonly uint Blue = RGB(0, 0, 255);
        public static readonly uint Cyan = RGB(0, 255, 255);
        public static readonly uint Yellow = RGB(255, 255, 0);

        public static uint RGBA(byte r, byte g, byte b, byte a) { return (uint)(a << 24 | r << 16 | g << 8 | b); }
        public static uint RGB(byte r, byte g, byte b) { return RGBA(r, g, b, 255); }
        public static byte GetR(uint color) { return (byte)(color >> 16); }
        public static byte GetG(uint color) { return (byte)(color >> 8); }
        public static byte GetB(uint color) { return (byte)color; }
        public static byte GetA(uint color) { return (byte)(color >> 24); }

        /// <summary>
        /// The colour packed as the engine keeps it: alpha in the top byte, then red, green, blue.
        /// </summary>
        public static uint Get(Color color)
        {
            return (uint)color.ToArgb();
        }
    }

    public enum RemoteMachineType
    {
        Local,
    }

    public delegate void RemoteMessageCallback(string message);

    public abstract class IPlatformManager
    {
        protected EditorManager.Mode m_ePlayMode;
        public static RemoteMessageCallback InstalledCallback;
        public static IntPtr InstalledCallbackTarget;
        public event RemoteMessageCallback RemoteMessageSent;

        public static void RemoteMessageCallbackInstaller(RemoteMessageCallback callback, IntPtr pTarget)
        {
            InstalledCallback = callback;
            InstalledCallbackTarget = pTarget;
        }

        protected void FireRemoteMessageSent(string message)
        {
            if (RemoteMessageSent != null)
                RemoteMessageSent(message);
        }

        public abstract void DisposeManager();
        public abstract bool IsInitialized();
        public abstract bool RegisterMessageCallback();
        public abstract EditorManager.Mode GetEditorMode();
        public abstract bool RestartCurrentScene();
        public abstract bool CanRestart();
    }

    public abstract class IShapeComponentManager
    {
        public bool Active;

        public virtual void Activate(bool bStatus) { Active = bStatus; }
        public abstract void CreateNativeComponent(ShapeComponent component);
        public abstract DynamicProperties.PropertyFlags_e GetComponentPropertyFlags(ShapeComponent component, DynamicProperties.DynamicProperty prop);
        public abstract void GetComponentStandardValues(ShapeComponent component, string key, System.Collections.Specialized.StringCollection list);
    }

    public class IRendererNodeManager
    {
    }

    public abstract class ISurface
    {
        public enum SHADERMODE
        {
            AUTO,
            TEMPLATE,
            MANUAL,
        }

        public abstract void SetLightingMethod(ManagedBase.LightingMethod_e method);
        public abstract void SetSpecularMul(float fVal);
        public abstract void SetSpecularExp(float fVal);
        public abstract void SetDoubleSided(bool bDoubleSided);
        public abstract void SetParallaxBias(float fVal);
        public abstract void SetParallaxScale(float fVal);
        public abstract void SetAmbientColor(Color ambient);
        public abstract void SetAlphaTestThreshold(float fVal);
        public abstract void SetShaderMode(SHADERMODE eSource);
        public abstract void SetLightmapProperties(int iPageID, int iPageSizeX, int iPageSizeY, float fGranularity);
        public abstract void SetSortingKey(int iValue);
        public abstract void SetShadowProperties(bool bCastStaticShadows);
        public abstract void SetDeferredID(byte iID);
        public abstract IntPtr GetNativeSurfacePointer();
        public abstract SHADERMODE GetShaderMode();
    }

    /// <summary>
    /// A shader library file, an effect in it and the effect's parameter string.
    /// </summary>
    public class ShaderEffectConfig
    {
        public object Owner;
        public string ShaderLibFilename;
        public string EffectName;
        public string EffectParameter;

        public ShaderEffectConfig(object owner)
        {
            Owner = owner;
        }
    }

    /// <summary>
    /// The editor's side of an engine object that belongs to a shape.
    /// </summary>
    public abstract class IEngineShapeInstance
    {
        public virtual void DisposeObject() { }
        public virtual void SetVisible(bool bStatus) { }
        public virtual void SetOrientation(float yaw, float pitch, float roll) { }
        public virtual void SetScaling(float x, float y, float z) { }
        public virtual bool GetLocalBoundingBox(ref BoundingBox bbox) { return false; }
        public virtual void TraceShape(Shape3D ownerShape, Vector3F rayStart, Vector3F rayEnd, ref ShapeTraceResult result) { }
        public virtual bool OnExport(SceneExportInfo info) { return true; }
        public virtual void SetUniqueID(ulong iID) { }
        public virtual IntPtr GetNativeObject() { return IntPtr.Zero; }
        public virtual void OnAttachToParent(IEngineShapeInstance pNewParent) { }
        public virtual void OnDetachFromParent() { }
        public virtual void SetPosition(float x, float y, float z) { }
        public virtual void GetNativeLinks(Shape3D pOwner, LinkCollection pSrcCollection, LinkCollection pTgtCollection) { }
        public virtual void OnRecomputeVisibility() { }
        public virtual bool SupportsComponents { get { return false; } }
        public virtual bool CanAttachComponent(ShapeComponent component, ref string sError) { return false; }
        public virtual void OnAttachComponent(ShapeComponent component) { }
        public virtual void OnRemoveComponent(ShapeComponent component) { }
    }
}

namespace VisionManaged
{
    /// <summary>
    /// The engine instance of an entity shape; its native object is the engine's entity.
    /// </summary>
    public class EngineInstanceEntity : CSharpFramework.IEngineShapeInstance
    {
        public IntPtr NativeEntity;

        public override IntPtr GetNativeObject() { return NativeEntity; }
    }
}

namespace CSharpFramework.AssetManagement
{
    public abstract class IAssetManager
    {
        public abstract string GetReplacementResourceFile(string resourceFile);
    }
}

namespace CSharpFramework.Scene
{
    /// <summary>
    /// What an export writes into: the native archive of the scene's shapes.
    /// </summary>
    public class SceneExportInfo
    {
        public IntPtr NativeShapeArchivePtr;
    }

    public class SceneExportProfile
    {
        public string AbsoluteReplacementResourcePath;
    }

    public class IScene
    {
        public SceneExportProfile CurrentExportProfile = new SceneExportProfile();
    }

    public interface ISceneObject
    {
    }

    [Serializable]
    public class Renderer : ISerializable
    {
        public ISceneObject Owner;

        public Renderer(ISceneObject owner) { Owner = owner; }
        protected Renderer(SerializationInfo info, StreamingContext context) { }
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) { }
        public virtual void Update(bool bRecreate) { }
    }

    [Serializable]
    public class SkyConfig : ISerializable
    {
        public SkyConfig() { }
        protected SkyConfig(SerializationInfo info, StreamingContext context) { }
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) { }
    }

    /// <summary>
    /// The scene's visibility zones; applying them to the engine first makes sure the zones are set.
    /// </summary>
    public class IVisibilityBuilder
    {
        public System.Collections.ArrayList VisibilityZones = new System.Collections.ArrayList();
        public bool UseInEngine = true;

        public virtual bool ApplyToEngine()
        {
            return VisibilityZones != null;
        }
    }
}
