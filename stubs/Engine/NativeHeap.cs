// Stand-in for the native engine's memory: one allocator whose blocks all lie below 2 GiB.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The decompiled code keeps native pointers in 32-bit ints, so every native object of the
/// stand-in comes from one arena mapped at a low address. Blocks are zeroed and never reused.
/// </summary>
public static unsafe class NativeHeap
{
    const long ArenaSize = 256L << 20;
    static byte* s_pArena;
    static long s_iUsed;

    [DllImport("libc", SetLastError = true)]
    static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

    public static void* Alloc(int iSize)
    {
        lock (typeof(NativeHeap))
        {
            if (s_pArena == null)
            {
                // PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, at a hint of 256 MiB.
                IntPtr p = mmap(new IntPtr(0x10000000), new UIntPtr((ulong)ArenaSize), 3, 0x22, -1, IntPtr.Zero);
                if (p == new IntPtr(-1) || (long)p + ArenaSize > int.MaxValue)
                    throw new OutOfMemoryException("no native arena below 2 GiB");
                s_pArena = (byte*)p;
            }
            long iAligned = (iSize + 15) & ~15L;
            if (s_iUsed + iAligned > ArenaSize)
                throw new OutOfMemoryException("native arena exhausted");
            byte* pBlock = s_pArena + s_iUsed;
            s_iUsed += iAligned;
            return pBlock;
        }
    }

    public static T* New<T>() where T : unmanaged
    {
        return (T*)Alloc(sizeof(T));
    }

    /// <summary>
    /// A zero-terminated ASCII copy of the string, or null for null.
    /// </summary>
    public static sbyte* NewString(string s)
    {
        if (s == null)
            return null;
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(s);
        sbyte* p = (sbyte*)Alloc(bytes.Length + 1);
        Marshal.Copy(bytes, 0, (IntPtr)p, bytes.Length);
        return p;
    }
}
