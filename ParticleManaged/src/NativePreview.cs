namespace ParticleManaged
{
	/// <summary>
	/// Native helpers of the particle preview.
	/// </summary>
	internal static class NativePreview
	{
		/// <summary>
		/// Whether the preview always plays; new preview instances take it too.
		/// </summary>
		public static bool g_bLooped;

		public static unsafe void SetParticleFXLooped(bool bLooped)
		{
			g_bLooped = bLooped;
			VisParticleEffect_cl* pInstance = ParticleEngineManager.GetParticleFXInstance();
			if (pInstance != null)
				pInstance->m_bLooped = bLooped;
		}

		public static unsafe int GetSceneResourceCount(VResourceManager* pManager)
		{
			return pManager->GetResourceCount();
		}
	}
}
