/*
 * Extends the framework material so saving writes only the fname bytes.
 */
using CSharpFramework;
using System.IO;

namespace ExtendedManaged
{
    public class Material : ManagedFramework.Material
    {
        public Material ()
            : base ()
        {
        }
        
        public override bool SaveToFile(System.IO.FileStream file)
        {
	        file.Write(this.fname,0,this.fname.Length);
	        // Reports success whenever Write returns without throwing.
	        return true;
        }
    }
}
