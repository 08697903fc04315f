/*
 * Connects the managed side to the native sound plugin. Each public method fetches the plugin
 * pointer from the native library and passes it to the matching native init or deinit export.
 */
using System.Runtime.InteropServices;

using CSharpFramework;

namespace SoundManaged
{
	public class ManagedModule
	{
        // link to native code for managed initialisation
        [DllImport("SoundManaged")]
        unsafe static extern void InitManagedModule(SoundEnginePlugin_cl* plugin);

        [DllImport("SoundManaged")]
        unsafe static extern SoundEnginePlugin_cl* GetEnginePlugin_SoundEnginePlugin();

        /// <summary>
        /// This method has the same name as the private extern; the qualified call with a pointer
        /// argument resolves to the extern.
        /// </summary>
        public static unsafe void InitManagedModule()
        {
            SoundManaged.ManagedModule.InitManagedModule(GetEnginePlugin_SoundEnginePlugin());
        }




        // deinit managed part
        [DllImport("SoundManaged")]
        unsafe static extern void DeInitManagedModule(SoundEnginePlugin_cl* plugin);
        public static unsafe void DeInitManagedModule()
        {
            SoundManaged.ManagedModule.DeInitManagedModule(GetEnginePlugin_SoundEnginePlugin());
        }
	}
}
