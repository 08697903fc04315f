/*
 * Declares a 4-byte native-layout string struct whose two static entry points pass their pointers
 * unchanged to Module1 helpers.
 */
using System;
using System.Runtime.InteropServices;

using ManagedBase;

[StructLayout(LayoutKind.Sequential, Size = 4)]
[System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(64), Microsoft.VisualC.DebugInfoInPDB, CLSCompliant(false)]
public struct VString
{
	[System.Runtime.CompilerServices.SpecialName]
	public unsafe static void aus(VString* e, VString* m)
	{
		Module1.yx(e, m);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public unsafe static void aut(VString* e)
	{
		Module1.ahv(e);
	}
}
