namespace ManagedFramework
{
    /// <summary>
    /// A material and its file name; each module writes it in its own format.
    /// </summary>
    public abstract class Material
    {
        public byte[] fname = new byte[0];

        public abstract bool SaveToFile(System.IO.FileStream file);
    }
}
