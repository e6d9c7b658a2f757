// Out of the build: the C++/CLI start-up glue of the mixed-mode DLL (native init, module data, exit lists),
// moved here unchanged from src/Module1.cs (ShouldRunNativeInit to the end). Nothing in a job calls it,
// and it needs many names of the C++ runtime that .NET does not have. Kept for reference only.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// True when __native_dllmain_reason still holds 0xFFFFFFFF or __native_vcclrit_reason holds
    /// anything else; otherwise false only for a DllMain reason of 0 or 1. Example: a DllMain
    /// reason of 1 with a vcclrit reason of 0xFFFFFFFF gives false, while 2 gives true.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool ShouldRunNativeInit()
    {
        if (__native_dllmain_reason == 0xFFFFFFFF)
            return true;
        if (__native_vcclrit_reason != 0xFFFFFFFF)
            return true;
        return __native_dllmain_reason != 1 && __native_dllmain_reason != 0;
    }

    /// <summary>
    /// Always throws, carrying both the exception that failed the load and the one raised while
    /// cleaning up after it; Cleanup calls it from its catch.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(global::System.Exception innerException, global::System.Exception nestedException)
    {
        throw new global::e.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new global::e.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, global::System.Exception innerException)
    {
        throw new global::e.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to the module uninitializer list; RegisterUnloadEvents passes DomainUnload
    /// here.
    /// </summary>
    internal static void RegisterModuleUninitializer(global::System.EventHandler handler)
    {
        global::e.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Ignores its cookie and returns 0 after a GC.KeepAlive on a boxed constant.
    /// </summary>
    [global::System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe int DefaultInitCallback(void *cookie)
    {
        global::System.GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when gt() holds and es is false, or when gu() holds, ev is false and
    /// __native_startup_state is still uninitialized. NativeExitCallback clears es and ev, so after
    /// it this can return true again.
    /// </summary>
    [global::System.Security.SecuritySafeCriticalAttribute()]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        if (gt() && !es || gu() && !ev && __native_startup_state == __enative_startup_state.__uninitialized)
        {
            return true;
        }
        return false;
    }

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool IsNativeInitialized()
    {
        return eu;
    }

    /// <summary>
    /// With ModuleInitialized at 0, DomainUnload skips its work until the field is set nonzero
    /// again.
    /// </summary>
    internal static void ResetModuleInitialized()
    {
        ModuleInitialized = 0;
        return;
    }

    /// <summary>
    /// Putting ModuleUninitialized back to 0 rearms the run-once check in DomainUnload.
    /// </summary>
    internal static void ResetModuleUninitialized()
    {
        ModuleUninitialized = 0;
        return;
    }

    internal static void ResetIsDefaultDomain()
    {
        IsDefaultDomain = false;
        return;
    }

    /// <summary>
    /// These state resets each write the enum's zero value into one field and touch nothing else,
    /// so a caller resets only what it names.
    /// </summary>
    internal static void ResetVtableInitState()
    {
        VtableInitState = (e.Progress.State)0;
        return;
    }

    internal static void ResetNativeInitState()
    {
        NativeInitState = (e.Progress.State)0;
        return;
    }

    internal static void ResetProcessInitState()
    {
        ProcessInitState = (e.Progress.State)0;
        return;
    }

    internal static void ResetAppDomainInitState()
    {
        AppDomainInitState = (e.Progress.State)0;
        return;
    }

    /// <summary>
    /// The stage message goes into the language support's handle before gx() runs, so a failure
    /// read through GetGcRootTarget names the default-domain stage.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe void InitializeDefaultDomain(global::e.LanguageSupport* a)
    {
        SetGcRootTarget((bb*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        gx();
        return;
    }

    /// <summary>
    /// Sets the registration-stage message first, so a throw while adding DomainUnload to the
    /// uninitializer list is reported with it.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe void RegisterUnloadEvents(global::e.LanguageSupport* a)
    {
        SetGcRootTarget((bb*)a, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer((new global::System.EventHandler(DomainUnload)));
        return;
    }

    [System.Security.SecurityCritical]
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Ignores its cookie. After the exit callback it clears es and ev; when ez is set it also runs
    /// _cexit, returns __native_startup_state to uninitialized and clears ez. Always returns 0.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe int NativeExitCallback(void *cookie)
    {
        _exit_callback();
        es = false;
        if (ez)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            ez = false;
        }
        ev = false;
        return 0;
    }

    /// <summary>
    /// Runs its body at most once per reset of ModuleUninitialized: ModuleInitialized must be
    /// nonzero and the Interlocked.Exchange must find 0, so a second or concurrent call sees 1 and
    /// returns. Then ew is decremented, the app exit callback runs, and ho() runs only if ew
    /// reached zero: ew at 1 drops to 0 and ho runs, at 2 it drops to 1 and does not.
    /// </summary>
    [System.Runtime.ConstrainedExecution.PrePrepareMethod()]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Security.SecurityCritical]
    internal static void DomainUnload(global::System.Object source, global::System.EventArgs arguments)
    {
        if (ModuleInitialized != 0 && global::System.Threading.Interlocked.Exchange(ref ModuleUninitialized, 1) == 0)
        {
            bool bRet = global::System.Threading.Interlocked.Decrement(ref ew) == 0;
            RunAppExitCallback();
            if (bRet)
                ho();
        }
        return;
    }

    /// <summary>
    /// Gives back the ew reference that Initialize took, in the order DomainUnload uses. Only
    /// Exception-derived failures are caught here; one of them becomes a nested load exception,
    /// which then replaces the ModuleLoadException that Initialize would have thrown.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static unsafe void Cleanup(global::e.LanguageSupport* a, global::System.Exception innerException)
    {
        try
        {
            bool bRet = global::System.Threading.Interlocked.Decrement(ref ew) == 0;
            RunAppExitCallback();
            if (bRet)
            {
                ho();
            }
        }
        catch (global::System.Exception ex)
        {
            ThrowNestedModuleLoadException(innerException, ex);
        }
    }

    /// <summary>
    /// Must run before any SetGcRootTarget or GetGcRootTarget on a, since those read the handle
    /// from its first eight bytes.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe global::e.LanguageSupport* CreateLanguageSupport(global::e.LanguageSupport* a)
    {
        AllocGcRoot((bb*)a);
        return a;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot; rebuilding a handle from that zero afterwards fails.
    /// </summary>
    [System.Security.SecurityCritical]
    internal static unsafe void DestroyLanguageSupport(global::e.LanguageSupport* a)
    {
        FreeGcRoot((bb*)a);
        return;
    }

    /// <summary>
    /// Stores the generic failure message, takes one ew reference, then calls hl(a). On an
    /// Exception it returns the reference through Cleanup and throws ModuleLoadException with the
    /// message now in the handle, which is the generic one unless a later stage, such as
    /// InitializeDefaultDomain, has replaced it.
    /// </summary>
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.Security.SecurityCritical]
    internal static unsafe void Initialize(global::e.LanguageSupport* a)
    {
        bool bRefInc = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetGcRootTarget((bb*)a, "The C++ module failed to load.\n");
            // The increment and the flag sit in the finally of an empty constrained try, so no
            // asynchronous abort can separate them; Cleanup thus runs only when a reference was
            // really taken.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                global::System.Threading.Interlocked.Increment(ref ew);
                bRefInc = true;
            }
            hl(a);
        }
        catch (global::System.Exception ex)
        {
            if (bRefInc)
                Cleanup(a, ex);
            ThrowModuleLoadException(GetGcRootTarget((bb*)a), ex);
        }
    }

    /// <summary>
    /// Allocates a GCHandle with a null target and writes its value as a 64-bit integer at a, so
    /// the slot needs at least eight bytes.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe bb* AllocGcRoot(bb* a)
    {
        global::System.IntPtr pHandle;
        pHandle = (global::System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *((long*)a) = pHandle.ToInt64();
        return a;
    }

    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe void FreeGcRoot(bb* a)
    {
        System.IntPtr pHandle;
        pHandle = new global::System.IntPtr(*((long*)a));
        global::System.Runtime.InteropServices.GCHandle handle;
        handle = (global::System.Runtime.InteropServices.GCHandle)pHandle;
        handle.Free();
        *((long*)a) = 0L;
    }

    /// <summary>
    /// Rebuilds the handle from the slot and sets its target to the message, overwriting any
    /// earlier one.
    /// </summary>
    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe bb* SetGcRootTarget(bb* a, string t)
    {
        System.IntPtr pHandle;
        pHandle = new global::System.IntPtr(*((long*)a));
        global::System.Runtime.InteropServices.GCHandle handle;
        handle = (global::System.Runtime.InteropServices.GCHandle)pHandle;
        handle.Target = t;
        return a;
    }

    /// <summary>
    /// Returns the handle's target cast to string; it is null while no message has been set since
    /// AllocGcRoot.
    /// </summary>
    [System.Security.SecuritySafeCriticalAttribute()]
    internal static unsafe string GetGcRootTarget(bb* a)
    {
        System.IntPtr pHandle;
        pHandle = new global::System.IntPtr(*((long*)a));
        global::System.Runtime.InteropServices.GCHandle handle;
        handle = (global::System.Runtime.InteropServices.GCHandle)pHandle;
        return ((string)handle.Target);
    }


    /// <summary>
    /// Returns the GCHandle for ModuleDataHandle boxed as a ValueType, or null when that pointer is
    /// null.
    /// </summary>
    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe System.ValueType GetModuleDataHandle()
    {
        if (ModuleDataHandle != null)
        {
            System.IntPtr pHandle;
            pHandle = new global::System.IntPtr(ModuleDataHandle);
            return ((global::System.ValueType)global::System.Runtime.InteropServices.GCHandle.FromIntPtr(pHandle));
        }
        return null;
    }

    /// <summary>
    /// Clears ModuleDataHandle before handing the value to ib().
    /// </summary>
    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe void SetModuleData(object value)
    {
        ModuleDataHandle = null;
        ib(value);
        return;
    }

    [System.Security.SecuritySafeCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool HasModuleData()
    {
        if (ic() == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// When HasModuleData is false it sets a fresh object and restarts ModuleDataRefCount at 0,
    /// then adds one. Example: a first call leaves the count at 1; a second, with data present,
    /// leaves it at 2.
    /// </summary>
    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static void AddModuleDataRef()
    {
        if (!HasModuleData())
        {
            SetModuleData(new object());
            ModuleDataRefCount = 0;
        }
        ModuleDataRefCount = ModuleDataRefCount + 1;
        return;
    }

    /// <summary>
    /// id() runs when the count falls to 0: from 1 it runs, from 2 it does not.
    /// </summary>
    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static void ReleaseModuleDataRef()
    {
        ModuleDataRefCount = ModuleDataRefCount + -1;
        if (ModuleDataRefCount == 0)
        {
            id();
        }
        return;
    }

    /// <summary>
    /// Adds a reference, then reports whether module data now exists; both _initatexit methods
    /// allocate their lists only when it does.
    /// </summary>
    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool AcquireModuleData()
    {
        AddModuleDataRef();
        return HasModuleData();
    }

    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static void ReleaseModuleData()
    {
        ReleaseModuleDataRef();
        return;
    }

    /// <summary>
    /// Returns 1 only when AcquireModuleData gives true, else 0 with nothing allocated. The list is
    /// 256 unmanaged bytes stored through EncodePointer, with the begin and end pointers equal so
    /// it starts empty; on a 64-bit process the recorded size of 32 eight-byte pointers fills
    /// exactly those 256 bytes.
    /// </summary>
    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe int _initatexit_m()
    {
        bool bTestValue = true;
        int iComparand = 0;
        if (AcquireModuleData() == bTestValue)
        {
            System.IntPtr tmp;
            tmp = global::System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            fh = (delegate*<void>*)EncodePointer(tmp.ToPointer());
            fi = fh;
            fg = 32;
            iComparand = 1;
        }
        return iComparand;
    }

    /// <summary>
    /// Sets up the app-domain list in the same way, but returns 1 even when AcquireModuleData fails
    /// and nothing is allocated.
    /// </summary>
    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe int _initatexit_app_domain()
    {
        bool bTestValue = true;
        if (AcquireModuleData() == bTestValue)
        {
            System.IntPtr tmp;
            tmp = global::System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(tmp.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32;
        }
        return 1;
    }

    [System.Diagnostics.DebuggerStepThrough()]
    internal static global::System.ModuleHandle GetThisModuleHandle()
    {
        return typeof(global::e.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Reads the pointer value as a metadata token cut to 32 bits, resolves it in the module that
    /// declares e.ThisModule, and returns that method's native entry point.
    /// </summary>
    [System.Security.SecurityCriticalAttribute()]
    [System.Diagnostics.DebuggerStepThrough()]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        System.IntPtr functionPointer;
        System.RuntimeMethodHandle methodHandle;
        System.ModuleHandle moduleHandle = GetThisModuleHandle();
        methodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
        functionPointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
    #region Global Variables

    /// <summary>
    /// Every field in this region is FixedAddressValueType, so the runtime keeps its storage at one
    /// address and native code may hold a pointer to it; ResetVtableInitState zeroes this one.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static global::e.Progress.State VtableInitState;
    /// <summary>
    /// Cleared to false by ResetIsDefaultDomain.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static bool IsDefaultDomain;
    /// <summary>
    /// Zeroed by ResetAppDomainInitState.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static global::e.Progress.State AppDomainInitState;
    /// <summary>
    /// Zeroed by ResetNativeInitState.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static global::e.Progress.State NativeInitState;
    /// <summary>
    /// Run-once flag of DomainUnload: 0 until the first qualifying call swaps in 1.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static int ModuleUninitialized;
    /// <summary>
    /// DomainUnload does its work only while this is nonzero.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static int ModuleInitialized;
    /// <summary>
    /// Zeroed by ResetProcessInitState.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static global::e.Progress.State ProcessInitState;
    /// <summary>
    /// Set to 32 by _initatexit_app_domain, together with the begin and end pointers below.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static ulong __exit_list_size_app_domain;
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Reference count kept by AddModuleDataRef and ReleaseModuleDataRef, restarted at 0 whenever
    /// new module data is set.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static int ModuleDataRefCount;
    /// <summary>
    /// Raw GCHandle value that GetModuleDataHandle rebuilds when it is not null; SetModuleData
    /// clears it.
    /// </summary>
    [global::System.Runtime.CompilerServices.FixedAddressValueTypeAttribute()]
    internal static unsafe void* ModuleDataHandle;
    #endregion
}
