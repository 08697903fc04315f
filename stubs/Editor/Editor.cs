// Stand-in for the level editor that hosts the modules: its manager singletons, engine manager,
// view and scene, and the base classes the modules derive from.
using System;
using System.Drawing;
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

        public static IScene Scene;
        public static VisionViewBase ActiveView;
        public static IEngineManager EngineManager = new IEngineManager();

        // The slots the framework fills with its singletons, one per base type.
        public static IAssetManager AssetManager;
        public static IPlatformManager PlatformManager;
        public static IShapeComponentManager ShapeComponentManager;
        public static IRendererNodeManager RendererNodeManager;
        public static IVisibilityBuilder VisibilityBuilder;
    }

    public class IEngineManager
    {
        public enum ObjectKeyType_e
        {
            IPix2D,
        }

        bool m_bInitialized;

        public void InitEngine() { m_bInitialized = true; }
        public void DeInitEngine() { m_bInitialized = false; }
        public bool IsInitialized() { return m_bInitialized; }
    }

    public class VisionViewBase
    {
        public Vector3F CameraPosition;
        public Vector3F CameraAngles;
    }

    public static class VisionColors
    {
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

namespace CSharpFramework.AssetManagement
{
    public abstract class IAssetManager
    {
        public abstract string GetReplacementResourceFile(string resourceFile);
    }
}

namespace CSharpFramework.Scene
{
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
