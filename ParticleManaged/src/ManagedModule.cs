using CSharpFramework.Scene;
using CSharpFramework.Serialization;
using CSharpFramework.Math;
using CSharpFramework.DynamicProperties;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;

using CSharpFramework;
using CSharpFramework.BaseTypes;
using CSharpFramework.Shapes;



namespace ParticleManaged
{
	/// <summary>
	/// Managed module that implements the particle commands
	/// </summary>
	public class ManagedModule
	{
		/// <summary>
		/// Called at start to initialize the module
		/// </summary>
		public static void InitManagedModule()
		{		
			// The engine manager's static pointers must be reset before any preview call.
			ParticleEngineManager.InitOneTime();
		}


		/// <summary>
		/// Called to deinitialize the module
		/// </summary>
		public static void DeInitManagedModule()
		{
			// This runs the shutdown check that no preview instance is left alive.
			ParticleEngineManager.DeInitOneTime();
		}

	}
}
