using System;
using System.Runtime.InteropServices;
using VisUIDC;
using System.IO;
using System.Diagnostics;

namespace ManagedBase
{
    #region Interface
    #region Abstract Revision Control System
    /// <summary>
    /// Abstract interface class for all engine provided RCS classes. To implement a new
    /// RCS just implement and register this interface with the RCS class.
    /// </summary>
    public partial class IRCSProvider : IDisposable
    {
        /// <summary>
        /// Native RCS handle set through SetRCS; nothing in this class frees it, since
        /// Dispose(bool) is empty.
        /// </summary>
        protected unsafe IVRevisionControlSystem* m_pRCS = null;

        public unsafe IRCSProvider()
        {
            m_pRCS = null;
            m_bInitialized = false;
        }

        /// <summary>
        /// Load and Initialize Provider according to settings.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Init()
        {
            // The base only raises the flag; SetProvider never calls Init, so a provider set there
            // keeps whatever state it had.
            this.m_bInitialized = true;
            return true;
        }

        /// <summary>
        /// Reset and Deinitialize Provider.
        /// </summary>
        public virtual void DeInit()
        {
            this.m_bInitialized = false;
        }

        /// <summary>
        /// Check if Provider is Initialized.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsInitialized() { return this.m_bInitialized; }

        /// <summary>
        /// Let the provider display a settings dialog.
        /// </summary>
        /// <returns>True on success.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ShowSettingsDialog()
        {
            return true;
        }

        /// <summary>
        /// Let the provider check if it is connected to a remote source control sever and whether the connection is established.
        /// </summary>
        /// <returns>True on success.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsConnected()
        {
            return true;
        }

        public virtual string GetName()
        {
            return "IRCSProvider";
        }

        public virtual string GetStatus()
        {
            return "IRCSProvider OK";
        }

        /// <summary>
        /// Activation hands m_pRCS to SetInstance, which is null if SetRCS was never called;
        /// deactivation passes null. The bridged call runs afterwards in both cases, so an override
        /// that skips the base call skips both steps.
        /// </summary>
        public virtual unsafe void OnActivate([MarshalAs(UnmanagedType.U1)] bool bActive)
        {
            if (bActive)
            {
                SetInstance(m_pRCS);
            }
            else
            {
                SetInstance(null);
            }

            Managed.OnRCSProviderActivate(bActive);
        }

        /// <summary>
        /// Provider needs this to be able to deinitialize.
        /// NEVER CALL THIS MANUALLY
        /// </summary>
        public unsafe void SetRCS(VisUIDC.IVRevisionControlSystem* pRCS) { m_pRCS = pRCS; }
        public unsafe VisUIDC.IVRevisionControlSystem* GetRCS() { return m_pRCS; }

        /// <summary>
        /// Hands the native RCS object to the engine as the active one.
        /// </summary>
        protected static unsafe void SetInstance(IVRevisionControlSystem* pRCS) { IVRevisionControlSystem.ActiveInstance = pRCS; }

        #region RCS Functions
        public virtual void SetProjectFile(string ProjectFile) { }
        #endregion

        #region RCS Misc
        /// <summary>
        /// The base reports no workspace: false and an empty string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetWorkspace(string ProjectFile, out string Workspace) { Workspace = string.Empty; return false; }
        #endregion

        #region RCS Base

        /// <summary>
        /// Force Reloading from Source Control to Local Disk.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool UpdateStatus() { return true; }

        /// <summary>
        /// Check wheter a File is marked as checked out and locked by the localmachine to be modified.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsFileLocked(string absFile) { return false; }

        /// <summary>
        /// Get the name of the current lock owner.
        /// </summary>
        public virtual string GetLockOwner(string absFile) { return string.Empty; }
        #endregion

        #region RCS Comands
        // Comands
        /// <summary>
        /// Perform a file Add Command.
        /// </summary>
        /// <param name="absFile">Absolute Path to File to Add</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AddFile(string absFile) { return true; }

        /// <summary>
        /// File is Readonly and has to be checked out to be modified.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool EditFile(string absFile) { return true; }

        /// <summary>
        /// Remove File from Source Control. Does NOT delete the localy existing file.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool RemoveFile(string absFile) { return true; }

