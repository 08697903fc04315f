/*
 * Loads numbered scenes into the engine one after another until none remains, shutting the engine
 * down whether the run succeeds or fails.
 */
using System;
using NUnit.Framework;
using CSharpFramework;
using CSharpFramework.Scene;
using CSharpFramework.TestManager;
using CSharpFramework.EditorManager;
using CSharpFramework.Controls;
using CSharpFramework.Actions;
using CSharpFramework.Undo;

namespace ManagedFramework
{
	[TestFixture]
	public partial class ImportSceneTest
	{
		[Test]
		public void ImportScenes()
		{
			EngineManager.InitEngine();
			try
			{
				// There is no upper bound, so the loop ends only when LoadSceneNumber returns
				// false or throws.
				for (int i=0; ; i++)
				{
					if (!LoadSceneNumber(i))
						break;
					Helpers.ProcessEvents();
				}
			}
			catch (System.Exception ex)
			{
				// The engine is shut down before rethrowing, so a failed load doesn't leave it
				// initialized.
				EngineManager.DeInitEngine();
				throw ex;
			}
			EngineManager.DeInitEngine();
		}
	}
}
