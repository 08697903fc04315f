/*
 * Builds the path of a resource file inside the current export profile's absolute replacement
 * resource folder, and returns null when no such folder is set.
 */
using CSharpFramework.AssetManagement;
using CSharpFramework;
using System.IO;

namespace ManagedFramework
{
    public class VisionAssetManager : IAssetManager
    {


        public override string GetReplacementResourceFile(string resourceFile)
        {
            string sReplacementPath = EditorManager.Scene.CurrentExportProfile.AbsoluteReplacementResourcePath;
            if (string.IsNullOrEmpty(sReplacementPath))
                return null;

            return Path.Combine(sReplacementPath, resourceFile);
        }
    }
}
