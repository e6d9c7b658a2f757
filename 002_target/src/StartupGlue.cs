// Out of the build: the C++/CLI start-up glue of the mixed-mode DLL (module load, native init, exit lists),
// moved here unchanged from src/native/Dravifen.cs (IsModuleLoadAllowed to the end) and from the top of
// src/UISetupFiles/WarpeBMP_1/Dravifen/Dravifen/Module1.cs (its glue fields). Nothing in a job calls it,
// and it needs many names of the C++ runtime that .NET does not have. Kept for reference only.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal unsafe partial class Module1
{
    /// <summary>
    /// Every field here carries FixedAddressValueType, so the runtime keeps its storage at one
    /// address and native code may hold a pointer to it; ResetVtableState sets this one to
    /// NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static e.Progress.State gg;

    [FixedAddressValueType]
    internal static bool gi;

    [FixedAddressValueType]
    internal static e.Progress.State gl;

    [FixedAddressValueType]
    internal static e.Progress.State go;

    /// <summary>
    /// Run-once flag of OnDomainUnload: the first caller swaps it from 0 to 1 and does the unload
    /// work, later callers see 1 and skip; ResetUnloadHandled puts it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int gr;

    /// <summary>
    /// OnDomainUnload does nothing while this is 0; ResetUninitializerRegistered zeroes it.
    /// </summary>
    [FixedAddressValueType]
    internal static int gt;

    [FixedAddressValueType]
    internal static e.Progress.State gw;

    /// <summary>
    /// Set to 32 by _initatexit_app_domain together with the two list pointers below.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    [FixedAddressValueType]
    internal static delegate*<void>* __onexitbegin_app_domain;

    [FixedAddressValueType]
    internal static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Count kept by AddDomainReference and ReleaseDomainReference, restarted at 0 whenever a new
    /// domain object is set.
    /// </summary>
    [FixedAddressValueType]
    internal static int hm;

    /// <summary>
    /// Raw GCHandle value that GetDomainHandle rebuilds when it is not null; SetDomainHandle clears
    /// it.
    /// </summary>
    [FixedAddressValueType]
    internal static void* hn;

	/// <summary>
	/// True when the DllMain reason still holds uint.MaxValue or the vcclrit reason holds anything
	/// else; otherwise false only for a DllMain reason of 0 or 1. Example: 1 with a vcclrit reason
	/// of uint.MaxValue gives false, 2 gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsModuleLoadAllowed()
	{
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
	}

	/// <summary>
	/// Always throws; it is called from catch blocks so the failure carries both the exception that
	/// failed the load and the one raised while cleaning up.
	/// </summary>
	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new e.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new e.ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new e.ModuleLoadException(errorMessage, innerException);
	}

	internal static void RegisterModuleUninitializer(EventHandler handler)
	{
		e.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Ignores its cookie and returns 0 after a GC.KeepAlive on a boxed constant.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe int KeepAliveCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// Since &amp;&amp; binds tighter than ||, true when sp() holds and gv is false, or when sq()
	/// holds, gy is false and the native startup state is uninitialized; DomainExitCallback clears
	/// gv and gy, so afterwards this can report true again.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsNativeInitialization()
	{
		return sp() && !gv || sq() && !gy && __native_startup_state == __enative_startup_state.__uninitialized;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetInitializedFlag()
	{
		return gx;
	}

	internal static void ResetUninitializerRegistered()
	{
		gt = 0;
	}

	internal static void ResetUnloadHandled()
	{
		gr = 0;
	}

	internal static void ResetInitializedFlag()
	{
		gi = false;
	}

	internal static void ResetVtableState()
	{
		gg = e.Progress.State.NotStarted;
	}

	internal static void ResetNativeState()
	{
		go = e.Progress.State.NotStarted;
	}

	internal static void ResetPerProcessState()
	{
		gw = e.Progress.State.NotStarted;
	}

	internal static void ResetPerAppDomainState()
	{
		gl = e.Progress.State.NotStarted;
	}

	/// <summary>
	/// The stage message is stored before st() runs, so a load error read later through
	/// GetHandleMessage names this stage.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void InitializeDefaultAppDomain(e.LanguageSupport* languageSupport)
	{
		SetHandleMessage((ac*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		st();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void RegisterUnloadEvents(e.LanguageSupport* languageSupport)
	{
		SetHandleMessage((ac*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(new EventHandler(OnDomainUnload));
	}

	[SecurityCritical]
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Ignores its cookie; after the exit callback it clears gv and gy, and when hc is set it also
	/// runs _cexit, returns the startup state to uninitialized and clears hc. Returns 0.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int DomainExitCallback(void* cookie)
	{
		_exit_callback();
		gv = false;
		if (hc)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			hc = false;
		}
		gy = false;
		return 0;
	}

	/// <summary>
	/// Needs gt nonzero and gr found at 0. It then decrements gz, runs the app exit callback and
	/// calls tk only if gz reached zero: gz at 1 drops to 0 and tk runs, gz at 2 drops to 1 and it
	/// does not.
	/// </summary>
	[PrePrepareMethod]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnDomainUnload(object source, EventArgs arguments)
	{
		if (gt != 0 && Interlocked.Exchange(ref gr, 1) == 0)
		{
			bool lastReference = Interlocked.Decrement(ref gz) == 0;
			RunAppExitCallback();
			if (lastReference)
			{
				tk();
			}
		}
	}

	/// <summary>
	/// Gives back the gz reference in OnDomainUnload's order. If that throws, the nested exception
	/// replaces the caller's ModuleLoadException; the bare catch covers thrown objects that are not
	/// Exception, passing null.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void CleanupAfterLoadFailure(e.LanguageSupport* languageSupport, Exception innerException)
	{
		try
		{
			bool lastReference = Interlocked.Decrement(ref gz) == 0;
			RunAppExitCallback();
			if (lastReference)
			{
				tk();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedModuleLoadException(innerException, nestedException);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Must run before SetHandleMessage or GetHandleMessage, which read the handle from the first
	/// eight bytes of the language support.
	/// </summary>
	[SecurityCritical]
	internal static unsafe e.LanguageSupport* ConstructLanguageSupport(e.LanguageSupport* languageSupport)
	{
		AllocHandle((ac*)languageSupport);
		return languageSupport;
	}

	[SecurityCritical]
	internal static unsafe void DestroyLanguageSupport(e.LanguageSupport* languageSupport)
	{
		FreeHandle((ac*)languageSupport);
	}

	/// <summary>
	/// Stores the generic message, takes a gz reference, then calls th; any failure gives the
	/// reference back and becomes a ModuleLoadException carrying whichever stage message was stored
	/// last.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static unsafe void InitializeLanguageSupport(e.LanguageSupport* languageSupport)
	{
		bool referenceAdded = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleMessage((ac*)languageSupport, "The C++ module failed to load.\n");
			// The increment and the flag share the finally of an empty constrained try, so no
			// asynchronous abort can separate them and cleanup returns only a reference that was
			// taken.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref gz);
				referenceAdded = true;
			}
			th(languageSupport);
		}
		catch (Exception ex)
		{
			if (referenceAdded)
			{
				CleanupAfterLoadFailure(languageSupport, ex);
			}
			ThrowModuleLoadException(GetHandleMessage((ac*)languageSupport), ex);
		}
		catch
		{
			if (referenceAdded)
			{
				CleanupAfterLoadFailure(languageSupport, null);
			}
			ThrowModuleLoadException(GetHandleMessage((ac*)languageSupport), null);
		}
	}

	/// <summary>
	/// Allocates a GCHandle with a null target and writes its value as a 64-bit integer into the
	/// slot, which needs at least eight bytes.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe ac* AllocHandle(ac* handleSlot)
	{
		IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(long*)handleSlot = handle.ToInt64();
		return handleSlot;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeHandle(ac* handleSlot)
	{
		// After this the slot is zero, and GCHandle.FromIntPtr rejects zero, so later Set or Get
		// calls on it fail.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)handleSlot));
		handle.Free();
		*(long*)handleSlot = 0L;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ac* SetHandleMessage(ac* handleSlot, string message)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)handleSlot));
		handle.Target = message;
		return handleSlot;
	}

	[SecuritySafeCritical]
	internal static unsafe string GetHandleMessage(ac* handleSlot)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(long*)handleSlot));
		return (string)handle.Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ValueType GetDomainHandle()
	{
		if (hn != null)
		{
			return GCHandle.FromIntPtr(new IntPtr(hn));
		}
		return null;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void SetDomainHandle(object value)
	{
		hn = null;
		tx(value);
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasDomain()
	{
		return ty() != null;
	}

	/// <summary>
	/// When HasDomain is false it sets a fresh object and restarts hm at 0, then adds one: a first
	/// call leaves hm at 1, a second 2.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void AddDomainReference()
	{
		if (!HasDomain())
		{
			SetDomainHandle(new object());
			hm = 0;
		}
		hm = hm + 1;
	}

	/// <summary>
	/// tz is called when hm drops to 0: from 1 it is called, from 2 it is not.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ReleaseDomainReference()
	{
		hm = hm - 1;
		if (hm == 0)
		{
			tz();
		}
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AcquireDomain()
	{
		AddDomainReference();
		return HasDomain();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ReleaseDomain()
	{
		ReleaseDomainReference();
	}

	/// <summary>
	/// Returns 1 only when AcquireDomain succeeds, else 0 with nothing allocated. Begin and end
	/// start equal, so the list is empty; 32 eight-byte pointers fill the 256 bytes on a 64-bit
	/// process.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe int _initatexit_m()
	{
		int result = 0;
		if (AcquireDomain())
		{
			IntPtr exitTable = Marshal.AllocHGlobal(256);
			hk = (delegate*<void>*)EncodePointer(exitTable.ToPointer());
			hl = hk;
			hj = 32ul;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Fills the app-domain list fields as _initatexit_m does, but returns 1 even when
	/// AcquireDomain fails and nothing is allocated.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe int _initatexit_app_domain()
	{
		if (AcquireDomain())
		{
			IntPtr exitTable = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(exitTable.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32ul;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(e.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Reads the pointer value as a metadata token cut to 32 bits, resolves it in the module
	/// declaring e.ThisModule and returns that method's native entry point.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle module = GetThisModuleHandle();
		RuntimeMethodHandle method = module.ResolveMethodHandle((int)(nint)methodToken);
		IntPtr pointer = method.GetFunctionPointer();
		return (delegate*<void*>)pointer.ToPointer();
	}
}