        /// <summary>
        /// Mark this file as checked out and locked by the localmachine to be modified.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool LockFile(string absFile) { Debug.Assert(false); return false; }

        /// <summary>
        /// Check the File back in, effectively unlocks it for other users to modify.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool UnlockFile(string absFile) { Debug.Assert(false); return false; }
        #endregion

        public virtual void Set(string _key, string _val) { }
        public virtual string GetLastError() { return string.Empty; }

        protected bool m_bInitialized;

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    #endregion
    #endregion

    #region Null Provider
    /// <summary>
    /// Empty RCS Provider used to replace the RCS when the current one doesn't work correctly.
    /// Very Handy for child classes providing the same interface.
    /// </summary>
    class NullRCProvider : IRCSProvider
    {
        #region Overrides
        public override string GetName()
        {
            return "NullRCProvider";
        }

        public override string GetStatus()
        {
            return "NullRCProvider OK";
        }

        #region RCS Commands
        /// <summary>
        /// Add, edit and remove report success without doing anything, so callers carry on as if
        /// the file needed no revision control.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool AddFile(string absFile) { return true; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool EditFile(string absFile) { return true; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool RemoveFile(string absFile) { return true; }

        /// <summary>
        /// Debug builds report an assertion failure on any lock call or lock query; release builds
        /// get false or an empty owner.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool LockFile(string absFile) { Debug.Assert(false); return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool UnlockFile(string absFile) { Debug.Assert(false); return false; }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsFileLocked(string absFile) { Debug.Assert(false); return false; }

        public override string GetLockOwner(string absFile) { Debug.Assert(false); return string.Empty; }

        public override void SetProjectFile(string ProjectFile) { }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool UpdateStatus() { return true; }

        #endregion

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetWorkspace(string ProjectFile, out string Workspace) { Workspace = string.Empty; return false; }

        public override void Set(string _key, string _val) { }
        public override string GetLastError() { return string.Empty; }
        #endregion

    };
    #endregion

    /// <summary>
    /// Static holder of one registered provider and one active provider; the two slots are
    /// independent of each other.
    /// </summary>
    public class RCS : IDisposable
    {
        /// <summary>
        /// The private constructor blocks instances from outside, so all use goes through the
        /// static members.
        /// </summary>
        private RCS() { }

        #region Provider Management
        public static IRCSProvider m_registeredProviders = null;
        /// <summary>
        /// Registering replaces any earlier provider and does not activate it; SetProvider does
        /// that.
        /// </summary>
        public static void RegisterRCSProvider(IRCSProvider provider) { m_registeredProviders = provider; }
        public static void DeregisterRCSProvider(IRCSProvider provider) { m_registeredProviders = null; }
        public static IRCSProvider GetRegisteredRCSProvider(int i) { return m_registeredProviders; }
        /// <summary>
        /// The count is only ever 0 or 1.
        /// </summary>
        public static int GetRegisteredRCSProviderCount() { if (m_registeredProviders == null) { return 0; } else { return 1; } }
        #endregion

        #region Singleton
        public static IRCSProvider m_pProvider = null;
        public static IRCSProvider GetProvider()
        {
            if (m_pProvider == null)
            {
                // Lazy fallback, so GetProvider never returns null. Init runs before OnActivate so
                // the provider already reports itself initialized when activated. After
                // SetProvider(null), the next call builds a fresh NullRCProvider.
                m_pProvider = new NullRCProvider();
                m_pProvider.Init();
                m_pProvider.OnActivate(true);
            }
            return m_pProvider;
        }

        public static void SetProvider(IRCSProvider provider)
        {
            // Setting the current provider again does nothing, so it is not deactivated and
            // reactivated.
            if (provider != m_pProvider)
            {
                // The old provider is deactivated before the swap and the new one activated after
                // it, so the old one is notified first. Neither Init nor DeInit is called here.
                if (m_pProvider != null)
                    m_pProvider.OnActivate(false);

                m_pProvider = provider;

                if (m_pProvider != null)
                    m_pProvider.OnActivate(true);
            }
        }
        #endregion

        #region IDispose
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing deactivates and clears the active provider for the whole process,
                // since the slot is static.
                SetProvider(null);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    };
}
