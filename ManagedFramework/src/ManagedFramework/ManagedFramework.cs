using CSharpFramework;

namespace ManagedFramework
{
	/// <summary>
	/// Entry points for the one-time initialization and de-initialization of the framework.
	/// </summary>
	public class ManagedFramework
	{
        /// <summary>
        /// Called once to create the managed singletons.
        /// </summary>
        public static void OneTimeInit()
        {
            // Must run once before any managed singleton is used.
            Fn.InitManagedSingletons();
        }

        /// <summary>
        /// Called in case the host application is closed and on app shutdown. Must free the managed singletons.
        /// </summary>
        public static void OneTimeDeInit()
        {
            // Pairs with the one-time init; the singletons are freed here.
            Fn.DeInitManagedSingletons();
        }
	}
}
