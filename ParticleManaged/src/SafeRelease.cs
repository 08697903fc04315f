namespace ParticleManaged
{
	/// <summary>
	/// Releases a native reference and clears the pointer that held it.
	/// </summary>
	internal static class SafeRelease
	{
		public static unsafe void AtPointer(ref VisParticleEffectFile_cl* pObject)
		{
			if (pObject != null)
			{
				pObject->Release();
				pObject = null;
			}
		}
	}
}
