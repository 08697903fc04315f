/*
 * Provides pointer-level helpers for native bounding boxes, vectors and growable arrays, together
 * with the module's load and unload plumbing. Initialize raises a load counter, and Cleanup or
 * OnDomainUnload lower it, calling agu when it reaches zero. Failure messages are kept as GCHandle
 * targets in 4-byte slots inside LanguageSupport. A reference-counted lock and two 128-byte
 * exit-callback tables are set up through InitializeLock.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;
using System.Runtime.Versioning;

using ManagedBase;
using Vector4F = CSharpFramework.Math.Vector4F;
using Matrix3F = CSharpFramework.Math.Matrix3F;
using BoundingBox = CSharpFramework.Math.BoundingBox;
using UnmanagedType = System.Runtime.InteropServices.UnmanagedType;
using CSharpFramework.Scene;
using CSharpFramework.Serialization;
using CSharpFramework.DynamicProperties;
using CSharpFramework.Shapes;
using CSharpFramework.Actions;
using CSharpFramework.View;
using CSharpFramework.Controls;
using CSharpFramework;
using System.Windows.Forms;
using CSharpFramework.Help;

using ManagedFramework;

unsafe static partial class Module1
{
	/// <summary>
	/// Copies all 32 bytes: both corners together with their fourth floats. Returns dest.
	/// </summary>
	[SpecialName]
	internal static VisBoundingBox_cl* CopyBoundingBox(VisBoundingBox_cl* dest, VisBoundingBox_cl* source)
	{
		*(float*)dest = *(float*)source;
		*(float*)((nint)dest + 4) = *(float*)((nint)source + 4);
		*(float*)((nint)dest + 8) = *(float*)((nint)source + 8);
		*(float*)((nint)dest + 12) = *(float*)((nint)source + 12);
		*(float*)((nint)dest + 16) = *(float*)((nint)source + 16);
		*(float*)((nint)dest + 16 + 4) = *(float*)((nint)source + 16 + 4);
		*(float*)((nint)dest + 16 + 8) = *(float*)((nint)source + 16 + 8);
		*(float*)((nint)dest + 16 + 12) = *(float*)((nint)source + 16 + 12);
		return dest;
	}

	/// <summary>
	/// Zeroes only the first 4 bytes and returns the same pointer.
	/// </summary>
	internal static dn* InitZeroed(dn* target)
	{
		*(int*)target = 0;
		return target;
	}

	/// <summary>
	/// Frees the buffer whose address is stored at offset 4 unless it is zero or is the address of
	/// offset 8 in the same block. It then zeroes the int at offset 0 and points offset 4 back at
	/// offset 8.
	/// </summary>
	internal static void ResetToInlineStorage(dp* array)
	{
		uint data;
		dp* inlineData;
		inlineData = (dp*)((nint)array + 8);
		data = (uint)*(int*)((nint)array + 4);
		if ((int)data != (int)inlineData && data != 0u)
		{
			VBaseDealloc_rel(data);
			*(int*)((nint)array + 4) = 0;
		}
		*(int*)array = 0;
		*(int*)((nint)array + 4) = (int)inlineData;
	}

	/// <summary>
	/// All six bounds are inclusive, so for box (0,0,0)-(1,1,1) the point (1, 0.5, 0) returns 1.
	/// </summary>
	internal static int BoxContainsPoint(VisBoundingBox_cl* box, VisVector_cl* pos)
	{
		int result;
		if (*(float*)pos >= *(float*)box && *(float*)((nint)pos + 4) >= *(float*)((nint)box + 4) && *(float*)((nint)pos + 8) >= *(float*)((nint)box + 8) && *(float*)pos <= *(float*)((nint)box + 16) && *(float*)((nint)pos + 4) <= *(float*)((nint)box + 20) && *(float*)((nint)pos + 8) <= *(float*)((nint)box + 24))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// The box counts as contained only when both its min corner and its max corner (offset 16,
	/// checked through BoxContainsPoint) lie inside, bounds inclusive.
	/// </summary>
	internal static int BoxContainsBox(VisBoundingBox_cl* box, VisBoundingBox_cl* bbox)
	{
		int result;
		if (*(float*)bbox >= *(float*)box && *(float*)((nint)bbox + 4) >= *(float*)((nint)box + 4) && *(float*)((nint)bbox + 8) >= *(float*)((nint)box + 8) && *(float*)bbox <= *(float*)((nint)box + 16) && *(float*)((nint)bbox + 4) <= *(float*)((nint)box + 20) && *(float*)((nint)bbox + 8) <= *(float*)((nint)box + 24) && BoxContainsPoint(box, (VisVector_cl*)((nint)bbox + 16)) != 0)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Grows only when index is at least the size read at offset 4. The new size is the current
	/// size, raised to at least 16 and then doubled until it exceeds index: size 0 and index 20
	/// give 16 and then 32, which is passed to afr. The returned slot is at index*4 past the base
	/// address stored at offset 8.
	/// </summary>
	internal static VisVisibilityZone_cl** GetZoneSlot(dg* array, uint index)
	{
		uint newSize;
		uint required;
		uint size;
		size = (uint)*(int*)((nint)array + 4);
		if (index >= size)
		{
			newSize = size;
			if (newSize < 16u)
			{
				newSize = 16u;
			}
			required = index + 1u;
			if (newSize < required)
			{
				do
				{
					newSize <<= 1;
				}
				while (newSize < required);
			}
			afr(array, newSize);
		}
		return (VisVisibilityZone_cl**)((nint)(int)(index * 4) + *(int*)((nint)array + 8));
	}

	/// <summary>
	/// For min (0,2,-4) and max (2,6,4) this writes (1,4,0) with a fourth float of 1.
	/// </summary>
	internal static VisVector_cl* GetBoxCenter(VisBoundingBox_cl* box, VisVector_cl* center)
	{
		float halfZ;
		float halfY;
		float halfX;
		float sumZ;
		float sumY;
		float sumX;
		sumX = *(float*)((nint)box + 16) + *(float*)box;
		sumY = *(float*)((nint)box + 16 + 4) + *(float*)((nint)box + 4);
		sumZ = *(float*)((nint)box + 16 + 8) + *(float*)((nint)box + 8);
		halfX = sumX * 0.5F;
		halfY = sumY * 0.5F;
		halfZ = sumZ * 0.5F;
		*(float*)center = halfX;
		*(float*)((nint)center + 4) = halfY;
		*(float*)((nint)center + 8) = halfZ;
		*(float*)((nint)center + 12) = 1F;
		return center;
	}

	/// <summary>
	/// The link's CustomID is the component ID to look up. Null is returned when the owner's engine
	/// instance is not an IEngineInstanceObject3D or has no native object; otherwise aud searches
	/// the component collection at offset 8 of that object.
	/// </summary>
	internal static IVObjectComponent* GetLinkedComponent(ShapeLink pLink, VType* pReqType)
	{
		VisObject3D_cl* nativeObject;
		IEngineInstanceObject3D instance;
		int componentId;
		componentId = pLink.CustomID;
		instance = pLink.OwnerShape._engineInstance as IEngineInstanceObject3D;
		if (!object.ReferenceEquals(instance, null))
		{
			nativeObject = (VisObject3D_cl*)instance.GetObject3D();
			if (nativeObject == null)
			{
				return null;
			}
			return aud((VObjectComponentCollection*)((nint)nativeObject + 8), componentId, pReqType);
		}
		return null;
	}

	/// <summary>
	/// Returns true when the dllmain reason is still uint.MaxValue or the vcclrit reason has been
	/// set; otherwise true only when the dllmain reason is neither 0 nor 1.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool afy()
	{
		int dllMainReasonSet;
		if (__native_dllmain_reason == uint.MaxValue)
		{
			dllMainReasonSet = 0;
		}
		else
		{
			dllMainReasonSet = 1;
		}
		if (dllMainReasonSet == 0)
		{
			return true;
		}
		int vcclritReasonSet;
		if (__native_vcclrit_reason == uint.MaxValue)
		{
			vcclritReasonSet = 0;
		}
		else
		{
			vcclritReasonSet = 1;
		}
		if (vcclritReasonSet != 0)
		{
			return true;
		}
		int result;
		if (__native_dllmain_reason != 1u && __native_dllmain_reason != 0u)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	internal static int afz(void* cookie)
	{
		// The cookie is ignored and 0 is always returned.
		GC.KeepAlive(2147483647);
		return 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool agc()
	{
		int result;
		if (aga() && !wr || agb() && !wt && __native_startup_state == __enative_startup_state.uninitialized)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	internal static void age()
	{
		wj = 0;
	}

	internal static void agf()
	{
		vz = 0;
	}

	internal static void agg()
	{
		we = false;
	}

	internal static void agh()
	{
		wm = Progress.State.NotInitialized;
	}

	internal static void agi()
	{
		wh = Progress.State.NotInitialized;
	}

	internal static void agj()
	{
		wp = Progress.State.NotInitialized;
	}

	internal static void agk()
	{
		wc = Progress.State.NotInitialized;
	}

	internal static void agm(LanguageSupport* support)
	{
		// Initialize's handlers pass the text set last to aum, so a failure inside agd is reported
		// with this message.
		SetHandleTarget((dw*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		agd();
	}

	[DebuggerStepThrough]
	internal static void agq(LanguageSupport* support)
	{
		// OnDomainUnload is registered for unload here, under its own failure message.
		SetHandleTarget((dw*)support, "The C++ module failed to load during registration for the unload events.\n");
		aup(new EventHandler(OnDomainUnload));
	}

	internal static void CallAppExitCallback()
	{
		_app_exit_callback();
	}

	internal static int agt(void* cookie)
	{
		// _cexit runs and the startup state returns to uninitialized only when wx was set.
		_exit_callback();
		wr = false;
		if (wx)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.uninitialized;
			wx = false;
		}
		wt = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void OnDomainUnload(object source, EventArgs arguments)
	{
		bool flag;
		// Interlocked.Exchange lets just the first caller that finds vz at 0 go on, and only when
		// wj is nonzero, so the unload work runs at most once.
		if (wj != 0 && Interlocked.Exchange(ref vz, 1) == 0)
		{
			flag = Interlocked.Decrement(ref wu) == 0;
			_app_exit_callback();
			if (flag)
			{
				agu();
			}
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static void Cleanup(LanguageSupport* support, Exception innerException)
	{
		bool flag;

		try
		{
			// agu runs only for the call that brings the counter to zero. Any exception is passed
			// to auo together with the exception that caused the cleanup.
			flag = Interlocked.Decrement(ref wu) == 0;
			CallAppExitCallback();
			if (flag)
			{
				agu();
			}
		}
		catch (Exception ex)
		{
			auo(innerException, ex);
		}
		catch
		{
			auo(innerException, null);
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static void Initialize(LanguageSupport* support)
	{
		bool flag;

		flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleTarget((dw*)support, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// The increment sits in the finally block of an empty try, which a thread abort cannot
			// interrupt, so the flag is true exactly when the counter was raised and Cleanup then
			// undoes only an increment that happened.
			try { }
			finally
			{
				Interlocked.Increment(ref wu);
				flag = true;
			}
			agr(support);
		}
		catch (Exception ex)
		{
			if (flag)
			{
				Cleanup(support, ex);
			}
			aum(GetHandleTarget((dw*)support), ex);
		}
		catch
		{
			if (flag)
			{
				Cleanup(support, null);
			}
			aum(GetHandleTarget((dw*)support), (Exception)null);
		}
	}

	internal static LanguageSupport* ConstructLanguageSupport(LanguageSupport* support)
	{
		AllocHandleSlot((dw*)support);
		return support;
	}

	internal static void DestroyLanguageSupport(LanguageSupport* support)
	{
		FreeHandleSlot((dw*)support);
	}

	/// <summary>
	/// Allocates a GCHandle with no target and stores it in a 4-byte slot. SetHandleTarget later
	/// sets the message text as the target, and FreeHandleSlot frees it.
	/// </summary>
	[DebuggerStepThrough]
	internal static dw* AllocHandleSlot(dw* handleSlot)
	{
		IntPtr handle;
		// The handle starts with no target and is stored truncated to 4 bytes; FreeHandleSlot
		// frees it and zeroes the slot.
		handle = (IntPtr)GCHandle.Alloc(null);
		*(int*)handleSlot = (int)handle.ToPointer();
		return handleSlot;
	}

	[DebuggerStepThrough]
	internal static void FreeHandleSlot(dw* handleSlot)
	{
		GCHandle handle;
		handle = (GCHandle)new IntPtr(*(int*)handleSlot);
		handle.Free();
		*(int*)handleSlot = 0;
	}

	[DebuggerStepThrough]
	internal static dw* SetHandleTarget(dw* handleSlot, string text)
	{
		GCHandle handle;
		handle = (GCHandle)new IntPtr(*(int*)handleSlot);
		handle.Target = text;
		return handleSlot;
	}

	internal static string GetHandleTarget(dw* handleSlot)
	{
		GCHandle handle;
		handle = (GCHandle)new IntPtr(*(int*)handleSlot);
		// Returns null while no text has been set.
		return (string)handle.Target;
	}

	[DebuggerStepThrough]
	internal static ValueType GetLockHandle()
	{
		if (xe != null)
		{
			// Returns null when xe is null; otherwise returns xe wrapped as a GCHandle and boxed.
			return (ValueType)GCHandle.FromIntPtr((IntPtr)xe);
		}
		return null;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		int result;
		if (ahh() == null)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	/// <summary>
	/// Reference-counted setup. The lock object is created only on the first call, when none exists
	/// yet. ReleaseLockReference releases it when the count returns to zero.
	/// </summary>
	[DebuggerStepThrough]
	internal static void AddLockReference()
	{
		if (!IsLockInitialized())
		{
			object lockObject = new object();
			// On the first call the count is reset to 0 before the increment below, so it ends at
			// 1; later calls only add one.
			xe = null;
			ahg(lockObject);
			xf = 0;
		}
		xf = xf + 1;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnterLock()
	{
		bool entered;
		entered = false;
		// Returns false and takes no lock while none exists, so a caller should call ExitLock only
		// after an EnterLock that returned true.
		if (IsLockInitialized())
		{
			Monitor.Enter(ahh());
			entered = true;
		}
		return entered;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ExitLock()
	{
		bool exited;
		exited = false;
		if (IsLockInitialized())
		{
			Monitor.Exit(ahh());
			exited = true;
		}
		return exited;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool InitializeLock()
	{
		AddLockReference();
		return IsLockInitialized();
	}

	[DebuggerStepThrough]
	internal static void ReleaseLockReference()
	{
		// ahi runs only on the call that brings the count to exactly zero.
		xf = xf - 1;
		if (xf == 0)
		{
			ahi();
		}
	}

	[DebuggerStepThrough]
	internal static int _initatexit_m()
	{
		bool expected;
		int result;

		expected = true;
		result = 0;
		if (InitializeLock() == expected)
		{
			IntPtr memory;
			void* encoded;

			// The 128 bytes are stored only in encoded form, with the two pointers starting equal.
			memory = Marshal.AllocHGlobal(128);
			encoded = _encode_pointer(memory.ToPointer());
			xc = (delegate*<void>*)encoded;
			xd = xc;
			xb = 32u;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	internal static int _initatexit_app_domain()
	{
		bool expected;
		
		expected = true;
		if (InitializeLock() == expected)
		{
			IntPtr memory;
			void* encoded;

			memory = Marshal.AllocHGlobal(128);
			encoded = _encode_pointer(memory.ToPointer());
			// Begin and end start equal, so the list is empty, and a size of 32 fits 128 bytes at
			// 4 bytes an entry.
			__onexitbegin_app_domain = (delegate*<void>*)encoded;
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		// Unlike _initatexit_m, this returns 1 even when InitializeLock fails.
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The pointer value is used as a metadata token, resolved to a method in this module, and
	/// returned as the address of that method's code.
	/// </summary>
	[DebuggerStepThrough]
	internal static delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
	{
		IntPtr functionPointer;
		RuntimeMethodHandle methodHandle;
		ModuleHandle moduleHandle;

		moduleHandle = GetModuleHandle();
		methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
