/*
 * Declares opaque value types of fixed size that stand in for native C++ objects in managed code.
 * Each struct declares one field, but the Size in StructLayout fixes its total size. As a result,
 * sizeof and any field or array of the struct take exactly that many bytes, whatever the field is.
 * NativeCppClass marks each one as a native C++ type.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

/// <summary>
/// UnsafeValueType marks these as holding an unmanaged buffer, which lets the runtime add
/// buffer-overrun checks around locals of the type.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=35, CharSet=CharSet.Unicode)][NativeCppClass][UnsafeValueType] unsafe struct NativeBlock35{  long data; }
[StructLayout(LayoutKind.Sequential, Size=36, CharSet=CharSet.Unicode)][NativeCppClass][UnsafeValueType] unsafe struct NativeBlock36{  long data; }
[StructLayout(LayoutKind.Sequential, Size=47, CharSet=CharSet.Unicode)][NativeCppClass][UnsafeValueType] unsafe struct NativeBlock47{  long data; }
[StructLayout(LayoutKind.Sequential, Size=22, CharSet=CharSet.Unicode)][NativeCppClass][UnsafeValueType] unsafe struct NativeBlock22{  long data; }
/// <summary>
/// Types with the same size but different names, such as NativeRecord20 and NativeHandle20, remain
/// distinct and cannot be assigned to one another.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=20, CharSet=CharSet.Unicode)][NativeCppClass]                   unsafe struct NativeRecord20{  int  data; }
[StructLayout(LayoutKind.Sequential, Size=28, CharSet=CharSet.Unicode)][NativeCppClass]                   unsafe struct NativeRecord28{  int  data; }
[StructLayout(LayoutKind.Sequential, Size=20, CharSet=CharSet.Unicode)][NativeCppClass]                   unsafe struct NativeHandle20{  int  data; }
[StructLayout(LayoutKind.Sequential, Size=28, CharSet=CharSet.Unicode)][NativeCppClass]                   unsafe struct NativeHandle28{  int  data; }
[StructLayout(LayoutKind.Sequential, Size=12, CharSet=CharSet.Unicode)][NativeCppClass]                   unsafe struct NativeRecord12{  int  data; }

/// <summary>
/// Size 8 matches the single long field exactly, so these add no padding.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8,  CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct CAutoLockCriticalSection{ long data; }
[StructLayout(LayoutKind.Sequential, Size=80, CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct NativeBlock80 { long data; }
[StructLayout(LayoutKind.Sequential, Size=216, CharSet=CharSet.Unicode)][NativeCppClass][UnsafeValueType]
unsafe struct CReaderWriterLock{ long data; }
[StructLayout(LayoutKind.Sequential, Size=64, CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct EHExceptionRecord { long data; }
[StructLayout(LayoutKind.Sequential, Size=8,  CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct ICLRRuntimeHost{ long data; }
[StructLayout(LayoutKind.Sequential, Size=8,  CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct ICorRuntimeHost { long data; }
[StructLayout(LayoutKind.Sequential, Size=8,  CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct IUnknown { long data; }
[StructLayout(LayoutKind.Sequential, Size=24, CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct NativeBlock24 { long data; }
/// <summary>
/// Size 8 with an int field leaves four bytes of padding after data.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8,  CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct THREADCOUNT { int   data; }
