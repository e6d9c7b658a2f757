using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;

internal partial class Module1
{
    /// <summary>
    /// Every binding here targets "ltnative" with the C calling convention, so parameter types and
    /// order must match the exported C signatures exactly; a mismatch corrupts arguments instead of
    /// raising a clear error. SetLastError = true makes the marshaler save the thread's last error
    /// right after the call, so Marshal.GetLastWin32Error can read it.
    /// SuppressUnmanagedCodeSecurity drops the per-call permission demand. ResolveOpenXmlAssembly
    /// reads this result, treating null as no directory and copying the text up to its terminating
    /// null char.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe char* L_IntGetResourceDirectory(
        [MarshalAs(UnmanagedType.I4)] L_LEADResourceDirectory p0
    );

    /// <summary>
    /// Pointer parameters such as L_MATRIX* pass raw addresses. The caller must therefore supply
    /// memory that cannot move during the call: a stack local, a field of a fixed object, or native
    /// memory. That is also why these declarations need an unsafe context.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe double L_Matrix_GetM21(
        L_MATRIX* p0
    );

    /// <summary>
    /// Like L_ResourceAdd and L_ResourceRemove, this ends in an int and char* pair. FreeTitle and
    /// FreeChartData fill that same pair for L_ResourceRemove with the caller's line and file name.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_LocalFree(
        void* p0,
        int p1,
        char* p2
    );

    /// <summary>
    /// With PreserveSig and no SetLastError, the int comes back exactly as the native code returned
    /// it. There is no exception translation and no saved error code, so callers must test the
    /// value themselves.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawLine(
        ltdrw.Engine* p0,
        ltdrw.DrawPen* p1,
        double p2,
        double p3,
        double p4,
        double p5
    );

    /// <summary>
    /// The char* parameters carry 16-bit units, because C# char is a UTF-16 code unit. Every string
    /// pointer in these bindings is therefore a wide string, and buffer sizes must be given in the
    /// units the native side counts.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int wcsncpy_s(
        char* p0,
        ulong p1,
        char* p2,
        ulong p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawRectangle(
        ltdrw.Engine* p0,
        ltdrw.DrawPen* p1,
        ltdrw.Brush* p2,
        double p3,
        double p4,
        double p5,
        double p6
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe double L_Matrix_GetOffsetY(
        L_MATRIX* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int GetDateFormatW(
        uint p0,
        uint p1,
        _SYSTEMTIME* p2,
        char* p3,
        char* p4,
        int p5
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawPolygon(
        ltdrw.Engine* p0,
        ltdrw.DrawPen* p1,
        ltdrw.Brush* p2,
        L_POINTD* p3,
        int p4,
        int p5
    );

    /// <summary>
    /// This returns a Brush* and also takes a Brush** as its last argument. FreeDrawBrush takes the
    /// same engine, Brush* and Brush** trio, and SetDrawPen and FreeDrawPen follow the same shape
    /// for pens.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe ltdrw.Brush* SetDrawBrush(
        ltdrw.Engine* p0,
        uint p1,
        uint p2,
        ulong p3,
        ltdrw.Brush** p4
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe ltdrw.DrawPen* SetDrawPen(
        ltdrw.Engine* p0,
        uint p1,
        uint p2,
        double p3,
        ltdrw.DrawPen** p4,
        NativeBlock80* p5
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_Matrix_RotateAt(
        L_MATRIX* p0,
        double p1,
        double p2,
        double p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_Matrix_Translate(
        L_MATRIX* p0,
        double p1,
        double p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_ManageMemory(
        [MarshalAs(UnmanagedType.I4)] L_MEMORY_COMMAND p0,
        ulong p1,
        ulong* p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe char* wcsstr(
        char* p0,
        char* p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe char* wcschr(
        char* p0,
        [MarshalAs(UnmanagedType.U2)] char p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe double L_Matrix_GetM12(
        L_MATRIX* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe double L_Matrix_GetM11(
        L_MATRIX* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawText(
        ltdrw.Engine* p0,
        char* p1,
        int p2,
        _DOC_LOGFONT* p3,
        double p4,
        double p5,
        double p6,
        double p7,
        uint p8,
        uint p9,
        ltdrw.Alignment p10,
        ltdrw.Alignment p11
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void* L_LocalRealloc(
        void* p0,
        ulong p1,
        int p2,
        char* p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void FreeDrawBrush(
        ltdrw.Engine* p0,
        ltdrw.Brush* p1,
        ltdrw.Brush** p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe char* wcstok_s(
        char* p0,
        char* p1,
        char** p2
    );

    /// <summary>
    /// The names delete and DeleteArray each have several native overloads, told apart only by C#
    /// overload resolution on the argument types: a ulong second argument picks this one, a
    /// std.nothrow_t* the other form. With no EntryPoint set, every overload binds to the export
    /// named after the method. FreeTitle and FreeChartData call this form with 352 and 64 as the
    /// second argument.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void delete(
        void* p0,
        ulong p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void* L_LocalAllocInit(
        ulong p0,
        ulong p1,
        int p2,
        char* p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int wcscat_s(
        char* p0,
        ulong p1,
        char* p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int wcscpy_s(
        char* p0,
        ulong p1,
        char* p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe double _wtof(
        char* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int wcsncat_s(
        char* p0,
        ulong p1,
        char* p2,
        ulong p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawEllipse(
        ltdrw.Engine* p0,
        ltdrw.DrawPen* p1,
        ltdrw.Brush* p2,
        double p3,
        double p4,
        double p5,
        double p6
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_Matrix_Set(
        L_MATRIX* p0,
        double p1,
        double p2,
        double p3,
        double p4,
        double p5,
        double p6
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe double L_Matrix_GetOffsetX(
        L_MATRIX* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int _wcsicmp(
        char* p0,
        char* p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void FreeDrawPen(
        ltdrw.Engine* p0,
        ltdrw.DrawPen* p1,
        ltdrw.DrawPen** p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe double L_Matrix_GetM22(
        L_MATRIX* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_Matrix_TransformPoint(
        L_MATRIX* p0,
        L_POINTD* p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int GetDrawTextExtent(
        ltdrw.Engine* p0,
        char* p1,
        int p2,
        _DOC_LOGFONT* p3,
        L_POINTD* p4
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void DeleteArray(
        void* p0,
        ulong p1
    );

    /// <summary>
    /// Callers in this file pass RESOURCE_CHART or RESOURCE_XLSXDXF, the pointer about to be
    /// released, and their own line and file name. They make this call before any release step
    /// runs.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_ResourceRemove(
        [MarshalAs(UnmanagedType.I4)] RESOURCE_TYPE p0,
        void* p1,
        int p2,
        char* p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_ResourceAdd(
        [MarshalAs(UnmanagedType.I4)] RESOURCE_TYPE p0,
        void* p1,
        int p2,
        char* p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void* NewArray(
        ulong p0,
        std.nothrow_t* p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void delete(
        void* p0,
        std.nothrow_t* p1
    );

    /// <summary>
    /// Callers here treat the low byte of the result as red, the next as green and the third as
    /// blue. Before using the value, they force the top byte to 0xFF.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static uint GetSysColor(
        int p0
    );

    /// <summary>
    /// The @ prefix lets the C# keyword new serve as the method name, and with no EntryPoint the
    /// export looked up is named new. The overload taking a std.nothrow_t* second argument is
    /// chosen by argument type, just as with delete.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void* @new(
        ulong p0,
        std.nothrow_t* p1
    );

    /// <summary>
    /// IsNaN forwards to this call and returns its int unchanged.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static int _isnan(
        double p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void DeleteArray(
        void* p0,
        std.nothrow_t* p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void DeleteArray(
        void* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void* @new(
        ulong p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static int L_Double_IsNaN(
        double p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe XlsxWindows.MYDATA* ConstructMyData(
        XlsxWindows.MYDATA* p0,
        int* p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_DeleteTempFile(
        char* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void DeleteCriticalSection(
        _RTL_CRITICAL_SECTION* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe L_HFILE__* L_RedirectedOpen(
        char* p0,
        int p1,
        int p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_Drw_Create(
        [MarshalAs(UnmanagedType.I4)] ltdrw.EngineType p0,
        ltdrw.Engine** p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_Drw_Destroy(
        ltdrw.Engine* p0
    );

    /// <summary>
    /// The enum return is marshaled as a 4-byte integer, so the native return type must be
    /// int-sized for the value to come back intact.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    [return: MarshalAs(UnmanagedType.I4)]
    internal extern static ltdrw.EngineType L_Drw_GetDefaultEngine();

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void* L_WinCreateEventW(
        _SECURITY_ATTRIBUTES* p0,
        int p1,
        int p2,
        char* p3,
        int p4,
        char* p5
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_RedirectedClose(
        L_HFILE__* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void InitializeCriticalSection(
        _RTL_CRITICAL_SECTION* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_WinCloseHandle(
        void* p0,
        int p1,
        char* p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void* L_LocalAlloc(
        ulong p0,
        ulong p1,
        int p2,
        char* p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe CAutoLockCriticalSection* AutoLockConstruct(
        CAutoLockCriticalSection* p0,
        _RTL_CRITICAL_SECTION* p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void AutoLockDestruct(
        CAutoLockCriticalSection* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void AutoLockAcquire(
        CAutoLockCriticalSection* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void AutoLockRelease(
        CAutoLockCriticalSection* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static double round(
        double p0
    );

    /// <summary>
    /// GetTime64 forwards its pointer to this call unchanged.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe long _time64(
        long* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int ResetEvent(
        void* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int SetEvent(
        void* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static void Sleep(
        uint p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static int rand();

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static uint GetCurrentThreadId();

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe uint WaitForSingleObject(
        void* p0,
        uint p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void LeaveCriticalSection(
        _RTL_CRITICAL_SECTION* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static void srand(
        uint p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void EnterCriticalSection(
        _RTL_CRITICAL_SECTION* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void* memmove(
        void* p0,
        void* p1,
        ulong p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void EnsureLibraryLoaded(
        _RTL_CRITICAL_SECTION* p0,
        int* p1,
        L_LIBTYPE p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void InitEngine(
        ltdrw.Engine* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void SetDrawClipPath(
        ltdrw.Engine* p0,
        ltdrw.GraphicsPath* p1,
        [MarshalAs(UnmanagedType.I4)] DRAWCOMBINEMODE p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawBezierToPath(
        ltdrw.Engine* p0,
        ltdrw.GraphicsPath* p1,
        L_POINTD* p2,
        int p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int StrokeAndFillDrawPath(
        ltdrw.Engine* p0,
        ltdrw.GraphicsPath* p1,
        ltdrw.DrawPen* p2,
        ltdrw.Brush* p3
    );

    /// <summary>
    /// ApplyPictureEffects calls this with 8 as the second argument. It returns at once when the
    /// result is negative.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_GrayScaleBitmap(
        _BITMAPHANDLE* p0,
        int p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_FlipBitmap(
        _BITMAPHANDLE* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_ReverseBitmap(
        _BITMAPHANDLE* p0
    );

    /// <summary>
    /// ApplyPictureEffects passes contrast as p1 and brightness as p2, both scaled to -1000..1000,
    /// and 0 for the last two arguments.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_ContBrightIntBitmap(
        _BITMAPHANDLE* p0,
        int p1,
        int p2,
        int p3,
        uint p4
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_FreeBitmap(
        _BITMAPHANDLE* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_Drw_FromBitmap(
        ltdrw.EngineType p0,
        ltdrw.Engine** p1,
        _BITMAPHANDLE* p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_GetBitmapColorCount(
        _BITMAPHANDLE* p0,
        uint* p1,
        uint p2
    );

    /// <summary>
    /// L_RECTD is passed by value here, unlike the L_RECTD* of AddDrawImage2. Its managed layout
    /// must therefore match the native struct exactly, or every argument after it lands in the
    /// wrong place.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int DrawMLShape(
        char* p0,
        L_RECTD p1,
        ltdrw.Engine* p2,
        ltdrw.Brush* p3,
        ltdrw.DrawPen* p4,
        int* p5,
        int p6,
        int p7,
        float p8
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int FillDrawPath(
        ltdrw.Engine* p0,
        ltdrw.GraphicsPath* p1,
        ltdrw.Brush* p2
    );

    /// <summary>
    /// ApplyPictureEffects calls this only for a bi-level effect, and only after
    /// L_IntFlushStartupBuffers(0) has returned 0.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_AutoBinaryBitmap(
        _BITMAPHANDLE* p0,
        uint p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void FreeDrawClipRgn(
        ltdrw.Engine* p0,
        int p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static int L_IntFlushStartupBuffers(
        uint p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_Matrix_Scale(
        L_MATRIX* p0,
        double p1,
        double p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawPolyDrawToPath(
        ltdrw.Engine* p0,
        ltdrw.GraphicsPath* p1,
        L_POINTD* p2,
        byte* p3,
        int p4,
        int p5
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int GetDrawStringPath(
        ltdrw.Engine* p0,
        _DOC_LOGFONT* p1,
        char* p2,
        int p3,
        int p4,
        int p5,
        [MarshalAs(UnmanagedType.I4)] DRAWTEXTALIGN p6,
        [MarshalAs(UnmanagedType.I4)] DRAWTEXTALIGN p7,
        int p8,
        _DRAWSTRINGPATH* p9
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void FreeDrawClipPath(
        ltdrw.Engine* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawImage2(
        ltdrw.Engine* p0,
        _BITMAPHANDLE* p1,
        L_RECTD* p2,
        L_RECTD* p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_Matrix_ScalePrepend(
        L_MATRIX* p0,
        double p1,
        double p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe ltdrw.Brush* SetDrawHatchBrush(
        ltdrw.Engine* p0,
        uint p1,
        uint p2,
        uint p3,
        ulong p4,
        ltdrw.Brush** p5
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawImage(
        ltdrw.Engine* p0,
        _BITMAPHANDLE* p1,
        double p2,
        double p3,
        double p4,
        double p5,
        double p6,
        double p7,
        double p8,
        double p9
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int StrokeDrawPath(
        ltdrw.Engine* p0,
        ltdrw.GraphicsPath* p1,
        ltdrw.DrawPen* p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_Matrix_TranslatePrepend(
        L_MATRIX* p0,
        double p1,
        double p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int SetDrawClipRgn(
        ltdrw.Engine* p0,
        double p1,
        double p2,
        double p3,
        double p4
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void FreeDrawFont(
        ltdrw.Engine* p0,
        int p1,
        int* p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void EndEngine(
        ltdrw.Engine* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int SetDrawFont(
        ltdrw.Engine* p0,
        tagLOGFONTW* p1,
        int* p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_FillBitmap(
        _BITMAPHANDLE* p0,
        uint p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe ltdrw.GraphicsPath* CreateDrawPath(
        ltdrw.Engine* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void FreeDrawStringPath(
        ltdrw.Engine* p0,
        _DRAWSTRINGPATH* p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void L_Matrix_Identity(
        L_MATRIX* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void DeleteDrawPath(
        ltdrw.Engine* p0,
        ltdrw.GraphicsPath* p1
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawLineToPath(
        ltdrw.Engine* p0,
        ltdrw.GraphicsPath* p1,
        int p2,
        int p3,
        int p4,
        int p5,
        int p6
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe void EndDrawPath(
        ltdrw.Engine* p0,
        ltdrw.GraphicsPath* p1,
        int p2
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawPolygonToPath(
        ltdrw.Engine* p0,
        ltdrw.GraphicsPath* p1,
        L_POINTD* p2,
        int p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawMovetoToPath(
        ltdrw.Engine* p0,
        ltdrw.GraphicsPath* p1,
        int p2,
        int p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_SizeBitmap(
        _BITMAPHANDLE* p0,
        int p1,
        int p2,
        uint p3
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int L_Matrix_IsIdentity(
        L_MATRIX* p0
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawStringPath(
        ltdrw.Engine* p0,
        _DRAWSTRINGPATH* p1,
        uint p2,
        int p3,
        uint p4,
        uint p5,
        uint p6,
        ulong p7
    );

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity()]
    internal extern static unsafe int AddDrawRoundRect(
        ltdrw.Engine* p0,
        ltdrw.DrawPen* p1,
        ltdrw.Brush* p2,
        double p3,
        double p4,
        double p5,
        double p6,
        double p7,
        double p8
    );

    /// <summary>
    /// Serves AppDomain.AssemblyResolve requests whose name starts with "DocumentFormat.OpenXml"
    /// from the directory that L_IntGetResourceDirectory reports. Every other request, and any
    /// failed probe, returns null, so the runtime goes on to other handlers or its normal load
    /// failure. The display name is matched by prefix only, so a request for any version of that
    /// assembly is answered with whatever file is found. The unsafe modifier is needed only for the
    /// char* the native call returns.
    /// </summary>
    internal static unsafe Assembly ResolveOpenXmlAssembly(
        object sender,
        ResolveEventArgs args
    )
    {
        string text;
        Assembly assembly;
        string fileName;

        if (args.Name.StartsWith("DocumentFormat.OpenXml"))
        {
            char* ptr;
            ptr = L_IntGetResourceDirectory(L_LEADResourceDirectory.L_LEAD_OEM);

            // A null pointer means no directory was reported. The method then falls through to
            // return null without building any path.
            if (ptr != null)
            {
                fileName = "DocumentFormat.OpenXml.dll";
                // new string(char*) copies the native text up to its first null char. Path.Combine
                // adds a directory separator when the directory text does not already end in one.
                text = Path.Combine(new string(ptr), fileName);

                assembly = null;
                if (File.Exists(text))
                {
                    assembly = Assembly.LoadFrom(text);
                }
                else
                {
                    // When the file is not in the reported directory, the whole path is lowercased
                    // so the directory segment can be found regardless of case. That segment is
                    // then swapped for the sibling directory name given in the Replace call. If
                    // the segment is absent, no replacement happens, and the lowered path itself
                    // is probed a second time.
                    text = text.ToLower();
                    if (text.Contains("leadtools.dll.native"))
                    {
                        text = text.Replace("leadtools.dll.native", "leadtools.openxml.dll.native");
                    }

                    if (File.Exists(text))
                    {
                        assembly = Assembly.LoadFrom(text);
                    }
                }
                // Returning the loaded assembly satisfies the pending load. A null, here or at the
                // end, tells the runtime this handler could not help.
                if (assembly != null)
                    return assembly;
            }
        }
        return null;
    }

    /// <summary>
    /// A nonzero hook attaches ResolveOpenXmlAssembly to the current domain's AssemblyResolve
    /// event, and zero detaches it. Each nonzero call adds another subscription, so two attach
    /// calls need two detach calls before the handler stops running. Detaching when nothing is
    /// attached does nothing. Each use of the method group builds a new delegate, but delegates to
    /// the same static method compare equal, which is how -= finds and removes the one added
    /// earlier.
    /// </summary>
    internal static void HookDomain(int hook)
    {
        AppDomain currentDomain;

        currentDomain = AppDomain.CurrentDomain;

        if (hook != 0)
        {
            currentDomain.AssemblyResolve += ResolveOpenXmlAssembly;
        }
        else
        {
            currentDomain.AssemblyResolve -= ResolveOpenXmlAssembly;
        }
    }

    /// <summary>
    /// Splits a packed color into hue, saturation and lightness, each in 0..1, written through the
    /// three pointers. Red is the low byte, green the next, blue the third; the top byte is
    /// ignored. None of the pointers is checked, so all must be valid. Outputs start at 0, so black
    /// returns all zeros from the early exit, and any gray keeps hue and saturation at 0. Pure red
    /// 0x000000FF yields l 0.5, s 1 and h 1.0 rather than 0, because its branch computes 5 + diffb
    /// = 6 before dividing by 6. HslToRgb maps the resulting index 6 back to red.
    /// </summary>
    internal static unsafe void RgbToHsl(uint rgb, double* h, double* s, double* l)
    {
        double r, g, b;
        double max, min;
        double l1, s1;

        // Get the r, g and b values from the RGB
        r = ((double)(byte)(rgb >> 0)) / 255.0;
        g = ((double)(byte)(rgb >> 8)) / 255.0;
        b = ((double)(byte)(rgb >> 0x10)) / 255.0;

        // Initialize the HSL
        *h = 0.0; *s = 0.0; *l = 0.0;

        // Calc the max and min of the r, g, b values
        max = (max = (r > g ? r : g)) > b ? max : b;
        // The nested assignment stores the smaller of r and g in min, then compares that stored
        // value with b; max above works the same way with the larger values. For r 0.2, g 0.7 and
        // b 0.4, max becomes 0.7 and min 0.2.
        min = (min = (r < g ? r : g)) < b ? min : b;

        // Calculate the l value
        l1 = (max + min) / 2.0;
        *l = l1;

        // If the l value was 0, the RGB was 0
        if (l1 <= 0.0)
            return;

        // Calculate the s_1 value
        s1 = max - min;
        *s = s1;

        // If s_1 is 0, the RGB is gray
        if (s1 > 0.0)
        {
            // The divisor depends on which half of the lightness range l falls in. With max 0.7
            // and min 0.2, l is 0.45, so temp is 0.9 and s is 0.5 / 0.9 = 0.556. With max 0.9 and
            // min 0.6, l is 0.75, so temp is 2 - 1.5 = 0.5 and s is 0.3 / 0.5 = 0.6.
            double temp;     // divisor for the s value
            double diffr;    // difference between max and the r value
            double diffg;    // difference between max and the g value
            double diffb;    // difference between max and the b value

            // temp = max + min or 2 - max - min
            temp = (l1 <= 0.5) ? (max + min) : (2.0 - max - min);

            // s = s_1 / temp
            *s = s1 / temp;

            // Calculate the diffrent values
            diffr = (max - r) / s1;
            // Each diff measures how far a channel sits below the maximum, as a share of the
            // spread, so it runs 0..1. The branches add it to a sector start and divide by 6. For
            // r 0.2, g 0.7, b 0.4, the spread is 0.5 and g is max while b is not min, so h = (3 -
            // diffb) / 6 with diffb 0.6, giving 0.4.
            diffg = (max - g) / s1;
            diffb = (max - b) / s1;

            // If the r value equals the max
            if (r == max)
            {
                *h = (g == min) ? (5.0 + diffb) : (1.0 - diffg);
            }
            // If the g value equals the max
            else if (g == max)
            {
                *h = (b == min) ? (1.0 + diffr) : (3.0 - diffb);
            }
            // If the b value equals the max
            else
            {
                *h = (r == min) ? (3.0 + diffg) : (5.0 - diffr);
            }
            *h = *h / 6.0;
        }
    }

    /// <summary>
    /// Rebuilds a packed color from H, S and L in 0..1; the top byte comes out 0xFF whatever A is.
    /// temp1 is the largest channel value and temp2 the smallest (2L - temp1), and the integer part
    /// of H * 6 picks which channel takes each. When temp1 is 0, as with L 0, the switch is skipped
    /// and r, g and b stay at L, giving black. Index 6 arises from H 1.0, the value RgbToHsl
    /// returns for pure red, and is handled like 0.
    /// </summary>
    internal static uint HslToRgb(double H, double S, double L, double A)
    {
        double r, g, b;
        double temp1, temp2, tempr, tempg, tempb;
        int index;
        r = L;
        b = L;
        g = L;
        if (L <= 0.5)
            temp1 = (S + 1.0) * L;
        else
            temp1 = S + L - S * L;

        if (temp1 > 0.0)
        {
            temp2 = L + L - temp1;
            H = H * 6.0;
            index = (int)H;
            // (temp1 - temp2) / temp1 * temp1 reduces to temp1 - temp2 for nonzero temp1, so tempr
            // is the spread scaled by the position inside the sector. Example with H 0.25, S 1, L
            // 0.5: temp1 is 1, temp2 is 0, H * 6 is 1.5, index is 1 and tempr is 0.5. Case 1 then
            // gives r 0.5, g 1, b 0, packed as 0xFF00FF7F, because 0.5 * 255 truncates to 127.
            tempr = (temp1 - temp2) / temp1 * temp1 * (H - index);
            tempg = tempr + temp2;
            tempb = temp1 - tempr;
            // H outside 0..1 can produce an index below 0 or above 6. The default arm then leaves
            // all three channels at L, so the result is a gray of that lightness.
            switch (index)
            {
                case 6:
                case 0:
                    r = temp1;
                    g = tempg;
                    b = temp2;
                    break;

                case 1:
                    r = tempb;
                    g = temp1;
                    b = temp2;
                    break;

                case 2:
                    r = temp2;
                    g = temp1;
                    b = tempg;
                    break;

                case 3:
                    r = temp2;
                    g = tempb;
                    b = temp1;
                    break;

                case 4:
                    r = tempg;
                    g = temp2;
                    b = temp1;
                    break;

                case 5:
                    r = temp1;
                    g = temp2;
                    b = tempb;
                    break;

                default:
                    break;
            }
        }
        // Blue is ORed with 0xFFFFFF00 and shifted left by 16. This puts blue in bits 16-23 and
        // 0xFF in the top byte, while the higher bits fall off the 32-bit value. Green goes to
        // bits 8-15 and red to the low byte. Each channel is truncated, not rounded, so 0.999 *
        // 255 gives 254.
        return ((uint)(b * 255.0) & 0xFF | 0xFFFFFF00u) << 16 | ((uint)(g * 255.0) & 0xFF) << 8 | (uint)(r * 255.0) & 0xFF;
    }

    /// <summary>
    /// Returns 1 when the magnitude of value equals its floor, else 0; r1 and r2 both hold the
    /// absolute value. Examples: -3.0 gives 1 and 2.5 gives 0. NaN gives 0, because it compares
    /// unequal to everything, and either infinity gives 1, since Math.Floor of infinity is
    /// infinity.
    /// </summary>
    internal static int IsWholeNumber(double value)
    {
        double r1;
        double r2;
        if (value < 0.0)
            r1 = value * -1.0;
        else
            r1 = value;

        if (value < 0.0)
            r2 = value * -1.0;
        else
            r2 = value;

        return (r1 == Math.Floor(r2)) ? 1 : 0;
    }

    /// <summary>
    /// Moves each channel of a packed color toward 255 by (255 - c) / 255 of dGradVal, then caps it
    /// at 255. So dGradVal 0 leaves the color as it is, and 255 drives every channel to 255.
    /// Example: a red of 100 with dGradVal 51 becomes 155 / 255 * 51 + 100 = 131. The input's top
    /// byte is dropped and replaced by 0xFF, with blue packed as in HslToRgb.
    /// </summary>
    internal static uint LightenColor(uint crBase, double dGradVal)
    {
        byte r;
        byte g;
        byte b;
        double v;
        double v2;
        double v3;
        double temp;
        double temp2;
        double temp3;
        double temp4;
        double temp5;
        double temp6;
        r = (byte)(crBase >> 0);
        g = (byte)(crBase >> 8);
        b = (byte)(crBase >> 0x10);
        // v, v2 and v3 are each channel's headroom as a fraction: 0 for a channel already at 255
        // and 1 for a channel at 0. Saturated channels therefore do not move, while dark ones move
        // the most.
        v = (255.0 - r) / 255.0;
        v2 = (255.0 - g) / 255.0;
        v3 = (255.0 - b) / 255.0;
        temp = v * dGradVal + (double)(uint)r;
        temp2 = (temp < 255.0) ? temp : 255.0;
        r = (byte)((uint)temp2 & 0xFF);
        temp3 = v3 * dGradVal + (double)(uint)b;
        temp4 = (temp3 < 255.0) ? temp3 : 255.0;
        b = (byte)((uint)temp4 & 0xFF);
        temp5 = v2 * dGradVal + (double)(uint)g;
        temp6 = (temp5 < 255.0) ? temp5 : 255.0;
        // Green from temp6 goes to bits 8-15. Blue, masked with 0xFFFFFF00 and shifted, fills bits
        // 16-23 and leaves 0xFF on top, and red stays in the low byte.
        return ((uint)temp6 & 0xFF) << 8 | (b | 0xFFFFFF00u) << 16 | r;
    }

    /// <summary>
    /// Scales each channel down by c / 255 of dGradVal and floors it at 0, computing c - c *
    /// dGradVal / 255. Example: 200 with dGradVal 51 becomes 200 - 0.784 * 51 = 160. A dark channel
    /// of 50 with the same value only drops to 40, because the loss is proportional to the channel
    /// itself. dGradVal 255 turns every channel to 0 and 0 leaves them unchanged. As in
    /// LightenColor, the top byte of the result is 0xFF.
    /// </summary>
    internal static uint DarkenColor(uint crBase, double dGradVal)
    {
        byte r;
        byte g;
        byte b;
        double v1;
        double v2;
        double v3;
        double temp;
        double temp2;
        double temp3;
        double temp4;
        double temp5;
        double temp6;
        double temp7;
        r = (byte)(crBase >> 0);
        g = (byte)(crBase >> 8);
        b = (byte)(crBase >> 0x10);
        temp = r;
        v1 = temp / 255.0;
        temp2 = g;
        v2 = temp2 / 255.0;
        temp3 = b;
        v3 = temp3 / 255.0;
        // Red and blue are handled first through the temp variables and green last through v4 and
        // temp8. Each is floored at 0 before the uint cast, so the cast never sees a negative
        // value.
        temp4 = temp - v1 * dGradVal;
        temp5 = (temp4 > 0.0) ? temp4 : 0.0;
        r = (byte)((uint)temp5 & 0xFF);
        temp6 = temp3 - v3 * dGradVal;
        temp7 = (temp6 > 0.0) ? temp6 : 0.0;
        b = (byte)((uint)temp7 & 0xFF);
        double v4 = temp2 - v2 * dGradVal;
        double temp8 = (v4 > 0.0) ? v4 : 0.0;
        return ((uint)temp8 & 0xFF) << 8 | (b | 0xFFFFFF00u) << 16 | r;
    }

    /// <summary>
    /// Returns the native _isnan result as is. Callers should therefore test for nonzero rather
    /// than compare against a particular value.
    /// </summary>
    internal static int IsNaN(double value)
    {
        return _isnan(value);
    }

    /// <summary>
    /// Returns 1 when a equals b exactly or their distance is below epsilon, else 0. The exact test
    /// comes first, so two equal infinities count as close even though their difference is NaN. NaN
    /// on either side gives 0. Example: 1.0 and 1.05 with epsilon 0.1 give 1. With epsilon 0.05 the
    /// computed distance is slightly above 0.05, not below it, so the result is 0.
    /// </summary>
    internal static int AreClose(double a, double b, double epsilon)
    {
        return (a != b && !(Math.Abs(a - b) < epsilon)) ? 0 : 1;
    }

    // ---------------------------------------------------------
    // Purpose:  Converts a managed string to unmanaged
    //
    // Inputs:   pszDest    - Destination
    //           nDstLen    - Destination Size
    //           StrSource  - String to convert
    //
    internal static unsafe void CopyToNativeString(
            char* pszDest,
            int nDstLen,
            string StrSource
    )
    {
        // Does nothing for a null or empty source or a null destination, leaving the buffer's old
        // contents in place. Otherwise Marshal.StringToHGlobalUni makes a null-terminated UTF-16
        // copy in unmanaged memory, and CopyNativeString receives that copy with nDstLen as the
        // destination size. The temporary is then released with Marshal.FreeHGlobal. A negative
        // nDstLen becomes a very large uint through the cast, so callers must pass the real buffer
        // size.
        if ((!string.IsNullOrEmpty(StrSource)) && (pszDest != null))
        {
            IntPtr _ptrString;
            char* pszSrc;
            _ptrString = Marshal.StringToHGlobalUni(StrSource);
            pszSrc = (char*)_ptrString.ToPointer();

            CopyNativeString(pszDest, (uint)(nDstLen), pszSrc);
            // The IntPtr rebuilt from pszSrc holds the same address as _ptrString. Freeing it
            // therefore releases exactly the block that StringToHGlobalUni allocated.
            IntPtr p = new IntPtr((void*)pszSrc);

            Marshal.FreeHGlobal(p);
        }
    }

    /// <summary>
    /// Performs the same HSL-to-packed-color conversion as HslToRgb, with the top byte 0xFF
    /// whatever A is, but it has no case 6. H of exactly 1.0 therefore falls to the default arm and
    /// gives a gray of lightness L. GetChartColor feeds it DrawingML hue, saturation and luminance
    /// already scaled to 0..1.
    /// </summary>
    internal static uint ChartHslToRgb(double H, double S, double L, double A)
    {
        double r, g, b;
        double temp1, temp2, tempr, tempg, tempb;
        int index;
        System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");

        r = L;
        b = L;
        g = L;

        if (L <= 0.5)
            temp1 = (S + 1.0) * L;
        else
            temp1 = S + L - S * L;

        if (temp1 > 0.0)
        {
            temp2 = L + L - temp1;
            H = H * 6.0;
            index = (int)H;
            tempr = (temp1 - temp2) / temp1 * temp1 * (H - index);
            tempg = tempr + temp2;
            tempb = temp1 - tempr;
            switch (index)
            {
                case 0:
                    r = temp1;
                    g = tempg;
                    b = temp2;
                    break;

                case 1:
                    r = tempb;
                    g = temp1;
                    b = temp2;
                    break;

                case 2:
                    r = temp2;
                    g = temp1;
                    b = tempg;
                    break;

                case 3:
                    r = temp2;
                    g = tempb;
                    b = temp1;
                    break;

                case 4:
                    r = tempg;
                    g = temp2;
                    b = temp1;
                    break;

                case 5:
                    r = temp1;
                    g = temp2;
                    b = tempb;
                    break;

                default:
                    break;
            }
        }
        // Convert.ToByte of a byte returns the same value, so each channel is just the truncated
        // product with 255. The layout matches HslToRgb: red low, green next, blue in bits 16-23
        // and 0xFF in the top byte.
        return Convert.ToByte((byte)((uint)(r * 255.0) & 0xFF), culture) |
               ((uint)Convert.ToByte((byte)((uint)(g * 255.0) & 0xFF), culture) << 8 |
               (Convert.ToByte((byte)((uint)(b * 255.0) & 0xFF), culture) | 0xFFFFFF00u) << 16);
    }

    /// <summary>
    /// Runs the same conversion as RgbToHsl, but returns before writing anything when any of the
    /// three pointers is null. On that path none of the outputs is initialized, so a caller passing
    /// a null must not read the other two afterwards.
    /// </summary>
    internal static unsafe void RgbToHslChecked(uint rgb, double* pH, double* pS, double* pL)
    {
        double r, g, b;
        double max, min;
        double l1, s1;
        if (pH == null)
            return;

        if (pS == null)
            return;

        if (pL == null)
            return;

        // Get the r, g and b values from the RGB
        r = ((double)(byte)(rgb >> 0)) / 255.0;
        g = ((double)(byte)(rgb >> 8)) / 255.0;
        b = ((double)(byte)(rgb >> 0x10)) / 255.0;

        // Initialize the HSL
        *pH = 0.0; *pS = 0.0; *pL = 0.0;

        // Calc the max and min of the r, g, b values
        max = (max = (r > g ? r : g)) > b ? max : b;
        min = (min = (r < g ? r : g)) < b ? min : b;

        // Calculate the l value
        l1 = (max + min) / 2.0;
        *pL = l1;

        // If the l value was 0, the RGB was 0
        if (l1 <= 0.0)
            return;

        // Calculate the s_1 value
        s1 = max - min;
        *pS = s1;

        // If s_1 is 0, the RGB is gray
        if (s1 > 0.0)
        {
            double temp;     // divisor for the s value
            double diffr;    // difference between max and the r value
            double diffg;    // difference between max and the g value
            double diffb;    // difference between max and the b value

            // temp = max + min or 2 - max - min
            temp = (l1 <= 0.5) ? (max + min) : (2.0 - max - min);

            // s = s_1 / temp
            *pS = s1 / temp;

            // Calculate the diffrent values
            diffr = (max - r) / s1;
            diffg = (max - g) / s1;
            diffb = (max - b) / s1;

            // If the r value equals the max
            if (r == max)
            {
                *pH = (g == min) ? (5.0 + diffb) : (1.0 - diffg);
            }
            // If the g value equals the max
            else if (g == max)
            {
                *pH = (b == min) ? (1.0 + diffr) : (3.0 - diffb);
            }
            // If the b value equals the max
            else
            {
                *pH = (r == min) ? (3.0 + diffg) : (5.0 - diffr);
            }
            *pH = *pH / 6.0;
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Convert Type2 to Microsoft's Color Type
    //
    // Inputs:   Clr2Type     -   Type2 Color Type
    //
    // Outputs:  Microsoft Color
    //
    internal static uint GetChartColor(DocumentFormat.OpenXml.Drawing.Color2Type Clr2Type)
    {
        // Picks the first color form present, in this order: HSL, preset, hex RGB, percentage RGB,
        // then a system color with a LastColor value. Missing HSL components default to 0. A hex
        // element without a usable value, and the case where nothing matches, both give
        // 0xFF000000, opaque black in this layout. Compared with GetColor2TypeColor, it tolerates
        // missing HSL attributes and hex values, treats a system color without LastColor as no
        // match, and has no windowText fallback.
        uint crColor = 0;

        if (Clr2Type.HslColor != null)
        {
            uint color;
            double hueValue = 0;
            // DrawingML hue is stored in 60000ths of a degree, so dividing by 21600000 (360 *
            // 60000) maps it to 0..1. For example, 7200000, which is 120 degrees, becomes 1/3, and
            // ChartHslToRgb turns that into pure green at saturation 1 and luminance 0.5.
            if (Clr2Type.HslColor.HueValue != null)
                hueValue = DocumentFormat.OpenXml.Int32Value.ToInt32(Clr2Type.HslColor.HueValue) / 21600000.0;

            double satValue = 0;
            // Saturation and luminance are stored in 1000ths of a percent, so 100000 means 1.0. A
            // luminance of 50000 therefore becomes 0.5.
            if (Clr2Type.HslColor.SatValue != null)
                satValue = DocumentFormat.OpenXml.Int32Value.ToInt32(Clr2Type.HslColor.SatValue) / 100000.0;

            double luminiocityValue = 0;
            if (Clr2Type.HslColor.LumValue != null)
                luminiocityValue = DocumentFormat.OpenXml.Int32Value.ToInt32(Clr2Type.HslColor.LumValue) / 100000.0;

            color = ChartHslToRgb(hueValue, satValue, luminiocityValue, 1.0);
            return color;
        }
        else if (Clr2Type.PresetColor != null)
        {
            crColor = GetPresetColor(Clr2Type.PresetColor);
        }
        else if (Clr2Type.RgbColorModelHex != null)
        {
            uint rgb;
            if (Clr2Type.RgbColorModelHex.Val != null && Clr2Type.RgbColorModelHex.Val.HasValue && Clr2Type.RgbColorModelHex.Val.InnerText != null)
            {
                // Int32.Parse with AllowHexSpecifier reads six-digit RRGGBB text as 0x00RRGGBB.
                // The next line moves red to the low byte, keeps green in place, moves blue to
                // bits 16-23 and sets the top byte to 0xFF. Example: "FF8000" parses to 0xFF8000
                // and packs to 0xFF0080FF.
                rgb = (uint)Int32.Parse(Clr2Type.RgbColorModelHex.Val.InnerText, System.Globalization.NumberStyles.AllowHexSpecifier);
                crColor = (uint)(byte)(rgb >> 8) << 8 | ((byte)rgb | 0xFFFFFF00u) << 16 | (byte)(rgb >> 16);
            }
            else
                crColor = 0xFF000000;
        }
        else if (Clr2Type.RgbColorModelPercentage != null)
        {
            crColor = GetPercentageColor(Clr2Type.RgbColorModelPercentage);
        }
        else if (Clr2Type.SystemColor != null && Clr2Type.SystemColor.LastColor != null)
        {
            uint rgb;
            // LastColor text is packed exactly like the hex branch above. Text that is not valid
            // hex makes Int32.Parse throw FormatException, which propagates to the caller.
            rgb = (uint)Int32.Parse(Clr2Type.SystemColor.LastColor.InnerText, System.Globalization.NumberStyles.AllowHexSpecifier);
            crColor = (uint)(byte)(rgb >> 8) << 8 | ((byte)rgb | 0xFFFFFF00u) << 16 | (byte)(rgb >> 16);
        }
        else
            crColor = 0xFF000000;
        return crColor;
    }

    // ---------------------------------------------------------
    // Purpose:  Reads an attribute of an element
    //
    // Inputs:   element       - Element to read
    //           attrName      - Attribute name
    //           nameSpaceUri  - Attribute namespace
    //
    // Outputs:  Boxed attribute, null if not read
    //
    internal static ValueType GetAttributeValue(OpenXmlElement element, string attrName, string nameSpaceUri)
    {
        // Wraps OpenXmlElement.GetAttribute, whose OpenXmlAttribute result is a struct and so
        // comes back boxed as ValueType. A null element or an empty name returns null without any
        // lookup. Any exception thrown by the lookup is swallowed and also yields null, so null
        // covers both bad input and a failed lookup.
        if (element != null && !string.IsNullOrEmpty(attrName))
        {
            ValueType attribute = null;
            try
            {
                attribute = element.GetAttribute(attrName, nameSpaceUri);
            }
            catch (Exception)
            {
            }
            return attribute;
        }
        return null;
    }

    // ---------------------------------------------------------
    // Purpose:  Reads the tick mark type from a major or minor tick mark node
    //
    // Inputs:   axis          - Axis being read
    //           tickMarkNode  - Major or minor tick mark node
    //           tickMark      - Receives the tick mark type
    //
    internal static unsafe void ReadTickMark(ChartsWindows.Axis* axis, DocumentFormat.OpenXml.OpenXmlElement tickMarkNode, ChartsWindows.Axis._TickMark* tickMark)
    {
        // Accepts either a major or a minor tick mark element; any other node returns at once. The
        // Val text "cross", "in", "none" or "out" maps to the matching enum value. Any other text,
        // or a missing Val, leaves *tickMark untouched, so callers should store a default there
        // first.
        DocumentFormat.OpenXml.Drawing.Charts.MajorTickMark majTick;
        DocumentFormat.OpenXml.Drawing.Charts.MinorTickMark minTick;
        string tickMarkValue;
        majTick = tickMarkNode as DocumentFormat.OpenXml.Drawing.Charts.MajorTickMark;
        minTick = tickMarkNode as DocumentFormat.OpenXml.Drawing.Charts.MinorTickMark;

        if (majTick == null && minTick == null)
            return;

        tickMarkValue = null;
        // Major is tested before minor. Either one needs a Val with HasValue and non-null text
        // before its text is used.
        if (majTick != null && majTick.Val != null && majTick.Val.HasValue && majTick.Val.InnerText != null)
            tickMarkValue = majTick.Val.InnerText;
        else if (minTick != null && minTick.Val != null && minTick.Val.HasValue && minTick.Val.InnerText != null)
            tickMarkValue = minTick.Val.InnerText;

        if (tickMarkValue != null)
        {
            switch (tickMarkValue)
            {
                case "cross":
                    *tickMark = ChartsWindows.Axis._TickMark.CROSS;
                    break;

                case "in":
                    *tickMark = ChartsWindows.Axis._TickMark.IN;
                    break;

                case "none":
                    *tickMark = ChartsWindows.Axis._TickMark.NONE;
                    break;

                case "out":
                    *tickMark = ChartsWindows.Axis._TickMark.OUT;
                    break;

                default:
                    break;
            }
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Fills the brush from the solid or gradient fill of chart shape properties
    //
    // Outputs:  1 if a fill was applied, 0 if none was found, -13 on invalid input
    //
    internal static unsafe int ApplyShapeFill(ChartsWindows.GeneralProperties chartStruct, DocumentFormat.OpenXml.Drawing.Charts.ChartShapeProperties chartSpProp, tagLOGBRUSH* pMyBrush)
    {
        // Requires all three inputs; a null chartStruct, chartSpProp or pMyBrush returns
        // errINVALIDARG. A SolidFill child wins over a GradientFill child. With neither present,
        // the method returns 0 and leaves the brush as it was. Once either helper has been called,
        // 1 is returned whatever that helper reported.
        if (!(chartStruct == null))
        {
            DocumentFormat.OpenXml.Drawing.GradientFill Gradfill;
            DocumentFormat.OpenXml.Drawing.SolidFill Solfill;

            if (!(chartSpProp == null))
            {
                if (!(pMyBrush == null))
                {
                    // Only the first SolidFill and the first GradientFill child are looked up.
                    // Both lookups happen before the choice is made.
                    Solfill = chartSpProp.GetFirstChild<DocumentFormat.OpenXml.Drawing.SolidFill>();
                    Gradfill = chartSpProp.GetFirstChild<DocumentFormat.OpenXml.Drawing.GradientFill>();

                    if (Solfill != null)
                    {
                        ApplySolidFill(chartStruct, Solfill, pMyBrush);
                    }
                    else if (Gradfill != null)
                    {
                        ApplyGradientFill(chartStruct, Gradfill, pMyBrush);
                    }
                    else
                        return 0;
                    return 1;
                }
            }
        }
        return (int)XlsxWindows.err.errINVALIDARG;
    }

    // ---------------------------------------------------------
    // Purpose:  Reads the series grouping of a chart element
    //
    // Inputs:  chartElement  - Chart element
    //          chartType     - Chart type
    //
    // Outputs:  Series grouping
    //
    internal static ChartsWindows._SeriesGrouping GetSeriesGrouping(DocumentFormat.OpenXml.OpenXmlCompositeElement chartElement, ChartsWindows._CHARTTYPE chartType)
    {
        // Line and area charts, flat or 3-D, read the Grouping child, and bar charts read
        // BarGrouping. Every other chart type yields NONE without looking at children. The text
        // "standard", "clustered", "percentStacked" or "stacked" selects the matching enum value.
        // A missing element, a value without HasValue, or any other text also leaves NONE. For
        // example, a bar chart whose barGrouping val is "clustered" returns CLUSTERED.
        DocumentFormat.OpenXml.Drawing.Charts.Grouping Group;
        DocumentFormat.OpenXml.Drawing.Charts.BarGrouping BarGroup;
        string groupingValue = null;
        ChartsWindows._SeriesGrouping grouping = ChartsWindows._SeriesGrouping.NONE;
        if (chartElement == null)
            return ChartsWindows._SeriesGrouping.NONE;

        switch (chartType)
        {
            case ChartsWindows._CHARTTYPE.CHART_LINE:
            case ChartsWindows._CHARTTYPE.CHART_AREA:
            case ChartsWindows._CHARTTYPE.CHART_LINE3D:
            case ChartsWindows._CHARTTYPE.CHART_AREA3D:

                Group = chartElement.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.Grouping>();
                if (Group != null)
                {
                    if (Group.Val != null)
                    {
                        if (Group.Val.HasValue)
                        {
                            groupingValue = Group.Val;
                        }
                    }
                }
                break;

            case ChartsWindows._CHARTTYPE.CHART_BAR:
            case ChartsWindows._CHARTTYPE.CHART_BAR3D:
                BarGroup = chartElement.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.BarGrouping>();
                if (BarGroup != null)
                {
                    if (BarGroup.Val != null)
                    {
                        if (BarGroup.Val.HasValue)
                        {
                            groupingValue = BarGroup.Val;
                        }
                    }
                }
                break;

            default:
                break;
        }

        if (groupingValue != null)
        {
            switch (groupingValue)
            {
                case "standard":
                    grouping = ChartsWindows._SeriesGrouping.STANDARD;
                    break;

                case "clustered":
                    grouping = ChartsWindows._SeriesGrouping.CLUSTERED;
                    break;

                case "percentStacked":
                    grouping = ChartsWindows._SeriesGrouping.PERCENTSTACKED;
                    break;

                case "stacked":
                    grouping = ChartsWindows._SeriesGrouping.STACKED;
                    break;

                default:
                    break;
            }
        }
        return grouping;
    }

    // ---------------------------------------------------------
    // Purpose:  Draws the chart held by a chart part
    //
    // Outputs:  Result of the drawing, 1 if nothing was drawn
    //
    internal static unsafe int DrawChartPart(ChartsWindows.GeneralProperties generalProps, ltdrw.Engine* engineDispatch, DocumentFormat.OpenXml.Packaging.ChartPart chartpart, L_RECTD* chartRect, double scale)
    {
        // Requires generalProps, the part and its ChartSpace; otherwise it returns 1 without
        // drawing. A Pie3DChart takes precedence and is drawn by DrawPie3DChart with the scale.
        // Otherwise, any of scatter, radar, area, line, bar, 3-D bar or pie sends the whole
        // ChartSpace to DrawChart, which is not given the scale. A plot area holding only other
        // chart kinds leaves the result at 1.
        DocumentFormat.OpenXml.Drawing.Charts.PlotArea plotArea;
        int retv = 1;
        if ((generalProps != null) && (chartpart != null) && (chartpart.ChartSpace != null))
        {
            // Only the first Chart and its first PlotArea are examined. Within that plot area,
            // only the first element of each chart kind is looked for.
            DocumentFormat.OpenXml.Drawing.Charts.Chart _chart = chartpart.ChartSpace.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.Chart>();

            if (_chart != null)
            {
                plotArea = _chart.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.PlotArea>();

                if (plotArea != null)
                {
                    DocumentFormat.OpenXml.Drawing.Charts.Pie3DChart _pieChart3 = plotArea.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.Pie3DChart>();
                    DocumentFormat.OpenXml.Drawing.Charts.PieChart _PieChart;
                    DocumentFormat.OpenXml.Drawing.Charts.BarChart _BarChart;
                    DocumentFormat.OpenXml.Drawing.Charts.Bar3DChart _BarChart3;
                    DocumentFormat.OpenXml.Drawing.Charts.LineChart _lnChart;
                    DocumentFormat.OpenXml.Drawing.Charts.ScatterChart _scChart;
                    DocumentFormat.OpenXml.Drawing.Charts.RadarChart _radarChart;
                    DocumentFormat.OpenXml.Drawing.Charts.AreaChart _arChart;
                    _PieChart = plotArea.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.PieChart>();
                    _BarChart = plotArea.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.BarChart>();
                    _BarChart3 = plotArea.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.Bar3DChart>();
                    _lnChart = plotArea.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.LineChart>();
                    _scChart = plotArea.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.ScatterChart>();
                    _radarChart = plotArea.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.RadarChart>();
                    _arChart = plotArea.GetFirstChild<DocumentFormat.OpenXml.Drawing.Charts.AreaChart>();

                    if (_pieChart3 != null)
                    {
                        retv = DrawPie3DChart(generalProps, engineDispatch, chartpart.ChartSpace, chartRect, scale);
                    }
                    else if ((_scChart != null) || (_radarChart != null) || (_arChart != null) || (_lnChart != null) || (_BarChart != null) || (_BarChart3 != null) || (_PieChart != null))
                    {
                        retv = DrawChart(chartpart.ChartSpace, generalProps, engineDispatch, chartRect);
                    }
                }
            }
        }
        return retv;
    }

    // ---------------------------------------------------------
    // Purpose:  Releases a chart title and the resources within it
    //
    // Inputs:   line      -    Source line of the caller
    //           fileName  -    Source file of the caller
    //           p         -    Title to release
    //
    internal static unsafe void FreeTitle(int line, char* fileName, ChartsWindows.Title* p)
    {
        // Does nothing for null. Otherwise the order matters. The pointer is first removed from
        // the chart resource tracker, tagged with the caller's line and file. ReleaseTitle then
        // releases what the title holds, and only after that does the native delete free the title
        // itself, with 352 as its second argument. Deleting first would leave ReleaseTitle working
        // on freed memory. The caller's pointer is dangling afterwards and must not be freed
        // again.
        if (p != null)
        {
            L_ResourceRemove(RESOURCE_TYPE.RESOURCE_CHART, p, line, fileName);
            ReleaseTitle(p);
            delete(p, 352uL);
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Releases chart data and the resources within it
    //
    // Inputs:   line      -    Source line of the caller
    //           fileName  -    Source file of the caller
    //           p         -    Chart data to release
    //
    internal static unsafe void FreeChartData(int line, char* fileName, ChartsWindows.ChartData* p)
    {
        // Does nothing for null. Otherwise it follows the same three steps as FreeTitle: untrack
        // under the caller's line and file, ReleaseChartData for the contents, then the native
        // delete with 64 as its second argument. After this the pointer must not be used or freed
        // again.
        if (p != null)
        {
            L_ResourceRemove(RESOURCE_TYPE.RESOURCE_CHART, p, line, fileName);
            ReleaseChartData(p);
            delete(p, 64uL);
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Approximates a value as a fraction
    //
    // Inputs:   dValue         - Value to approximate
    //           pnNumerator    - Receives the numerator
    //           pnDenominator  - Receives the denominator
    //
    internal static unsafe void GetFraction(double dValue, int* pnNumerator, int* pnDenominator)
    {
        // Finds the smallest denominator n for which n * dValue lies within 0.01 of a whole
        // number. It does this by adding dValue to a running multiple until the multiple's
        // fractional part drops to 0.01 or below, or reaches 0.99 or above. The numerator is that
        // multiple rounded. Examples: 0.25 runs 0.5, 0.75, 1.0 and gives 1/4. 1.5 gives 3/2, and
        // 0.3333 reaches 0.9999 at n 3, giving 1/3. Whole and negative values give denominator 1,
        // because their fractional part never exceeds 0.01, with numerator (int)(dValue + 0.5).
        double dFraction;
        double dMultiple;
        int nDenominator = 1;

        dMultiple = dValue;
        dFraction = dValue - (int)dValue;
        if (dFraction > 0.01)
        {
            while (dFraction < 0.99)
            {
                dMultiple = dMultiple + dValue;
                dFraction = dMultiple - (int)dMultiple;
                nDenominator = nDenominator + 1;
                if (!(dFraction > 0.01))
                    break;
            }
        }

        *pnNumerator = (int)(dMultiple + 0.5);
        *pnDenominator = nDenominator;
    }

    // ---------------------------------------------------------
    // Purpose:  Computes the page size from the page settings or,
    //           by default, from the sheet extents (at least 8.5 x 11 inches)
    //
    // Inputs:   Xlsx       - Xlsx object with the options
    //           MySheet    - Sheet to measure
    //           pnWidth    - Receives the width
    //           pnHeight   - Receives the height
    //
    internal static unsafe void GetPageSize(XlsxWindows.XlsxExporter Xlsx, XlsxWindows.MyWorksheet MySheet, int* pnWidth, int* pnHeight)
    {
        // For uFlags 1 and 2, the size is the configured page less its left and right (or top and
        // bottom) margins, rounded by adding 0.5 before truncating. For any other value, it uses
        // the sheet extent (width minus x, height minus y), raised to at least 8.5 by 11 inches at
        // the configured resolution. At 96 per inch, a 600 by 700 extent becomes 816 by 1056,
        // while 1200 by 700 becomes 1200 by 1056. Both output pointers must be valid.
        XlsxWindows.XlsxOptions Options = Xlsx.Options;
        double dXResolution;
        double dYResolution;

        switch (Options.uFlags)
        {
            case 1:
            case 2:
                *pnWidth = (int)(Options.dPageWidth - (Options.dLeftMargin + Options.dRightMargin) + 0.5);
                *pnHeight = (int)(Options.dPageHeight - (Options.dTopMargin + Options.dBottomMargin) + 0.5);
                break;

            default:
                *pnWidth = (int)(MySheet.rcSheetSize.width - MySheet.rcSheetSize.x + 0.5);
                *pnHeight = (int)(MySheet.rcSheetSize.height - MySheet.rcSheetSize.y + 0.5);

                dXResolution = Xlsx.Options.uXResolution;
                if (*pnWidth / dXResolution < 8.5)
                {
                    *pnWidth = (int)(dXResolution * 8.5);
                }

                dYResolution = Xlsx.Options.uYResolution;
                if (*pnHeight / dYResolution < 11.0)
                {
                    *pnHeight = (int)(dYResolution * 11.0);
                }
                break;
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Returns the absolute value
    //
    internal static double Absolute(double val)
    {
        // Negates only values below 0. So -0.0, which is not below 0, comes back unchanged, and
        // NaN passes through as NaN.
        return (val < 0) ? val * -1 : val;
    }

    /// <summary>
    /// Runs the same test as IsWholeNumber: 1 when |value| equals Math.Floor(|value|). So 7.0 and
    /// -7.0 give 1, 7.25 gives 0, NaN gives 0 and either infinity gives 1.
    /// </summary>
    internal static int IsIntegral(double value)
    {
        double r1;
        double r2;
        if (value < 0.0)
            r1 = value * -1.0;
        else
            r1 = value;

        if (value < 0.0)
            r2 = value * -1.0;
        else
            r2 = value;

        return (r1 == Math.Floor(r2)) ? 1 : 0;
    }

    /// <summary>
    /// Allocates a normal, strong GCHandle, which keeps the object alive until the handle is freed,
    /// and returns the handle's IntPtr form as a raw pointer. Ownership passes to the caller. The
    /// handle lives until GCHandle.FromIntPtr on that same pointer is followed by Free, and using
    /// or freeing it again after that is invalid. The object is not pinned, so the pointer
    /// identifies the handle, not the object's memory.
    /// </summary>
    internal static unsafe void* AllocGCHandle(object @object)
    {
        return GCHandle.ToIntPtr(GCHandle.Alloc(@object)).ToPointer();
    }

    // ---------------------------------------------------------
    // Purpose:  Releases differential styles and the structs within them
    //
    // Inputs:   line      -    Source line of the caller
    //           fileName  -    Source file of the caller
    //           p         -    Differential styles to release
    //
    internal static unsafe void FreeDifferentialStyles(int line, char* fileName, XlsxWindows.DifferentialStyle* p)
    {
        // Skips null. Otherwise the styles are first dropped from the differential-style resource
        // tracker under the caller's line and file. ReleaseDifferentialStyles is then called with
        // 3U as its second argument. Unlike FreeTitle and FreeChartData, no native delete follows
        // here; any freeing is left to ReleaseDifferentialStyles.
        if (p != null)
        {
            L_ResourceRemove(RESOURCE_TYPE.RESOURCE_XLSXDXF, p, line, fileName);

            ReleaseDifferentialStyles(p, 3U);
        }
    }

    /// <summary>
    /// Forwards the pointer to the native _time64 as is and returns its 64-bit result, so a null
    /// pointer is passed through untouched.
    /// </summary>
    internal static unsafe long GetTime64(long* _Time)
    {
        return _time64(_Time);
    }

    // ---------------------------------------------------------
    // Purpose:  Double.TryParse wrapper
    //
    // Inputs:  s       - String
    //          culture - Culture info
    //
    // Outputs:  result - Double representation
    //           Result - TRUE if successful, FALSE otherwise
    //
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryParseDouble(string s, System.Globalization.CultureInfo culture, out double result)
    {
        // The styles allow surrounding whitespace, a leading sign, a decimal point, group
        // separators and an exponent. They do not allow a currency symbol, parentheses, a trailing
        // sign or hex, and culture chooses the separator characters. Examples: " -1,234.5e2 "
        // under en-US yields -123450, and "1.234,5" under de-DE yields 1234.5. "(5)" and "$5"
        // return false with result 0. The U1 return marshaling hands native callers the bool as a
        // single byte.
        return double.TryParse(s, System.Globalization.NumberStyles.AllowLeadingWhite
                                          | System.Globalization.NumberStyles.AllowTrailingWhite
                                          | System.Globalization.NumberStyles.AllowLeadingSign
                                          | System.Globalization.NumberStyles.AllowDecimalPoint
                                          | System.Globalization.NumberStyles.AllowThousands
                                          | System.Globalization.NumberStyles.AllowExponent, culture, out result);
    }

    // ---------------------------------------------------------
    // Purpose:  Calculates the sheet index from page number, based on
    //           actual nPageCount.
    //
    // Inputs:   xlsx         - Xlsx object
    //           nPageNumber  - Page number
    //
    // Outputs:  Sheet index
    //
    internal static int GetSheetIndexFromPage(XlsxWindows.XlsxExporter xlsx, int nPageNumber)
    {
        // Maps a 1-based page number to a 1-based sheet number. When uFlags is 2, the per-sheet
        // nPageCount values are summed until the running total reaches the page. With counts 2, 3
        // and 1, pages 1-2 map to sheet 1, pages 3-5 to sheet 2 and page 6 to sheet 3. Page 7 runs
        // past the end and gives sheets.Length + 1, so callers must range-check the result. A null
        // sheet array gives 1. For any other flag value, the page number is returned as the sheet
        // number.
        int i;
        int j;
        int nIndex;
        XlsxWindows.MyWorksheet[] sheets;
        int nPagesSoFar;
        nPagesSoFar = 0;
        nIndex = 1;

        if (xlsx.Options.uFlags == 2u)
        {
            sheets = xlsx.mySheets;
            if (sheets != null)
            {
                j = 0;
                i = sheets.Length;
                if (j < i)
                {
                    do
                    {
                        nPagesSoFar = nPagesSoFar + sheets[j].nPageCount;
                        if (nPageNumber <= nPagesSoFar)
                        {
                            break;
                        }

                        ++j;
                    }
                    while (j < i);
                }

                // After a break, j is the zero-based index of the sheet that contains the page, so
                // j + 1 is its 1-based number. When no sheet matches, j equals the array length.
                nIndex = j + 1;
            }
        }
        else
        {
            nIndex = nPageNumber;
        }
        return nIndex;
    }

    // ---------------------------------------------------------
    // Purpose:  Calculates the number of pages before a sheet, based on
    //           actual nPageCount.
    //
    // Inputs:   xlsx      - Xlsx object
    //           nSheetNo  - Sheet number
    //
    // Outputs:  Page number
    //
    internal static int GetPagesBeforeSheet(XlsxWindows.XlsxExporter xlsx, int nSheetNo)
    {
        // Sums nPageCount over the sheets before the 1-based nSheetNo. A sheet number of 1 or
        // lower gives 0, and so does a null array. With counts 2, 3 and 1, sheet 3 gives 5, so its
        // first page is page 6. Unlike GetSheetIndexFromPage, this does not consult uFlags.
        int i;
        int nIndex;
        XlsxWindows.MyWorksheet[] sheets;
        nIndex = 0;

        if (nSheetNo > 1)
        {
            sheets = xlsx.mySheets;
            if (sheets != null)
            {
                i = 0;
                if (i + 1 < nSheetNo)
                {
                    do
                    {
                        // There is no bounds check: nSheetNo - 1 entries are read, so nSheetNo
                        // must not exceed sheets.Length + 1.
                        nIndex = nIndex + sheets[i].nPageCount;
                        ++i;
                    }
                    while (i + 1 < nSheetNo);
                }
            }
        }
        return nIndex;
    }

    // ---------------------------------------------------------
    // Purpose:  Creates an Empty Cell Object
    //
    // Inputs:   rw            - Row
    //           col           - Column
    //           cellRef       - Cell reference, generated when empty
    //           SortedCells   - Out list to add empty cell object
    //
    internal static void AddEmptyCell(int rw, int col, string cellRef, List<XlsxWindows.CellObject2> SortedCells)
    {
        // Creates a placeholder cell for row rw and column col and appends it to SortedCells. The
        // list is not re-sorted, so callers that rely on order must add cells in order or sort
        // afterwards, for example with CompareCells. A null or empty cellRef is first generated
        // from the column and row, and that text serves both as the new Cell's reference and as
        // the object's cellRef. uCol is narrowed to ushort, so a col above 65535 wraps.
        XlsxWindows.CellObject2 CellObject;

        string cell_ref = null;
        Cell NewCell = new Cell();

        if (string.IsNullOrEmpty(cellRef))
        {
            // GenCellReference writes the generated reference back through ref. This is why the
            // later cellRef test sees the generated text and not the empty input.
            ChartsWindows.CellRef.GenCellReference((uint)col, (uint)rw, ref cellRef);
            cell_ref = cellRef;
        }
        else
        {
            cell_ref = cellRef;
        }

        NewCell.CellReference = string.Copy(cell_ref);   // Set reference
        CellObject = new XlsxWindows.CellObject2();             // Create Object

        CellObject.Element = NewCell;
        CellObject.ShapeType = XlsxWindows.XLSXSHAPETYPE.XLSXSHAPETYPE_CELLS;
        CellObject.uRow = (uint)rw;
        CellObject.uCol = (ushort)col;
        // dxfIndex -1 and empty 1 describe a cell without a value. UpdateMergeInfo reads the empty
        // flag when deciding whether a merged range still counts as all empty.
        CellObject.dxfIndex = -1;
        CellObject.empty = 1;

        if (!string.IsNullOrEmpty(cellRef))
        {
            CellObject.cellRef = string.Copy(cellRef);
        }
        else
        {
            CellObject.cellRef = null;
        }

        SortedCells.Add(CellObject);            // Store Copy of Cell Reference
    }

    // ---------------------------------------------------------
    //
    // Purpose:  This function gets the worksheet from current sheet number
    //
    // Inputs:   Xlsx       ->  Xlsx structure
    //           sheetIndex ->  Index of current workssheet
    //
    // Outputs:  Worksheet*
    //
    internal static DocumentFormat.OpenXml.Spreadsheet.Worksheet GetWorksheet(XlsxWindows.XlsxExporter xlsx, int sheetIndex)
    {
        // sheetIndex is 1-based. Unless showHiddenSheets is 1, it counts only sheets with no State
        // or with State Visible. Example with sheets A (visible), B (hidden) and C (visible),
        // hidden sheets not shown and sheetIndex 2: A raises the count to 2. B matches the number
        // but is hidden and does not raise it, and C ends the loop, so C's worksheet is returned.
        // Running out of siblings returns null.
        DocumentFormat.OpenXml.Spreadsheet.Sheets mySheets;
        DocumentFormat.OpenXml.Spreadsheet.Sheet mySheet;

        int index = 1;

        mySheets = xlsx.XlsxDoc.WorkbookPart.Workbook.Sheets;
        mySheet = mySheets.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Sheet>();
        if (mySheet != null)
        {
            // The loop keeps moving while the running number has not reached sheetIndex. It also
            // keeps moving while the number has been reached but the current sheet is Hidden or
            // VeryHidden and hidden sheets are not shown. Such a sheet is passed over without
            // being counted.
            while ((sheetIndex != index) || ((mySheet.State != null) && (mySheet.State != DocumentFormat.OpenXml.Spreadsheet.SheetStateValues.Visible) && (xlsx.showHiddenSheets == 0)))
            {
                if ((mySheet.State == null) || (mySheet.State == DocumentFormat.OpenXml.Spreadsheet.SheetStateValues.Visible) || (xlsx.showHiddenSheets == 1))
                {
                    ++index;
                }

                mySheet = (DocumentFormat.OpenXml.Spreadsheet.Sheet)mySheet.NextSibling();
                if (mySheet == null)
                    return null;
            }

            // The sheet's relationship id is resolved through the workbook part. The cast expects
            // a worksheet part and throws InvalidCastException for any other part type, such as a
            // chartsheet.
            return ((DocumentFormat.OpenXml.Packaging.WorksheetPart)xlsx.XlsxDoc.WorkbookPart.GetPartById(mySheet.Id)).Worksheet;
        }

        return null;
    }

    // ---------------------------------------------------------
    //
    // Purpose:  This function gets the total number of sheets
    //           to convert
    //
    // Parameters:
    //           xlsx  ->  Xlsx object with the opened document and
    //                     the option to show or hide hidden sheets
    //
    // Returns:   Total Sheets
    //
    //
    internal static int GetSheetCount(XlsxWindows.XlsxExporter xlsx)
    {
        // With showHiddenSheets nonzero, every child of Sheets is counted. Otherwise only sheets
        // with no State or with State Visible count, so Hidden and VeryHidden entries are left
        // out, and a missing or empty Sheets element gives 0. The count matches the numbering
        // GetWorksheet walks when showHiddenSheets is 0 or 1, so indexes 1 through the count are
        // the ones to request.
        DocumentFormat.OpenXml.Spreadsheet.Sheets mySheets;
        DocumentFormat.OpenXml.Spreadsheet.Sheet mySheet;
        int sheetCt = 0;

        if (xlsx.showHiddenSheets != 0)
        {
            // ChildElements.Count includes hidden sheets, so here the count and GetWorksheet's
            // numbering cover the whole list.
            sheetCt = xlsx.XlsxDoc.WorkbookPart.Workbook.Sheets.ChildElements.Count;
        }
        else
        {
            mySheets = xlsx.XlsxDoc.WorkbookPart.Workbook.Sheets;
            if (mySheets != null)
            {
                mySheet = mySheets.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Sheet>();
                if (mySheet != null)
                {
                    do
                    {
                        if ((mySheet.State == null) || (mySheet.State == DocumentFormat.OpenXml.Spreadsheet.SheetStateValues.Visible) || (xlsx.showHiddenSheets == 1))
                        {
                            sheetCt = sheetCt + 1;
                        }

                        mySheet = (DocumentFormat.OpenXml.Spreadsheet.Sheet)mySheet.NextSibling();
                    }
                    while (mySheet != null);
                }
            }
        }

        return sheetCt;
    }

    // ---------------------------------------------------------
    // Purpose:  Determines whether CellObject is merged or not in MySheet
    //
    // Inputs:   MySheet       - Sheet reference
    //           CellObject    - Cell Object to test
    //
    // Outputs:  1 if merged, 0 otherwise
    //
    internal static int IsCellMerged(XlsxWindows.MyWorksheet MySheet, XlsxWindows.CellObject2 CellObject)
    {
        // Scans mergedCells in order and returns 1 for the first range whose inclusive row and
        // column bounds contain the cell. It returns 0 when none does or when the list is null.
        // With range A1:B2, stored as rows 1-2 and columns 1-2, the cell at row 2, column 2
        // returns 1 and a cell in row 3 returns 0. The scan is linear in the number of ranges.
        int i;
        XlsxWindows.MyCellBounds Rng;
        if (MySheet.mergedCells != null)
        {
            i = 0;
            while (i < MySheet.mergedCells.Count)
            {
                Rng = MySheet.mergedCells[i].MergeCellsRef;

                uint rw = CellObject.uRow;
                if ((rw >= Rng.RowFirst) && (rw <= Rng.RowLast))
                {
                    uint col = CellObject.uCol;
                    if ((col >= Rng.ColFirst) && (col <= Rng.ColLast))
                    {
                        return 1;
                    }
                }

                ++i;
            }
        }
        return 0;
    }

    // ---------------------------------------------------------
    // Purpose:  Retrieves the anchor and relationship id of the object held by
    // an AlternateContent node of the given AlternateContentType
    //
    // Inputs:   altContent  - AlternateContent content node
    //           type        - AlternateContentType type
    //           embObj      - EmbeddedObject to receive the picture and position info
    //
    internal static void ReadObjectAnchor(DocumentFormat.OpenXml.AlternateContent altContent, XlsxWindows._AltContentType type, XlsxWindows.EmbeddedObject embObj)
    {
        // Fills embObj from the first Choice branch of the AlternateContent; the Fallback branch
        // is not read. For the OLE type, the anchor and relationship id come from the oleObject's
        // objectPr; for the OCX type, from the control's controlPr. Other types read no anchor.
        // Cell positions default to 1 and are overwritten only where marker text exists, and
        // offsets keep their earlier values when absent.
        if (altContent != null && embObj != null)
        {
            DocumentFormat.OpenXml.Spreadsheet.ObjectAnchor objAnchor;
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");

            // These defaults are 1-based first rows and columns, matching the +1 applied to the
            // zero-based marker values below.
            embObj.rwTo = 1;
            embObj.rwFrom = 1;
            embObj.colTo = 1;
            embObj.colFrom = 1;

            objAnchor = null;

            DocumentFormat.OpenXml.AlternateContentChoice cont = altContent.GetFirstChild<DocumentFormat.OpenXml.AlternateContentChoice>();
            if (cont != null)
            {
                if (type == XlsxWindows._AltContentType.ALTERNATE_CONTENT_TYPE_OLE)
                {
                    DocumentFormat.OpenXml.Spreadsheet.OleObject ole = cont.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.OleObject>();
                    if (ole != null && ole.EmbeddedObjectProperties != null)
                    {
                        objAnchor = ole.EmbeddedObjectProperties.ObjectAnchor;

                        if (ole.EmbeddedObjectProperties.Id != null && !string.IsNullOrEmpty(ole.EmbeddedObjectProperties.Id))
                        {
                            embObj.rId = string.Copy(ole.EmbeddedObjectProperties.Id);
                        }
                    }
                }
                else if (type == XlsxWindows._AltContentType.ALTERNATE_CONTENT_TYPE_OCX)
                {
                    DocumentFormat.OpenXml.Spreadsheet.Control ax = cont.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Control>();
                    if (ax != null && ax.ControlProperties != null)
                    {
                        objAnchor = ax.ControlProperties.ObjectAnchor;

                        if (ax.ControlProperties.Id != null && !string.IsNullOrEmpty(ax.ControlProperties.Id))
                        {
                            embObj.rId = string.Copy(ax.ControlProperties.Id);
                        }
                    }
                }

                if (objAnchor != null)
                {
                    /* From marker */
                    if (objAnchor.FromMarker != null)
                    {
                        if (objAnchor.FromMarker.ColumnId != null && !string.IsNullOrEmpty(objAnchor.FromMarker.ColumnId.Text))
                        {
                            // Marker column and row ids are zero-based in the file, so +1 converts
                            // them to the 1-based numbering used here; a from-column of 0 becomes
                            // 1. Text that is not a non-negative integer makes Convert.ToUInt32
                            // throw, which propagates to the caller.
                            embObj.colFrom = Convert.ToUInt32(objAnchor.FromMarker.ColumnId.Text, culture) + 1;
                        }

                        if (objAnchor.FromMarker.RowId != null && !string.IsNullOrEmpty(objAnchor.FromMarker.RowId.Text))
                        {
                            embObj.rwFrom = Convert.ToUInt32(objAnchor.FromMarker.RowId.Text, culture) + 1;
                        }

                        if (objAnchor.FromMarker.ColumnOffset != null && !string.IsNullOrEmpty(objAnchor.FromMarker.ColumnOffset.Text))
                        {
                            // Offsets are copied without any adjustment, in the marker's own
                            // units.
                            embObj.colFromOffset = Convert.ToUInt32(objAnchor.FromMarker.ColumnOffset.Text, culture);
                        }

                        if (objAnchor.FromMarker.RowOffset != null && !string.IsNullOrEmpty(objAnchor.FromMarker.RowOffset.Text))
                        {
                            embObj.rwFromOffset = Convert.ToUInt32(objAnchor.FromMarker.RowOffset.Text, culture);
                        }
                    }

                    /* To marker */
                    if (objAnchor.ToMarker != null)
                    {
                        if (objAnchor.ToMarker.ColumnId != null && !string.IsNullOrEmpty(objAnchor.ToMarker.ColumnId.Text))
                        {
                            embObj.colTo = Convert.ToUInt32(objAnchor.ToMarker.ColumnId.Text, culture) + 1;
                        }

                        if (objAnchor.ToMarker.RowId != null && !string.IsNullOrEmpty(objAnchor.ToMarker.RowId.Text))
                        {
                            embObj.rwTo = Convert.ToUInt32(objAnchor.ToMarker.RowId.Text, culture) + 1;
                        }

                        if (objAnchor.ToMarker.ColumnOffset != null && !string.IsNullOrEmpty(objAnchor.ToMarker.ColumnOffset.Text))
                        {
                            embObj.colToOffset = Convert.ToUInt32(objAnchor.ToMarker.ColumnOffset.Text, culture);
                        }

                        if (objAnchor.ToMarker.RowOffset != null && !string.IsNullOrEmpty(objAnchor.ToMarker.RowOffset.Text))
                        {
                            embObj.rwToOffset = Convert.ToUInt32(objAnchor.ToMarker.RowOffset.Text, culture);
                        }
                    }
                }
            }
        }
    }

    // ---------------------------------------------------------
    // Purpose:  This function returns cell row index
    //
    //
    // Inputs:   CellReference  ->  Excel Cell Reference (e.g. B10, AA100...)
    //
    // Outputs:  Row index (e.g. B10 -> 10), 0 for a column-only reference
    //
    internal static uint GetRowIndex(string CellReference)
    {
        // Skips the leading non-digit characters and parses everything from the first digit onward
        // as the row. A null or empty string gives 0, and so does a reference with no digit at
        // all, such as a whole-column "B". Dollar signs are skipped along with the letters, so
        // "$B$10" gives 10. Whatever follows the first digit must be digits only: Convert.ToUInt32
        // throws FormatException on text like "B10x", and OverflowException beyond the uint range.
        if (string.IsNullOrEmpty(CellReference))
        {
            return 0;
        }

        int index = 0;
        int isDigit = 0;
        uint row;
        System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");

        row = 0;

        // Each char is narrowed to its low byte through sbyte before the digit test. Only ASCII
        // characters keep their identity through this cast.
        char current = (char)(sbyte)CellReference[0];
        isDigit = int.TryParse(Convert.ToString(current, culture), out isDigit) ? 1 : 0;

        /* Skip the column letters */
        while (isDigit == 0)
        {
            ++index;
            if (index >= CellReference.Length)
                break;

            current = (char)(sbyte)CellReference[index];
            isDigit = int.TryParse(Convert.ToString(current, culture), out isDigit) ? 1 : 0;
        }

        /* A column-only reference has no row */
        if (isDigit != 0)
        {
            // Substring(index) starts at the first digit, so the column letters are excluded:
            // "AA100" yields "100".
            row = Convert.ToUInt32(CellReference.Substring(index), culture);
        }

        return row;
    }

    // ---------------------------------------------------------
    // Purpose:  This function returns cell column index
    //
    //
    // Inputs:   CellReference  ->  Excel Cell Reference (e.g. B10, AA100...)
    //
    // Outputs:  Column index (e.g. B10 -> 2)
    //
    internal static ushort GetColumnIndex(string CellReference)
    {
        // Converts the letters before the first digit into a 1-based base-26 column number, with A
        // as 1 and Z as 26. Null or empty text gives 0, and so does a reference that begins with a
        // digit. Example "AB12": the letters are "AB"; B contributes 2 * 26^0 and A contributes 1
        // * 26^1, so the result is 28. A reference made only of letters uses the whole string.
        if (string.IsNullOrEmpty(CellReference))
        {
            return 0;
        }

        sbyte cValue;
        int i;
        int index;
        ushort ival;
        string alpha;
        ushort col = 0;

        //Parsing
        if (CellReference.Contains("$"))
        {
            // Removes every '$', one at a time, so absolute and mixed references parse like
            // relative ones; "$AB$12" also gives 28. Only the local parameter is reassigned, so
            // the caller's string is unchanged.
            do
            {
                int temp = CellReference.IndexOf("$");
                CellReference = CellReference.Remove(temp, 1);
            }
            while (CellReference.Contains("$"));
        }

        index = 0;
        // Uses the same low-byte narrowing as GetRowIndex. The scan stops at the first character
        // that char.IsDigit accepts, or at the end of the text.
        cValue = (sbyte)CellReference[0];
        if (!char.IsDigit((char)cValue))
        {
            /* Skip to the first digit */
            do
            {
                ++index;
                if (index >= CellReference.Length)
                    break;

                cValue = (sbyte)CellReference[index];
            }
            while (!char.IsDigit((char)cValue));
        }

        alpha = CellReference.Substring(0, index);
        ival = 0;
        i = 0;

        if (0 < alpha.Length)
        {
            do
            {
                // Letters are read from the rightmost one, so i is the power of 26 for the current
                // letter.
                cValue = (sbyte)(alpha[alpha.Length - i - 1]);
                // The second test accepts uppercase letters. Adding 0xBF wraps 'A' (65) to 0 and
                // 'Z' (90) to 25 in a byte, while every other value lands above 25. Lowercase
                // letters pass the first test, so "ab" gives the same result as "AB".
                if (((cValue >= (sbyte)'a') && (cValue <= (sbyte)'z')) || ((byte)(cValue + 0xbfu) <= 25u))
                {
                    ushort vtemp;

                    if (cValue >= (sbyte)'a')
                        vtemp = (ushort)((ushort)(cValue) - ((sbyte)'a' - 1));
                    else
                        vtemp = (ushort)((ushort)(cValue) - ((sbyte)'A' - 1));
                    ival = (ushort)vtemp;
                }
                // Each letter adds ival * 26^i, truncated to 16 bits, and the sum is stored as a
                // ushort, so very large columns wrap. For "ZZ" the result is 26 + 26 * 26 = 702.
                col = (ushort)((((uint)(System.Math.Pow(26.0, (double)i) * (uint)ival)) & 0xFFFF) + col);
                ++i;
            }
            while (i < alpha.Length);
        }

        return col;
    }

    // ---------------------------------------------------------
    // Purpose:  This function returns the start and end boundaries. (e.g. "A1:E15" where "A1" is start and "E15" end boundaries)
    //
    // Inputs:   ReferenceRange -  string containing boundaries from Excel Document
    //
    // Outputs:  First and last row and column of the range
    //
    internal static XlsxWindows.MyCellBounds GetCellBounds(string ReferenceRange)
    {
        // Splits a range at its first colon and parses each end with GetRowIndex and
        // GetColumnIndex. "A1:E15" gives rows 1-15 and columns 1-5. A single cell such as "C3" has
        // a null end, which parses to 0, so the last row and column fall back to the first. An end
        // value is used only if it is larger than the start, so "A5:C2" becomes rows 5-5 and
        // columns 1-3. ReferenceRange must not be null, since Contains is called on it directly.
        XlsxWindows.MyCellBounds Bounds;
        string endCell = null;    // End Cell Struct

        Bounds = new XlsxWindows.MyCellBounds();

        string startCell;
        uint colFirst, rowFirst;
        if (ReferenceRange.Contains(":"))
        {
            int i = ReferenceRange.IndexOf(":");
            startCell = ReferenceRange.Substring(0, i);
            endCell = ReferenceRange.Substring(i + 1);
        }
        else
        {
            startCell = ReferenceRange;
        }

        Bounds.RowFirst = GetRowIndex(startCell);
        Bounds.ColFirst = GetColumnIndex(startCell);

        uint endRow = GetRowIndex(endCell);
        rowFirst = Bounds.RowFirst;
        uint rowLast;
        if (endRow > rowFirst)
        {
            rowLast = GetRowIndex(endCell);
        }
        else
        {
            rowLast = rowFirst;
        }

        Bounds.RowLast = rowLast;

        ushort endCol = GetColumnIndex(endCell);
        colFirst = Bounds.ColFirst;
        uint colLast;
        if (endCol > colFirst)
        {
            colLast = GetColumnIndex(endCell);
        }
        else
        {
            colLast = colFirst;
        }

        Bounds.ColLast = colLast;

        return Bounds;
    }

    // ---------------------------------------------------------
    // Purpose:  Compares two excel cells row and column indexes
    //
    internal static int CompareCells(XlsxWindows.CellObject2 Obj1, XlsxWindows.CellObject2 Obj2)
    {
        // Orders cells row first, then column, returning -1, 0 or 1 as Obj1 comes before, at or
        // after Obj2, which fits the Comparison contract of List.Sort. Row 2 column 5 sorts before
        // row 3 column 1. Cells with equal row and column compare as 0, and since List.Sort is
        // unstable, their relative order after sorting is not defined.
        uint w2;
        if (Obj1.uRow > (w2 = Obj2.uRow))
        {
            return 1;
        }
        else if (Obj1.uRow == w2 && Obj1.uCol > Obj2.uCol)
        {
            return 1;
        }
        else if (Obj1.uRow < w2)
        {
            return -1;
        }
        else if (Obj1.uRow == w2 && Obj1.uCol < Obj2.uCol)
        {
            return -1;
        }
        else
            return 0;
    }

    // ---------------------------------------------------------
    // Purpose:  Gets all merged cells and adds them to MySheet->mergedCells
    //
    // Inputs:   Xlsx    - Xlsx object
    //           MySheet - Destination MYWORKSHEET
    //
    internal static void ReadMergedCells(XlsxWindows.XlsxExporter Xlsx, XlsxWindows.MyWorksheet MySheet)
    {

        // Appends one MyMergedCell per mergeCell child, in document order. Nothing is cleared
        // first, so calling it twice on a sheet adds every range again. MySheet.mergedCells must
        // already be a list. A worksheet without a mergeCells element adds nothing.
        MergeCell mergeCell;
        XlsxWindows.MyMergedCell myMerge;

        MergeCells MergedCells = MySheet.worksheet.GetFirstChild<MergeCells>();
        if (MergedCells != null)
        {
            mergeCell = MergedCells.GetFirstChild<MergeCell>();
            if (mergeCell != null)
            {
                do
                {
                    myMerge = new XlsxWindows.MyMergedCell();
                    // The ref text, for example "A1:C3", is parsed by GetCellBounds into 1-based
                    // inclusive bounds.
                    myMerge.MergeCellsRef = GetCellBounds(mergeCell.Reference);
                    MySheet.mergedCells.Add(myMerge);
                    mergeCell = (MergeCell)mergeCell.NextSibling();
                }
                while (mergeCell != null);
            }
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Determines if cell qualifies to be labeled an empty cell
    //
    // Inputs:   cell    - Cell instance
    //
    // Outputs:  bEmpty = TRUE if empty, FALSE otherwise
    //
    //        *Note" Even when there is no formulas but only
    //               a blank "=" sign, this still returns nonempty cell.
    //               Thus, that cell will be converted as a blank.
    //
    internal static byte IsCellEmpty(Cell cell)
    {
        // Returns 1 only when both the cached value and any inline string are missing or have
        // empty text; whitespace counts as content. CellFormula and DataType are not consulted. So
        // a cell with a formula but no cached value counts as empty, while a shared-string cell
        // counts as non-empty, because its index is stored in CellValue.
        byte bEmpty;
        if ((cell.CellValue == null || (cell.CellValue.InnerText == null) || (cell.CellValue.InnerText == "")) && ((cell.InlineString == null) || (cell.InlineString.InnerText == null) || (cell.InlineString.InnerText == "")))
        {
            bEmpty = 1;
        }
        else
        {
            bEmpty = 0;
        }

        return bEmpty;
    }

    // ---------------------------------------------------------
    // Purpose:  Checks to see if the style index has the format of:
    //           1) No Borders, etc.
    //           2) No backgrounds
    //
    internal static byte IsStyleBlank(XlsxWindows.XlsxExporter Xlsx, int nStyle)
    {
        // Returns 1 when the style at nStyle draws nothing: no border side with a style other than
        // None, and no fill that shows. A negative index means no style and counts as blank. The
        // border and fill tests run only when the format names them and its apply flag is absent
        // or true, so a format with applyBorder="0" is judged blank even if its border has lines.
        // nStyle, BorderId and FillId must be in range, since ChildElements indexing throws
        // ArgumentOutOfRangeException otherwise.
        DocumentFormat.OpenXml.Spreadsheet.Border Border;
        DocumentFormat.OpenXml.Spreadsheet.Fill Fill;

        if (nStyle < 0)
        {
            return 1;
        }

        DocumentFormat.OpenXml.Spreadsheet.CellFormat cellFormat = (DocumentFormat.OpenXml.Spreadsheet.CellFormat)Xlsx.XlsxDoc.WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.ChildElements[nStyle];
        if (cellFormat == null)
        {
            return 1;
        }

        if (cellFormat.BorderId != null)
        {
            if (cellFormat.ApplyBorder == null || cellFormat.ApplyBorder)
            {
                Border = (DocumentFormat.OpenXml.Spreadsheet.Border)Xlsx.XlsxDoc.WorkbookPart.WorkbookStylesPart.Stylesheet.Borders.ChildElements[(int)(uint)cellFormat.BorderId];
                if (Border.TopBorder != null)
                {
                    if (Border.TopBorder.Style != null && Border.TopBorder.Style != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                    {
                        return 0;
                    }
                }

                if (Border.LeftBorder != null)
                {
                    if (Border.LeftBorder.Style != null && Border.LeftBorder.Style != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                    {
                        return 0;
                    }
                }

                if (Border.RightBorder != null)
                {
                    if (Border.RightBorder.Style != null && Border.RightBorder.Style != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                    {
                        return 0;
                    }
                }

                if (Border.BottomBorder != null)
                {
                    if (Border.BottomBorder.Style != null && Border.BottomBorder.Style != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                    {
                        return 0;
                    }
                }
            }
        }

        if (cellFormat.FillId != null)
        {
            if (cellFormat.ApplyFill == null || cellFormat.ApplyFill)
            {
                Fill = (DocumentFormat.OpenXml.Spreadsheet.Fill)Xlsx.XlsxDoc.WorkbookPart.WorkbookStylesPart.Stylesheet.Fills.ChildElements[(int)(uint)cellFormat.FillId];
                /* Check fill */
                if (Fill.GradientFill != null)
                {
                    return 0;
                }

                // A pattern fill counts as visible when its type is set to anything other than
                // None. It also counts, with no type set, whenever a foreground or background
                // color element is present. A gradient fill always counts as visible.
                if (Fill.PatternFill != null)
                {
                    if (Fill.PatternFill.PatternType != null && Fill.PatternFill.PatternType != DocumentFormat.OpenXml.Spreadsheet.PatternValues.None)
                    {
                        return 0;
                    }

                    if (Fill.PatternFill.ForegroundColor != null || Fill.PatternFill.BackgroundColor != null)
                    {
                        return 0;
                    }
                }
            }
        }

        return 1;
    }

    // ---------------------------------------------------------
    // Purpose:  Checks to see if the cell has the format of:
    //           1) No Borders, etc.
    //           2) No backgrounds
    //
    internal static byte IsCellBlank(XlsxWindows.XlsxExporter xlsx, XlsxWindows.MyWorksheet worksheet, Cell cell)
    {
        // A cell with content is never blank. An empty cell is blank unless its format has a
        // visible border side or fill; the format is taken from the cell's StyleIndex entry or,
        // failing that, from the sheet's defaultCellXf. The border and fill tests are the same as
        // in IsStyleBlank. A null format counts as blank.
        DocumentFormat.OpenXml.Spreadsheet.Border Border;
        DocumentFormat.OpenXml.Spreadsheet.Fill Fill;

        if (IsCellEmpty(cell) == 0)
        {
            return 0;
        }

        DocumentFormat.OpenXml.Spreadsheet.CellFormat cellFormat = GetCellFormat(xlsx, worksheet, cell);
        if (cellFormat == null)
        {
            return 1;
        }

        /* Check borders */
        if (cellFormat.BorderId != null)
        {
            if (cellFormat.ApplyBorder == null || cellFormat.ApplyBorder)
            {
                Border = (DocumentFormat.OpenXml.Spreadsheet.Border)xlsx.XlsxDoc.WorkbookPart.WorkbookStylesPart.Stylesheet.Borders.ChildElements[(int)(uint)cellFormat.BorderId];
                if (Border.TopBorder != null)
                {
                    if (Border.TopBorder.Style != null && Border.TopBorder.Style != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                    {
                        return 0;
                    }
                }

                if (Border.LeftBorder != null)
                {
                    if (Border.LeftBorder.Style != null && Border.LeftBorder.Style != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                    {
                        return 0;
                    }
                }

                if (Border.RightBorder != null)
                {
                    if (Border.RightBorder.Style != null && Border.RightBorder.Style != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                    {
                        return 0;
                    }
                }

                if (Border.BottomBorder != null)
                {
                    if (Border.BottomBorder.Style != null && Border.BottomBorder.Style != DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None)
                    {
                        return 0;
                    }
                }
            }
        }

        if (cellFormat.FillId != null)
        {
            if (cellFormat.ApplyFill == null || cellFormat.ApplyFill)
            {
                Fill = (DocumentFormat.OpenXml.Spreadsheet.Fill)xlsx.XlsxDoc.WorkbookPart.WorkbookStylesPart.Stylesheet.Fills.ChildElements[(int)(uint)cellFormat.FillId];
                /* Check fill */
                if (Fill.GradientFill != null)
                {
                    return 0;
                }

                if (Fill.PatternFill != null)
                {
                    if (Fill.PatternFill.PatternType != null && Fill.PatternFill.PatternType != DocumentFormat.OpenXml.Spreadsheet.PatternValues.None)
                    {
                        return 0;
                    }

                    if (Fill.PatternFill.ForegroundColor != null || Fill.PatternFill.BackgroundColor != null)
                    {
                        return 0;
                    }
                }
            }
        }

        return 1;
    }

    // ---------------------------------------------------------
    // Purpose:  Checks to see if CellObject* is merged and sets some information if needed.
    //
    // Inputs:   MySheet     - Sheet to check
    //           CellObject  - Cell Object of interest
    //
    internal static void UpdateMergeInfo(XlsxWindows.MyWorksheet mySheet, XlsxWindows.CellObject2 cellObject)
    {
        // Links a cell object to the first merged range that contains it, or sets mergeIndex -1
        // and merged 0 when none does. For a cell in the range's last column or last row, its
        // style index (-1 when it has none) is recorded as the right or bottom style; a corner
        // cell sets both. While the range is marked all-empty, the top-left cell takes the full
        // range size from the sheet grid, and a non-empty member clears the mark. In every matched
        // case, mergeIndex is the range's position and MyMergeCell receives myCell.
        XlsxWindows.MyMergedCell myCell = default(XlsxWindows.MyMergedCell);
        XlsxWindows.MyCellBounds RefBounds;
        XlsxWindows.MyCellBounds rBounds;
        XlsxWindows.MyCellBounds r2Bounds;
        uint rw;
        int nStyleIndex;
        int j = 0;
        bool found = false;

        while (j < mySheet.mergedCells.Count)
        {
            RefBounds = mySheet.mergedCells[j].MergeCellsRef;

            uint cRow = cellObject.uRow;
            if ((cRow >= RefBounds.RowFirst) && (cRow <= RefBounds.RowLast))
            {
                uint cCol = cellObject.uCol;
                if ((cCol >= RefBounds.ColFirst) && (cCol <= RefBounds.ColLast))
                {
                    myCell = mySheet.mergedCells[j];
                    found = true;
                    break;
                }
            }

            ++j;
        }

        if (!found)
        {
            cellObject.mergeIndex = -1;
            cellObject.merged = 0;
            return;
        }

        /* Check Right Border column */
        if (cellObject.uCol == myCell.MergeCellsRef.ColLast)
        {
            // For a range B2:D5, this branch applies to the cells D2 through D5. The cast requires
            // Element to be a Cell.
            if (((DocumentFormat.OpenXml.Spreadsheet.Cell)cellObject.Element).StyleIndex != null)
            {
                nStyleIndex = (int)(uint)((DocumentFormat.OpenXml.Spreadsheet.Cell)cellObject.Element).StyleIndex;
            }
            else
            {
                nStyleIndex = -1;
            }

            myCell.nRightStyleIndex = nStyleIndex;
        }

        /* Check Bottom Border row */
        if (cellObject.uRow == myCell.MergeCellsRef.RowLast)
        {
            if (((DocumentFormat.OpenXml.Spreadsheet.Cell)cellObject.Element).StyleIndex != null)
            {
                nStyleIndex = (int)(uint)((DocumentFormat.OpenXml.Spreadsheet.Cell)cellObject.Element).StyleIndex;
            }
            else
            {
                nStyleIndex = -1;
            }

            myCell.nBottomStyleIndex = nStyleIndex;
        }

        /* If merged cell is empty (no contents in it) add the behavior of a cell not a merged cell
           even though an empty cell can be merged)
         * -Example Usage: User select many many empty cells that are merged, then un-merge them. */
        if (myCell.bAllEmpty == 1)
        {
            // Only the top-left cell of an all-empty range takes the size of the whole range. For
            // B2:D5 that is B2: its fHeight becomes the grid height of rows 2 through 5, and its
            // fWidth the width of columns 2 through 4.
            rBounds = myCell.MergeCellsRef;
            rw = rBounds.RowFirst;
            if (cellObject.uRow == rw && cellObject.uCol == rBounds.ColFirst)
            {
                cellObject.fHeight = (float)mySheet.grid.GetHeightFromTo(rw, rBounds.RowLast);

                r2Bounds = myCell.MergeCellsRef;
                cellObject.fWidth = (float)mySheet.grid.GetWidthFromTo(r2Bounds.ColFirst, r2Bounds.ColLast);
            }

            /* Flag for marking merged portion as empty (nonempty merged cell) */
            if (cellObject.empty == 0)
            {
                // A non-empty member clears bAllEmpty on myCell before myCell is stored on the
                // cell object.
                myCell.bAllEmpty = 0;
            }

            cellObject.mergeIndex = j;
            cellObject.merged = 1;
            cellObject.MyMergeCell = myCell;
        }
        else
        {
            cellObject.mergeIndex = j;
            cellObject.merged = 1;
            cellObject.MyMergeCell = myCell;
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Extends the width of a cell over the following empty cells
    //           that are aligned as centered across the selection, so that the
    //           string can span the chain of cells.
    //
    // Inputs:   xlsx        - Xlsx object
    //           mySheet     - Sheet to check
    //           cellObject  - Cell Object of interest
    //
    internal static void ExtendCenterAcrossWidth(XlsxWindows.XlsxExporter xlsx, XlsxWindows.MyWorksheet mySheet, XlsxWindows.CellObject2 cellObject)
    {

        // Walks the cell's following siblings in the row element, adding each sibling's grid
        // column width to fWidth while that sibling is empty and its format aligns horizontally as
        // CenterContinuous. The first sibling that fails either test ends the walk and is not
        // added. Example: text in A1, empty center-continuous B1 and C1, and a value in D1 widen
        // A1 by the widths of columns B and C. The format lookup must not yield null, since
        // Alignment is read from it directly.
        float width;
        DocumentFormat.OpenXml.Spreadsheet.Cell cell = (Cell)cellObject.Element;
        uint colIdx;
        DocumentFormat.OpenXml.Spreadsheet.CellFormat cellFormat;

        cell = cell.NextSibling<Cell>();
        if (cell != null)
        {
            do
            {
                cellFormat = GetCellFormat(xlsx, mySheet, cell);
                /* Stop at a non-empty cell or one not centered across the selection */
                if (IsCellEmpty(cell) == 0 || cellFormat.Alignment == null
                      || cellFormat.Alignment.Horizontal == null
                      || ((DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues)cellFormat.Alignment.Horizontal)
                                          != DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.CenterContinuous)
                {
                    break;
                }

                // The width comes from the sibling's own reference, not from a running counter.
                // Gaps between cell elements therefore never shift which column's width is added.
                colIdx = GetColumnIndex(cell.CellReference);
                width = (float)mySheet.grid.GetColWidth(colIdx);
                cellObject.fWidth += width;
                cell = cell.NextSibling<Cell>();
            }
            while (cell != null);
        }
    }

    // ---------------------------------------------------------
    //
    // Purpose:  This function gets the CellFormat from the cell
    //
    // Inputs:   Xlsx        -> Xlsx object
    //           MySheet     -> Current Sheet
    //           TempCell    -> Current cell
    //
    // Outputs:  CellFormat    -> CellFormat which will assign the style of the cell
    //
    internal static DocumentFormat.OpenXml.Spreadsheet.CellFormat GetCellFormat(XlsxWindows.XlsxExporter Xlsx, XlsxWindows.MyWorksheet MySheet, DocumentFormat.OpenXml.Spreadsheet.Cell TempCell)
    {
        // Indexes CellFormats directly with the cell's StyleIndex, with no range check, so an
        // index past the list throws ArgumentOutOfRangeException. A cell without a StyleIndex gets
        // the sheet's defaultCellXf.
        DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheet = Xlsx.XlsxDoc.WorkbookPart.WorkbookStylesPart.Stylesheet;
        if (TempCell.StyleIndex != null)
        {
            return (DocumentFormat.OpenXml.Spreadsheet.CellFormat)stylesheet.CellFormats.ChildElements[(int)(uint)TempCell.StyleIndex];
        }

        return MySheet.defaultCellXf;
    }

    // ---------------------------------------------------------
    //
    // Purpose:  This function gets the CellFormat from a style index
    //
    // Inputs:   Xlsx        -> Xlsx object
    //           sheet       -> Current Sheet
    //           styleIndex  -> Style index
    //
    // Outputs:  CellFormat    -> CellFormat which will assign the style of the cell
    //
    internal static DocumentFormat.OpenXml.Spreadsheet.CellFormat GetCellFormat(XlsxWindows.XlsxExporter xlsx, XlsxWindows.MyWorksheet sheet, int styleIndex)
    {
        // Unlike the Cell overload, this checks the index against the CellFormats count attribute,
        // not the number of child elements. -1, or any value out of that range, returns the
        // sheet's defaultCellXf. With a count of 5, index 4 is looked up and index 5 falls back.
        DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheet = xlsx.XlsxDoc.WorkbookPart.WorkbookStylesPart.Stylesheet;
        if (styleIndex > -1 && styleIndex < (int)(uint)stylesheet.CellFormats.Count)
        {
            return (DocumentFormat.OpenXml.Spreadsheet.CellFormat)stylesheet.CellFormats.ChildElements[styleIndex];
        }
        else
            return sheet.defaultCellXf;
    }

    // ---------------------------------------------------------
    //
    // Purpose:  This function gets the indent inserted from the alignment formatting of the cellFormat
    //
    // Inputs:   Xlsx        -> Xlsx object
    //           CellXf      -> Cellformat of the cell
    //
    // Outputs:  indent   -> value indicating the indent
    //
    internal static uint GetIndent(XlsxWindows.XlsxExporter Xlsx, DocumentFormat.OpenXml.Spreadsheet.CellFormat CellXf)
    {
        // Returns the alignment indent only when ApplyAlignment is present and true. A format that
        // omits applyAlignment returns 0 even when its alignment has an indent, and a missing
        // Alignment or Indent also gives 0.
        if (CellXf.ApplyAlignment != null && CellXf.ApplyAlignment == true)
        {
            DocumentFormat.OpenXml.UInt32Value indent;
            if (CellXf.Alignment != null && CellXf.Alignment.Indent != null)
                indent = CellXf.Alignment.Indent;
            else
                indent = 0u;

            return (uint)indent;
        }

        return 0;
    }

    // ---------------------------------------------------------
    //
    // Purpose:  This function gets the Indicator to wrap text from the alignment formatting of the cellFormat
    //
    // Inputs:   Xlsx        -> Xlsx object
    //           CellXf      -> Cellformat of the cell
    //
    // Outputs:  indent   -> if wrap is enabled
    //
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetWrapText(XlsxWindows.XlsxExporter Xlsx, DocumentFormat.OpenXml.Spreadsheet.CellFormat CellXf)
    {
        // Returns true only when ApplyAlignment is present and true and the alignment's WrapText
        // is present and true. So an alignment with wrapText set but no applyAlignment attribute
        // reads as false. The U1 marshaling hands the bool to native callers as one byte.
        if (CellXf.ApplyAlignment != null && CellXf.ApplyAlignment == true)
        {
            int v1;
            if ((CellXf.Alignment != null) && (CellXf.Alignment.WrapText != null) && CellXf.Alignment.WrapText.Value)
                v1 = 1;
            else
                v1 = 0;

            return (byte)(v1) != 0;
        }
        else
            return false;
    }

    // ---------------------------------------------------------
    // Purpose:  Adds the days of the previous month to the day and steps
    //           the month (and the year) back by one
    //
    internal static unsafe void BorrowMonth(int* nYear, int* nMonth, int* nDay)
    {
        // Adds the length of the month before *nMonth to *nDay and steps back one month, as when
        // borrowing during date subtraction. Months 1, 2, 4, 6, 8, 9 and 11 follow 31-day months,
        // month 3 follows February, and the rest follow 30-day months. Example: year 2023, month
        // 1, day 10 becomes year 2022, month 12, day 41. All three pointers must be valid.
        switch (*nMonth)
        {
            case 1:
            case 8:
            case 2:
            case 4:
            case 6:
            case 9:
            case 11:
                *nDay = *nDay + 31;

                break;

            case 3:
                // February gets 29 days whenever the year divides evenly by 4, and 28 days
                // otherwise.
                if ((*nYear % 4) == 0)
                {
                    *nDay = *nDay + 29;
                }
                else
                {
                    *nDay = *nDay + 28;
                }
                break;

            default:
                *nDay = *nDay + 30;

                break;
        }

        switch (*nMonth)
        {
            // January wraps to month 12 of the previous year, and any other month simply
            // decrements. Month values outside 1..12 are not checked: month 0 gains 30 days and
            // becomes -1.
            case 1:
                *nYear = (*nYear) + -1;
                *nMonth = *nMonth + 11;
                break;

            default:
                *nMonth = (*nMonth) - 1;
                break;
        }
    }

    // ---------------------------------------------------------
    //
    // Purpose:  This function generates the base font associated with the cell
    //
    // Inputs:   Xlsx        -> Xlsx object
    //           MySheet     -> Current Sheet
    //           CellObject  -> Current Cell object
    //
    // Outputs:  CloneFont    -> Font for which the cell would be a base to
    //
    //
    internal static DocumentFormat.OpenXml.Spreadsheet.Font GetCellFont(XlsxWindows.XlsxExporter Xlsx, XlsxWindows.MyWorksheet MySheet, XlsxWindows.CellObject2 CellObject)
    {
        // Builds a standalone Font for the cell from its format's FontId, filling a missing size
        // or name from font 0 of the stylesheet. Only clones are modified, so the stylesheet's own
        // elements stay as they are, and the result is cloned once more on return. A format
        // without a FontId returns a deep copy of the first font. Example: a font entry holding
        // only a bold element comes back bold, with font 0's size and name.
        DocumentFormat.OpenXml.Spreadsheet.Font CloneFont;
        DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheet = Xlsx.XlsxDoc.WorkbookPart.WorkbookStylesPart.Stylesheet;
        DocumentFormat.OpenXml.Spreadsheet.Font Font;
        DocumentFormat.OpenXml.Spreadsheet.Font DefaultFont;
        DocumentFormat.OpenXml.Spreadsheet.CellFormat cellFormat = GetCellFormat(Xlsx, MySheet, (DocumentFormat.OpenXml.Spreadsheet.Cell)CellObject.Element);

        if (cellFormat.FontId != null)
        {
            // A deep clone is taken before missing parts are filled in. This keeps the shared font
            // element in the stylesheet untouched and detached from the returned tree.
            CloneFont = (DocumentFormat.OpenXml.Spreadsheet.Font)stylesheet.Fonts.ChildElements[(int)(uint)cellFormat.FontId].CloneNode(true);

            if (CloneFont.FontSize == null)
            {
                DefaultFont = (DocumentFormat.OpenXml.Spreadsheet.Font)stylesheet.Fonts.ChildElements[0].CloneNode(true);
                if (DefaultFont.FontSize != null)
                {
                    CloneFont.FontSize = (DocumentFormat.OpenXml.Spreadsheet.FontSize)DefaultFont.FontSize.CloneNode(true);
                }
            }

            if (CloneFont.FontName == null)
            {
                Font = (DocumentFormat.OpenXml.Spreadsheet.Font)stylesheet.Fonts.ChildElements[0].CloneNode(true);
                if (Font.FontName != null)
                {
                    CloneFont.FontName = (DocumentFormat.OpenXml.Spreadsheet.FontName)Font.FontName.CloneNode(true);
                }
            }

            return (DocumentFormat.OpenXml.Spreadsheet.Font)CloneFont.CloneNode(true);
        }

        // Fonts.FirstChild is the same element that ChildElements[0] refers to above.
        Font = (DocumentFormat.OpenXml.Spreadsheet.Font)stylesheet.Fonts.FirstChild.CloneNode(true);
        return (DocumentFormat.OpenXml.Spreadsheet.Font)Font.CloneNode(true);
    }

    // ---------------------------------------------------------
    // Purpose:  Converts a managed string to unmanaged
    //
    // Inputs:   pwszDest   - Destination
    //           nDstLen    - Destination Size
    //           StrSource  - String to convert
    //
    internal static unsafe void CopyToWideBuffer(
            char* pwszDest,
            int nDstLen,
            string StrSource
    )
    {
        // Copies a managed string into pwszDest through a temporary null-terminated UTF-16 block,
        // which is freed right after CopyNativeStringSecure returns. A null or empty source leaves
        // the destination as it was. Unlike CopyToNativeString, this does not test the destination
        // pointer, so a null pwszDest reaches the copy routine.
        if ((!string.IsNullOrEmpty(StrSource)))
        {
            IntPtr _ptrString;
            char* pszSrc;

            _ptrString = Marshal.StringToHGlobalUni(StrSource);
            pszSrc = (char*)_ptrString.ToPointer();

            CopyNativeStringSecure(pwszDest, (uint)(nDstLen), pszSrc);

            IntPtr p = new IntPtr((void*)pszSrc);

            Marshal.FreeHGlobal(p);
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Converts a managed string to unmanaged
    //
    // Inputs:   pszDest    - Destination
    //           nDstLen    - Destination Size
    //           StrSource  - String to convert
    //
    internal static unsafe void CopyToNativeBuffer(
            char* pszDest,
            int nDstLen,
            string StrSource
    )
    {
        // Works exactly like CopyToWideBuffer: the same temporary HGlobal copy, the same
        // CopyNativeStringSecure call with nDstLen as the size, and the same skip for a null or
        // empty source. The uint cast turns a negative nDstLen into a very large size.
        if ((!string.IsNullOrEmpty(StrSource)))
        {
            IntPtr _ptrString;
            char* pszSrc;

            _ptrString = Marshal.StringToHGlobalUni(StrSource);
            pszSrc = (char*)_ptrString.ToPointer();

            CopyNativeStringSecure(pszDest, (uint)(nDstLen), pszSrc);

            IntPtr p = new IntPtr((void*)pszSrc);

            Marshal.FreeHGlobal(p);
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Convert DrawingMLType to Microsoft's Color Type
    //
    // Inputs:   Xlsx     - Xlsx * to reference
    //           ClrType  - ColorType*
    //
    // Outputs:  Microsoft Color
    //
    internal static uint GetColorTypeColor(XlsxWindows.XlsxExporter Xlsx, DocumentFormat.OpenXml.Drawing.ColorType ClrType)
    {
        // Resolves a DrawingML color from the first form present, in this order: HSL, preset, hex
        // RGB, percentage RGB, scheme (through GetSchemeColor with the Xlsx context), then system.
        // The HSL path uses HslaToRgb with alpha 1, so the top byte is 0xFF. With nothing set, it
        // returns the current worksheet's back color, so mySheets must exist and nCurrWorksheet
        // must index it.
        uint rgb;

        if (ClrType.HslColor != null)
        {
            double satValue;
            double luminiocityValue = DocumentFormat.OpenXml.Int32Value.ToInt32(ClrType.HslColor.LumValue) / 100000.0;
            satValue = DocumentFormat.OpenXml.Int32Value.ToInt32(ClrType.HslColor.SatValue) / 100000.0;

            return HslaToRgb(DocumentFormat.OpenXml.Int32Value.ToInt32(ClrType.HslColor.HueValue) / 21600000.0,
                               satValue,
                               luminiocityValue, 1);
        }
        else if (ClrType.PresetColor != null)
        {
            return GetPresetColor(ClrType.PresetColor);
        }
        else if (ClrType.RgbColorModelHex != null)
        {
            // The hex value is packed as in the other readers: "336699" becomes 0xFF996633.
            rgb = (uint)Int32.Parse(ClrType.RgbColorModelHex.Val, System.Globalization.NumberStyles.AllowHexSpecifier);

            return (uint)(byte)(rgb >> 8) << 8 | ((byte)rgb | 0xFFFFFF00u) << 16 | (byte)(rgb >> 16);
        }
        else if (ClrType.RgbColorModelPercentage != null)
        {
            return GetPercentageColor(ClrType.RgbColorModelPercentage);
        }
        else if (ClrType.SchemeColor != null)
        {
            return GetSchemeColor(Xlsx, ClrType.SchemeColor);
        }
        else if (ClrType.SystemColor != null)
        {
            return GetSystemColor(ClrType.SystemColor);
        }

        // This fallback reads the sheet at nCurrWorksheet directly, without a null or range check.
        return Xlsx.mySheets[Xlsx.nCurrWorksheet].clBackColor;
    }

    // ---------------------------------------------------------
    // Purpose:  Convert a theme color index to Microsoft's Color Type
    //
    // Inputs:   xlsx        - Xlsx * to reference
    //           themeIndex  - Theme color index
    //
    // Outputs:  Microsoft Color
    //
    internal static uint GetThemeColor(XlsxWindows.XlsxExporter xlsx, int themeIndex)
    {
        // Turns a spreadsheet theme index into a packed color. Indices 0 and 1 swap, as do 2 and
        // 3, so index 0 reads the scheme's second child and index 1 its first; 4 and up are used
        // as given. With a theme color scheme present, the child is converted by
        // GetColor2TypeColor. Without one, mapped index 0 uses system color 8 and mapped index 1
        // system color 5, both with 0xFF on top. Other indices fall back to the current sheet's
        // back color, or to 0xFFFFFFFF when no sheet array is available.
        int i;
        DocumentFormat.OpenXml.Drawing.Theme openXmlTheme = null;
        XlsxWindows.MyWorksheet[] sheet;

        if (xlsx != null && xlsx.XlsxDoc != null && xlsx.XlsxDoc.WorkbookPart != null && xlsx.XlsxDoc.WorkbookPart.ThemePart != null)
        {
            openXmlTheme = xlsx.XlsxDoc.WorkbookPart.ThemePart.Theme;
        }

        /* Map the theme index to the color scheme entry */
        switch (themeIndex)
        {
            case 0:
                i = 1;
                break;

            case 1:
                i = 0;
                break;

            case 2:
                i = 3;
                break;

            case 3:
                i = 2;
                break;

            default:
                i = themeIndex;
                break;
        }

        uint sysColor;

        if (openXmlTheme != null && openXmlTheme.ThemeElements != null && openXmlTheme.ThemeElements.ColorScheme != null)
        {
            // ChildElements[i] throws for an index past the scheme's children, and the cast
            // requires that child to be a Color2Type element.
            OpenXmlElement ele = openXmlTheme.ThemeElements.ColorScheme.ChildElements[i];
            return GetColor2TypeColor(xlsx, (DocumentFormat.OpenXml.Drawing.Color2Type)ele);
        }
        else if (i == 0)
        {
            sysColor = GetSysColor(8);
            // Rebuilds the system color byte by byte, with red kept low and 0xFF forced into the
            // top byte. This is equivalent to ORing the value with 0xFF000000.
            return (byte)sysColor | ((byte)(sysColor >> 16) | 0xFFFFFF00u) << 16 | (uint)(byte)(sysColor >> 8) << 8;
        }
        else if (i == 1)
        {
            sysColor = GetSysColor(5);
            return (byte)sysColor | ((byte)(sysColor >> 16) | 0xFFFFFF00u) << 16 | (uint)(byte)(sysColor >> 8) << 8;
        }
        else if (xlsx != null)
        {
            sheet = xlsx.mySheets;
            if (sheet != null)
            {
                return sheet[xlsx.nCurrWorksheet].clBackColor;
            }
        }

        return 0xFFFFFFFF;
    }

    // ---------------------------------------------------------
    // Purpose:  Gets the style index of the cell based on the row and col indexes
    //
    // Inputs:   MySheet     - Sheet used for lookup
    //           rw          - Row Index
    //           col         - Column Index
    //
    internal static int GetDefaultStyleIndex(XlsxWindows.MyWorksheet MySheet, int rowIndex, int colIndex)
    {
        // Finds the style a cell inherits when it has none of its own. The row's style applies
        // first, when that row element exists with both s and customFormat and customFormat is
        // true. Otherwise it uses the style of the first column definition whose min..max span
        // contains colIndex. Returns -1 when neither applies, including when the matching column
        // has no style. Example: row 4 with customFormat true and s 7 gives 7 for every column. A
        // column entry with min 2, max 5 and style 3 gives 3 for columns 2 through 5. SheetData
        // must exist, since its first row is read without a check.
        int nStyleIndex = -1;

        DocumentFormat.OpenXml.Spreadsheet.Row curRow = MySheet.worksheet.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.SheetData>().GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Row>();
        if (curRow != null)
        {
            do
            {
                // Rows are searched linearly from the first one. The loop stops at the first row
                // whose index equals rowIndex, or runs off the end, leaving curRow null.
                if (rowIndex == (int)(uint)curRow.RowIndex)
                    break;

                curRow = (Row)curRow.NextSibling();
            }
            while (curRow != null);

            // A row with s but without customFormat set to true falls through to the column
            // search.
            if (curRow != null && (curRow.StyleIndex != null && curRow.CustomFormat != null) && (bool)curRow.CustomFormat)
            {
                nStyleIndex = (int)(uint)curRow.StyleIndex;

                if (nStyleIndex != -1)
                    return nStyleIndex;
            }
        }

        DocumentFormat.OpenXml.Spreadsheet.Column curColumn;
        DocumentFormat.OpenXml.Spreadsheet.Columns columns = MySheet.worksheet.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Columns>();
        curColumn = null;
        if (columns != null)
        {
            curColumn = columns.GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Column>();
        }


        /* If Column Object is not null*/
        if (curColumn != null)
        {
            // Column entries are scanned in order until one spans colIndex. Reaching the end
            // returns -1, since nothing has set the index on this path.
            while (((uint)colIndex < (uint)curColumn.Min || (uint)colIndex > (uint)curColumn.Max))
            {
                curColumn = (Column)curColumn.NextSibling();
                if (curColumn == null)
                    return nStyleIndex;
            }

            if (curColumn.Style != null)
            {
                nStyleIndex = (int)(uint)curColumn.Style;
            }
        }
        return nStyleIndex;
    }

    // ---------------------------------------------------------
    // Purpose:  Convert DrawingMLType to Microsoft's Color Type
    //
    // Inputs:   Xlsx     - Xlsx * to reference
    //           LineRef  - LineReference * to convert
    //
    internal static uint GetLineReferenceColor(XlsxWindows.XlsxExporter Xlsx, DocumentFormat.OpenXml.Drawing.LineReference LineRef)
    {
        // Resolves the color inside a line style reference in the same order as GetColorTypeColor:
        // HSL, preset, hex, percentage, scheme, system. When none is present it returns system
        // color 8 with the top byte set by ORing 0xFF000000. The other readers use different
        // fallbacks: the sheet back color in GetColorTypeColor and opaque black in
        // GetColor2TypeColor.
        if (LineRef.HslColor != null)
        {
            double satValue;
            double luminiocityValue = DocumentFormat.OpenXml.Int32Value.ToInt32(LineRef.HslColor.LumValue) / 100000.0;
            satValue = DocumentFormat.OpenXml.Int32Value.ToInt32(LineRef.HslColor.SatValue) / 100000.0;
            return HslaToRgb(DocumentFormat.OpenXml.Int32Value.ToInt32(LineRef.HslColor.HueValue) / 21600000.0,
                                                satValue,
                                                luminiocityValue, 1);
        }
        else if (LineRef.PresetColor != null)
        {
            return GetPresetColor(LineRef.PresetColor);
        }
        else if (LineRef.RgbColorModelHex != null)
        {
            uint rgb = (uint)Int32.Parse(LineRef.RgbColorModelHex.Val.InnerText, System.Globalization.NumberStyles.AllowHexSpecifier);
            return (uint)(byte)(rgb >> 8) << 8 | ((byte)rgb | 0xFFFFFF00u) << 16 | (byte)(rgb >> 16);
        }
        else if (LineRef.RgbColorModelPercentage != null)
        {
            return GetPercentageColor(LineRef.RgbColorModelPercentage);
        }
        else if (LineRef.SchemeColor != null)
        {
            return GetSchemeColor(Xlsx, LineRef.SchemeColor);
        }
        else if (LineRef.SystemColor != null)
        {
            return GetSystemColor(LineRef.SystemColor);
        }

        /* Else return the window text color as default */
        return GetSysColor(8) | 0xFF000000u;
    }

    // ---------------------------------------------------------
    // Purpose:  Convert hsl to Microsoft's Color Type
    //
    // Inputs:   hue            -   hue value
    //           saturation     -   saturation value
    //           luminiocity    -   luminiocity value
    //           alpha          -   alpha value
    //
    // Outputs:  Microsoft Color
    //
    internal static uint HslaToRgb(double H, double S, double L, double A)
    {
        // Runs the same HSL conversion as ChartHslToRgb, but the top byte carries A: values above
        // 1 are clamped to 1, then A * 255 is truncated into that byte. Example: H 0, S 1, L 0.5
        // give temp1 1, temp2 0 and index 0, so r is 255, g 0 and b 0. With A 1 the result is
        // 0xFF0000FF; with A 0.5 the top byte is 127, giving 0x7F0000FF. H of exactly 1.0 reaches
        // index 6, which has no case, leaving a gray of lightness L.
        double r, g, b;
        double temp1, temp2, tempr, tempg, tempb;
        int index;
        System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");

        if (A > 1.0)
        {
            A = 1.0;
        }

        r = L;
        b = L;
        g = L;

        if (L <= 0.5)
            temp1 = (S + 1.0) * L;
        else
            temp1 = S + L - S * L;

        if (temp1 > 0.0)
        {
            temp2 = L + L - temp1;
            H = H * 6.0;
            index = (int)H;
            tempr = (temp1 - temp2) / temp1 * temp1 * (H - index);
            tempg = tempr + temp2;
            tempb = temp1 - tempr;
            switch (index)
            {
                case 0:
                    r = temp1;
                    g = tempg;
                    b = temp2;
                    break;

                case 1:
                    r = tempb;
                    g = temp1;
                    b = temp2;
                    break;

                case 2:
                    r = temp2;
                    g = temp1;
                    b = tempg;
                    break;

                case 3:
                    r = temp2;
                    g = tempb;
                    b = temp1;
                    break;

                case 4:
                    r = tempg;
                    g = temp2;
                    b = temp1;
                    break;

                case 5:
                    r = temp1;
                    g = temp2;
                    b = tempb;
                    break;

                default:
                    break;
            }
        }
        // Blue and the alpha byte are combined first, alpha shifted 8 above blue, and then shifted
        // together 16 places. Blue therefore lands in bits 16-23 and alpha in bits 24-31.
        return Convert.ToByte((byte)((uint)(r * 255.0) & 0xFF), culture) |
               ((uint)Convert.ToByte((byte)((uint)(g * 255.0) & 0xFF), culture) << 8 |
               (Convert.ToByte((byte)((uint)(b * 255.0) & 0xFF), culture) | ((uint)(A * 255.0) & 0xFF) << 8) << 16);
    }

    // ---------------------------------------------------------
    // Purpose:  Convert Microsoft's Color type to hsl
    //
    // Inputs:   rgb   - MS Color type
    //
    //           h     - hue value
    //           s     - saturation value
    //           l     - luminiocity value
    //
    internal static unsafe void ColorRefToHsl(uint rgb, double* h, double* s, double* l)
    {
        // Performs the same RGB-to-HSL split as RgbToHsl, with red in the low byte and outputs in
        // 0..1; only the order in which the outputs are zeroed differs. None of the pointers is
        // checked. Example: 0x00FF8000, meaning red 0, green 128 and blue 255, gives l 0.5, s 1
        // and h (3 + 0.498) / 6 = 0.583.
        double r, g, b;
        double max, min;
        double l1, s1;
        // Get the r, g and b values from the RGB
        r = ((double)(byte)(rgb >> 0)) / 255.0;
        g = ((double)(byte)(rgb >> 8)) / 255.0;
        b = ((double)(byte)(rgb >> 0x10)) / 255.0;

        // Initialize the HSL
        *l = 0.0; *s = 0.0; *h = 0.0;

        // Calc the max and min of the r, g, b values
        max = (max = (r > g ? r : g)) > b ? max : b;
        min = (min = (r < g ? r : g)) < b ? min : b;

        // Calculate the l value
        l1 = (max + min) / 2.0;
        *l = l1;

        // If the l value was 0, the RGB was 0
        if (l1 <= 0.0)
            return;

        // Calculate the s_1 value
        s1 = max - min;
        *s = s1;

        // If s_1 is 0, the RGB is gray
        if (s1 > 0.0)
        {
            double temp;     // divisor for the s value
            double diffr;    // difference between max and the r value
            double diffg;    // difference between max and the g value
            double diffb;    // difference between max and the b value

            // temp = max + min or 2 - max - min
            temp = (l1 <= 0.5) ? (max + min) : (2.0 - max - min);

            // s = s_1 / temp
            *s = s1 / temp;

            // Calculate the diffrent values
            diffr = (max - r) / s1;
            diffg = (max - g) / s1;
            diffb = (max - b) / s1;

            // If the r value equals the max
            if (r == max)
            {
                *h = (g == min) ? (5.0 + diffb) : (1.0 - diffg);
            }
            // If the g value equals the max
            else if (g == max)
            {
                *h = (b == min) ? (1.0 + diffr) : (3.0 - diffb);
            }
            // If the b value equals the max
            else
            {
                *h = (r == min) ? (3.0 + diffg) : (5.0 - diffr);
            }
            *h = *h / 6.0;
        }
    }

    // ---------------------------------------------------------
    // Purpose:  Convert Type2 to Microsoft's Color Type
    //
    // Inputs:   Xlsx         -   Xlsx Structure
    //           Clr2Type     -   Type2 Color Type
    //
    // Outputs:  Microsoft Color
    //
    internal static uint GetColor2TypeColor(XlsxWindows.XlsxExporter Xlsx, DocumentFormat.OpenXml.Drawing.Color2Type Clr2Type)
    {
        // Resolves a Color2Type, the element type GetThemeColor reads from the color scheme, in
        // the order HSL, preset, hex, percentage, system; there is no scheme-color branch. For a
        // system color, non-empty LastColor text wins. Without it, only the value "windowText" is
        // resolved, through system color 8, and any other value ends in 0xFF000000. HSL attributes
        // and the hex value are read without null checks, so those elements must carry them.
        uint rgb;
        uint sysColor;
        int lastColor;

        if (Clr2Type.HslColor != null)
        {
            double luminiocityValue;
            double satValue;
            luminiocityValue = DocumentFormat.OpenXml.Int32Value.ToInt32(Clr2Type.HslColor.LumValue) / 100000.0;
            satValue = DocumentFormat.OpenXml.Int32Value.ToInt32(Clr2Type.HslColor.SatValue) / 100000.0;

            return HslaToRgb(DocumentFormat.OpenXml.Int32Value.ToInt32(Clr2Type.HslColor.HueValue) / 21600000.0,
                                                satValue,
                                                luminiocityValue, 1);
        }
        else if (Clr2Type.PresetColor != null)
        {
            return GetPresetColor(Clr2Type.PresetColor);
        }
        else if (Clr2Type.RgbColorModelHex != null)
        {
            rgb = (uint)Int32.Parse(Clr2Type.RgbColorModelHex.Val.InnerText, System.Globalization.NumberStyles.AllowHexSpecifier);
            return (uint)(byte)(rgb >> 8) << 8 | ((byte)rgb | 0xFFFFFF00u) << 16 | (byte)(rgb >> 16);
        }
        else if (Clr2Type.RgbColorModelPercentage != null)
        {
            return GetPercentageColor(Clr2Type.RgbColorModelPercentage);
        }
        else if (Clr2Type.SystemColor != null)
        {
            if (Clr2Type.SystemColor.LastColor != null && !(string.IsNullOrEmpty(Clr2Type.SystemColor.LastColor.InnerText)))
            {
                lastColor = Int32.Parse(Clr2Type.SystemColor.LastColor.InnerText, System.Globalization.NumberStyles.AllowHexSpecifier);
                // The (byte) casts pick each byte before packing, with red moved to the low byte
                // and 0xFF on top. For example, "FFFFFF" gives 0xFFFFFFFF.
                return (byte)(lastColor >> 16) | ((byte)lastColor | 0xFFFFFF00u) << 16 | (uint)(byte)(lastColor >> 8) << 8;
            }

            if ((Clr2Type.SystemColor.Val != null) && (Clr2Type.SystemColor.Val.HasValue == true) && !(string.IsNullOrEmpty(Clr2Type.SystemColor.Val.InnerText)))
            {
                string windowText = "windowText";
                if (Clr2Type.SystemColor.Val.InnerText.Equals(windowText))
                {
                    sysColor = GetSysColor(8);
                    return (byte)sysColor | ((byte)(sysColor >> 16) | 0xFFFFFF00u) << 16 | (uint)(byte)(sysColor >> 8) << 8;
                }
            }
        }

        /* Else return black as default */
        return 0xFF000000;
    }

    // ---------------------------------------------------------
    // Purpose:  Applies the luminance, grayscale and bi-level effects of a picture to the bitmap
    //
    // Inputs:   Pict       - Picture with the effects
    //           pBitmap    - Bitmap to apply the effects to
    internal static unsafe int ApplyPictureEffects(DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture Pict, _BITMAPHANDLE* pBitmap)
    {
        // Applies the picture's effects to the bitmap in place and in this order: any luminance
        // effect (brightness and contrast in one L_ContBrightIntBitmap call), then grayscale, then
        // bi-level conversion. A negative result from either of the first two native calls is
        // returned at once, skipping later effects. With no effect present the result is 1.
        // BlipFill.Blip must be present, since it is cast and read without a check.
        int nRet = 1;
        DocumentFormat.OpenXml.Drawing.LuminanceEffect luminance;
        DocumentFormat.OpenXml.Drawing.Grayscale GreyScale;
        int nContrast, nBrightness;
        int brightflag = 0;
        nBrightness = 0;
        nContrast = 0;
        luminance = ((DocumentFormat.OpenXml.Drawing.Blip)Pict.BlipFill.Blip).GetFirstChild<DocumentFormat.OpenXml.Drawing.LuminanceEffect>();
        DocumentFormat.OpenXml.Drawing.BiLevel Bilevel;
        GreyScale = ((DocumentFormat.OpenXml.Drawing.Blip)Pict.BlipFill.Blip).GetFirstChild<DocumentFormat.OpenXml.Drawing.Grayscale>();

        Bilevel = ((DocumentFormat.OpenXml.Drawing.Blip)Pict.BlipFill.Blip).GetFirstChild<DocumentFormat.OpenXml.Drawing.BiLevel>();

        if (luminance != null)
        {
            /* Get Brightness */
            if (luminance.Brightness != null)
            {
                // Brightness and contrast are stored in 1000ths of a percent from -100000 to
                // 100000. They are mapped linearly to -1000..1000 with integer math. A brightness
                // of 20000 gives 120000 * 2000 / 200000 - 1000 = 200, and 100000 gives 1000. The
                // largest product, 400000000, stays within int range.
                nBrightness = (DocumentFormat.OpenXml.Int32Value.ToInt32(luminance.Brightness) + 100000)
                              * 2000 / 200000 - 1000;

                brightflag = 1;
            }

            /* Get Contrast */
            if (luminance.Contrast != null)
            {
                nContrast = (DocumentFormat.OpenXml.Int32Value.ToInt32(luminance.Contrast) + 100000) *
                        2000 / 200000 - 1000;
            }

            // Either attribute alone triggers the call, and the missing one is passed as 0.
            if (luminance.Contrast != null || brightflag != 0)
            {
                nRet = L_ContBrightIntBitmap(pBitmap, nContrast, nBrightness, 0, 0);
                if (nRet < 0)
                {
                    return nRet;
                }
            }
        }

        if (GreyScale != null)
        {
            // Grayscale runs after any brightness and contrast change, so it works on the adjusted
            // pixels.
            nRet = L_GrayScaleBitmap(pBitmap, 8);
            if (nRet < 0)
            {
                return nRet;
            }
        }

        if (Bilevel != null)
        {
            // The bi-level conversion runs only when L_IntFlushStartupBuffers(0) returns 0.
            // Otherwise nRet keeps the result of the earlier steps. This step's own result is
            // returned without a sign check.
            if (L_IntFlushStartupBuffers(0) == 0)
                nRet = L_AutoBinaryBitmap(pBitmap, 0);
        }
        return nRet;
    }

    // ---------------------------------------------------------
    // Purpose:  Convert formula string to int value
    //
    // Inputs:   Xlsx             - Xlsx *
    //           pMyShape         - MYSHAPE *
    //           FormulaString    - string: format string to convert to int
    //
    internal static unsafe int ParseFormulaValue(XlsxWindows.XlsxExporter Xlsx, XlsxWindows._MYSHAPE* pMyShape, string FormulaString)
    {
        // Reads a shape-guide formula of the form "val N" by splitting on single spaces and
        // converting the second token with Xlsx.culture, so "val 50000" returns 50000. Text whose
        // first token is not exactly "val" returns -1, which a literal "val -1" also returns. A
        // bare "val" throws IndexOutOfRangeException. A doubled space makes the second token
        // empty, so Convert.ToInt32 throws FormatException.
        char[] cValues;
        cValues = new char[1];
        cValues[0] = ' ';
        string[] strValues;
        strValues = FormulaString.Split(cValues);
        if (strValues[0] == "val")
        {
            return Convert.ToInt32(strValues[1], Xlsx.culture);
        }

        return -1;
    }
}
