/*
 * Starts things in a fixed order: the engine, then the framework, then the four modules, then the
 * plug-in, and the scene only once the plug-ins are in place. Shutdown clears the scene first and
 * then undoes the rest backwards. A toolbar button switches between an open scene and none, and a
 * WinForms timer calls UpdateView on the UI thread while the message loop runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CSharpFramework;
using CSharpFramework.Scene;

namespace EditorHost
{
    /// <summary>
    /// Does the editor's part and no more: a main window with the main toolbar, the docking area and
    /// the view, a scene, the framework and the modules started, the plug-ins loaded, and a frame
    /// rendered twice a second (the view prints what was drawn when it changes).
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Form window = new Form { Text = "Editor Host", Width = 1000, Height = 700 };
            EditorManager.ActiveView = new VisionViewBase { Dock = DockStyle.Fill };
            // The view is added first, so it is docked last: the toolbar takes the top edge, the
            // docking area the right edge, and the Fill view gets the rest.
            window.Controls.Add(EditorManager.ActiveView);
            window.Controls.Add(EditorManager.ApplicationLayout.DockingArea);
            window.Controls.Add(EditorManager.GUI.MainToolBar);

            // The button starts as "Close Scene" because a scene is set before the window is
            // shown.
            ToolStripButton sceneButton = new ToolStripButton("Close Scene");
            sceneButton.Click += (s, e) =>
            {
                // Each click either creates a new IScene or clears the scene, and the setter
                // raises SceneChanged both ways.
                EditorManager.Scene = EditorManager.Scene == null ? new IScene() : null;
                sceneButton.Text = EditorManager.Scene == null ? "Open Scene" : "Close Scene";
            };
            EditorManager.GUI.MainToolBar.Items.Add(sceneButton);

            EditorManager.EngineManager.InitEngine();
            ManagedFramework.ManagedFramework.OneTimeInit();
            ExtendedManaged.ManagedModule.InitManagedModule();
            ParticleManaged.ManagedModule.InitManagedModule();
            PhysXManaged.ManagedModule.InitManagedModule();
            SoundManaged.ManagedModule.InitManagedModule();

            List<IEditorPluginModule> plugins = new List<IEditorPluginModule> { new MetricsPanelPlugin.EditorPlugin() };
            foreach (IEditorPluginModule plugin in plugins)
            {
                plugin.InitPluginModule();
                Console.WriteLine("Plug-in loaded: " + plugin.Name);
            }
            EditorManager.Scene = new IScene();

            // This timer ticks on the UI thread, so rendering and plug-in drawing run between
            // window messages.
            Timer frames = new Timer { Interval = 500 };
            frames.Tick += (s, e) => EditorManager.ActiveView.UpdateView(false);
            frames.Start();
            Application.Run(window);
            // Application.Run returns when the window closes. The timer stops before teardown, so
            // no frame renders into deinitialised modules.
            frames.Stop();

            // Clearing the scene first raises SceneChanged with null while the plug-ins are still
            // initialised.
            EditorManager.Scene = null;
            // Plug-ins are deinitialised last-first, mirroring the order they were started.
            for (int i = plugins.Count - 1; i >= 0; i--)
                plugins[i].DeInitPluginModule();
            SoundManaged.ManagedModule.DeInitManagedModule();
            PhysXManaged.ManagedModule.DeInitManagedModule();
            ParticleManaged.ManagedModule.DeInitManagedModule();
            ExtendedManaged.ManagedModule.DeInitManagedModule();
            ManagedFramework.ManagedFramework.OneTimeDeInit();
            EditorManager.EngineManager.DeInitEngine();
            Console.WriteLine("Editor closed.");
        }
    }
}
