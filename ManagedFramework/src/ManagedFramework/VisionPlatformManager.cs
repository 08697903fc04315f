/*
 * Drives a remote platform device through a native stub that is created lazily. EnsureConnected
 * creates the stub on first use and connects it, and the message callback, scene load and camera
 * calls each go through it first. LoadScene records the directory and name of the last successful
 * load. CanRestart and RestartCurrentScene reuse those values to reload that scene and then send
 * the active view's camera position and angles to the device. IsInitialized only reports whether
 * the stub exists, not whether it is connected.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using CSharpFramework;
using CSharpFramework.Math;

namespace ManagedFramework
{
	public partial class VisionPlatformManager : CSharpFramework.IPlatformManager
	{
        /// <summary>
        /// Stays null until EnsureConnected first creates it, and IsInitialized reads only this.
        /// </summary>
        private unsafe vPlatformStubBase* m_pPlatformInstance; // static instance can be changed via factory
	    private RemoteMachineType m_eRemoteInstanceType;
	    private string m_szRemoteInstanceName;
	    private RemoteMessageCallback m_pRemoteCallback;
	    /// <summary>
	    /// Set together with the app name by each successful LoadScene and null before any load.
	    /// </summary>
	    private string m_szCurrentRemoteAppDir;
	    private string m_szCurrentRemoteAppName;
	    private string m_szCommonDir;

        public override void DisposeManager()
        {
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool IsInitialized()
        {
            return m_pPlatformInstance != null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool RegisterMessageCallback()
        {
            if (!EnsureConnected())
            {
                return false;
            }

            RemoteMessageCallback callback = new RemoteMessageCallback(this.FireRemoteMessageSent);
            // Storing the delegate keeps it referenced by this manager for as long as the manager
            // lives.
            m_pRemoteCallback = callback;
            IPlatformManager.RemoteMessageCallbackInstaller(callback, new IntPtr(m_pPlatformInstance));
            return true;
        }

        public override EditorManager.Mode GetEditorMode()
        {
            return m_ePlayMode;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool RestartCurrentScene()
        {
            if (m_szCurrentRemoteAppDir != null && m_szCurrentRemoteAppName != null)
                if (!m_szCurrentRemoteAppDir.Equals(string.Empty) && !m_szCurrentRemoteAppName.Equals(string.Empty))
                {
                    // A failed reload returns false before the camera is touched.
                    if (!LoadScene(m_szCurrentRemoteAppDir, m_szCurrentRemoteAppName))
                        return false;
                    Vector3F angles = Vector3F.Zero;
                    Vector3F pos = EditorManager.ActiveView.CameraPosition;
                    angles = EditorManager.ActiveView.CameraAngles;
                    SetCamera(pos, angles);

                    return true;
                }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanRestart()
        {
            // As for the restart itself, both values of the last remote load must be set and not
            // empty; before any load nothing can be restarted.
            if (m_szCurrentRemoteAppDir != null && m_szCurrentRemoteAppName != null)
            if (!m_szCurrentRemoteAppDir.Equals(string.Empty) && !m_szCurrentRemoteAppName.Equals(string.Empty))
             return true;
            return false;
        }

        /// <summary>
        /// Creates the remote device on first use and connects it.
        /// </summary>
        public unsafe bool EnsureConnected()
        {
            if (m_pPlatformInstance == null)
                m_pPlatformInstance = vPlatformStubBase.Create();
            // Connect is called only when the stub is not already connected, so repeated calls do
            // not reconnect.
            return m_pPlatformInstance->m_bConnected || m_pPlatformInstance->Connect();
        }

        /// <summary>
        /// Loads the scene on the remote device and keeps it as the one to restart.
        /// </summary>
        public unsafe bool LoadScene(string dir, string name)
        {
            // The stored directory and name change only after the remote load succeeds, so a
            // failed load keeps the previous restart target.
            if (!EnsureConnected() || !m_pPlatformInstance->LoadScene(dir, name))
                return false;
            m_szCurrentRemoteAppDir = dir;
            m_szCurrentRemoteAppName = name;
            return true;
        }

        public unsafe void SetCamera(Vector3F pos, Vector3F angles)
        {
            // Without a connection the camera update is dropped.
            if (EnsureConnected())
                m_pPlatformInstance->SetCamera(pos.X, pos.Y, pos.Z, angles.X, angles.Y, angles.Z);
        }
    }
}
