using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;

using CSharpFramework;
using CSharpFramework.Scene;
using CSharpFramework.UndoRedo;
using CSharpFramework.Math;
using CSharpFramework.Shapes;
using CSharpFramework.BaseTypes;


namespace ParticleManaged
{
	/// <summary>
	/// Static class that manages the native particle instance ParticleFXInstance.
	/// This is a proxy interface to set and update the preview
	/// </summary>
	public partial class ParticleEngineManager
	{
		/// <summary>
		/// Called at start to initialize the module
		/// </summary>
		public static unsafe void InitOneTime()
		{		
			// All native pointers start out null, so later null checks and the assert in
			// DeInitOneTime hold.
			g_pStoreApp  = null;
			g_pStoreRenderLoop = null;
			g_pParticleFXInstance = null;
		}


		/// <summary>
		/// Called to deinitialize the module
		/// </summary>
		public unsafe static void DeInitOneTime()
		{
			// By shutdown the preview must already have been cleared, for example by
			// SetActivate(false).
			Debug.Assert(g_pParticleFXInstance==null);
		}


		/// <summary>
		/// switch preview mode on/off
		/// </summary>
		/// <param name="bStatus"></param>
		public static void SetActivate([MarshalAs(UnmanagedType.U1)]bool bStatus) 
		{
			// Switching the preview on does nothing here. The instance is recreated by
			// UpdateParticleInstance.
			if (!bStatus)
			{
				// clear instance
				RemoveParticleFXInstance();
				// The view is redrawn right away so the removed preview does not stay visible.
				EditorManager.ActiveView.UpdateView(false);
			}
		}

		/// <summary>
		/// Updates the preview. Call this after every change of the template
		/// </summary>
		/// <param name="pTemplate"></param>
		public static void UpdateParticleInstance(ParticleEffectTemplate pTemplate)
		{
			// The old preview is removed before exporting, so a stale instance never stays alive
			// next to the new one. A null template only clears the preview.
			RemoveParticleFXInstance();
			if (pTemplate!=null)
				pTemplate.DoExport(); // export to native
		}

		/// <summary>
		/// Sets whether the preview should always play
		/// </summary>
		/// <param name="bLooped"></param>
		public static void SetLooped([MarshalAs(UnmanagedType.U1)]bool bLooped) 
		{
			NativePreview.SetParticleFXLooped(bLooped);
		}

		/// <summary>
		/// Returns the number of native managed resources
		/// </summary>
		public static unsafe int  GetResourceCount()
		{
			// The particle manager is passed as its resource manager base to count its resources.
			return NativePreview.GetSceneResourceCount((VResourceManager*)VisParticleManager_cl.GlobalManager());
		}

		/// <summary>
		/// Returns current FX instance
		/// </summary>
		public static unsafe VisParticleEffect_cl* GetParticleFXInstance()
		{
			return g_pParticleFXInstance;
		}

		/// <summary>
		/// Disposes the preview instance, if there is one.
		/// </summary>
		public static unsafe void RemoveParticleFXInstance()
		{
			if (g_pParticleFXInstance != null)
			{
				g_pParticleFXInstance->DisposeObject();
				g_pParticleFXInstance = null;
			}
		}

		/// <summary>
		/// Shows an instance of the exported effect as the preview.
		/// </summary>
		internal static unsafe void SetParticleFXInstance(VisParticleEffectFile_cl* pFX)
		{
			RemoveParticleFXInstance();
			g_pParticleFXInstance = pFX->CreateParticleEffectInstance();
			g_pParticleFXInstance->m_bLooped = NativePreview.g_bLooped;
		}

		#region static members
		unsafe private static IVisApp_cl *g_pStoreApp; //!< stored app instance
		unsafe private static IVisRenderLoop_cl *g_pStoreRenderLoop; //!< stored renderloop instance

		/// <summary>
		/// Holds preview particle
		/// </summary>
		unsafe private static VisParticleEffect_cl *g_pParticleFXInstance; //!< preview particle instance

		#endregion

	}
}
