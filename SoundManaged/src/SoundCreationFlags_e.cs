/*
 * Single-bit sound creation options that combine by bitwise OR; None is zero.
 */
namespace SoundManaged
{
    public enum SoundCreationFlags_e
    {
        None		    =   0,

		Looped		    = 	1,
		Mute		    = 	8,
		Paused		    = 	4,
		NoDispose	    = 	16,
		Music		    = 	32,
		Streaming	    = 	512,
		Is3D		    = 	256
	}
}
