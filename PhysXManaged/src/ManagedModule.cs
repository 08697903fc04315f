namespace PhysXManaged
{
	/// <summary>
	/// Class that embeds the PhysXManaged plugin
	/// This class must be used by the managed plugin that wants to integrate PhysXManaged.
	/// </summary>
	public class ManagedModule
	{
		// all methods in this class will be detected by the managed framework.
		public static unsafe void InitManagedModule()
		{
			// Both entry points hand the same engine plugin object to Module1; init and deinit are
			// meant to be called as a pair.
			Module1.InitEnginePlugin(Module1.GetEnginePlugin_vPhysX());
		}

		public static unsafe void DeInitManagedModule()
		{
			Module1.DeInitEnginePlugin(Module1.GetEnginePlugin_vPhysX());
		}
	}
}
