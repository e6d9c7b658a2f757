/*
 * Declares the native entry points that the rest of Module1 calls. Pointer encoding comes from
 * KERNEL32 and one C runtime helper from MSVCR100. Everything else comes from the ltnative
 * library: bitmaps and device contexts, drawing paths, pens, brushes and fonts, GDI+ images, temp
 * files, text output and C++ exception support. Every ltnative import uses the Cdecl convention,
 * so each export has to be cdecl or a 32-bit call leaves the stack unbalanced. Handles cross the
 * boundary as raw typed pointers such as HDC__*, GpImage* and _BITMAPHANDLE*, so the caller owns
 * each one and must release it through the import that frees it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using Gdiplus;

internal unsafe partial class Module1
{
    /// <summary>
    /// DecodePointer only reverses EncodePointer within the same process. A pointer that was never
    /// encoded decodes to a meaningless address, so only values from EncodePointer or _encoded_null
    /// belong here. The reliability contract lets it be called inside a constrained execution
    /// region.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern void* DecodePointer(void* Ptr);

    /// <summary>
    /// Returns the encoded form of a null pointer, so an encoded slot can be tested for empty by
    /// comparing against this value without decoding it. The library name ties it to that C runtime
    /// DLL, which has to be loadable when the call is first made.
    /// </summary>
    [DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _encoded_null();

    /// <summary>
    /// EncodePointer mixes the pointer with a per-process secret, so its result is only usable when
    /// passed back to DecodePointer in this process.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* EncodePointer(void* Ptr);

    /// <summary>
    /// The name "ltnative" has no extension; the runtime's library probing adds the platform suffix
    /// when resolving it. Byte counts typed as ulong are 64 bits wide, so these signatures assume a
    /// 64-bit process.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* L_MemoryCopy(void* p0, void* p1, ulong p2);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxDetectRethrow(void* p0);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void L_LocalFree(void* p0, int p1, char* p2);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int L_WinDeleteDC(HDC__* p0, int p1, char* p2);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void L_MemorySet(void* p0, int p1, ulong p2);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int L_CopyBitmap(_BITMAPHANDLE* p0, _BITMAPHANDLE* p1, uint p2);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* L_LocalAlloc(ulong p0, ulong p1, int p2, char* p3);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* L_LocalRealloc(void* p0, ulong p1, int p2, char* p3);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern HDC__* L_WinCreateCompatibleDC(HDC__* p0, int p1, char* p2);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    /// <summary>
    /// DeleteFileW takes a null-terminated UTF-16 path, and C# char is two bytes, so a pinned
    /// string can be passed directly. It returns nonzero on success.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int DeleteFileW(char* p0);

    /// <summary>
    /// These imports return the native value unchanged, so failures show up only in the returned
    /// int or pointer and never as exceptions. Because SetLastError is not set,
    /// Marshal.GetLastWin32Error afterwards reports an unrelated earlier error.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void FreeDrawPen(HDC__* p0, HPEN__* p1, HPEN__** p2);

    /// <summary>
    /// SetWorldTransform, declared below, fails unless this call has first switched the device
    /// context to the advanced graphics mode, so the two must be called in that order.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SetGraphicsMode(HDC__* p0, int p1);

    /// <summary>
    /// All eleven parameters are matched only by position. Swapping two of the six uint values
    /// still compiles but sends wrong data to the export.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int L_CreateBitmap(_BITMAPHANDLE* p0, uint p1, uint p2, uint p3, uint p4, uint p5, uint p6,
        tagRGBQUAD* p7, uint p8, byte* p9, ulong p10);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int L_DeleteLeadDC(HDC__* p0);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void L_FreeBitmap(_BITMAPHANDLE* p0);

    /// <summary>
    /// Undoing AddFontResourceW needs the same path string that was added.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int RemoveFontResourceW(char* p0);

    /// <summary>
    /// SetBkMode returns the previous mode, or zero on failure, so a caller can put the device
    /// context back after drawing.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SetBkMode(HDC__* p0, int p1);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern HDC__* L_CreateLeadDC(_BITMAPHANDLE* p0);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void FreeDrawBrush(HDC__* p0, HBRUSH__* p1, HBRUSH__** p2);

    /// <summary>
    /// EntryPoint maps this C# name to the _Hdc export. Renaming the C# method is harmless, but the
    /// EntryPoint string must keep matching the exported symbol. SetDrawFont, FreeDrawFont and
    /// GetDrawTextExtent follow the same rule.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetDrawPen_Hdc")]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern HPEN__* SetDrawPen(HDC__* p0, uint p1, uint p2, int p3, HPEN__** p4);

    /// <summary>
    /// SetTextAlign returns the previous alignment flags, which is what a caller restores once its
    /// text is drawn.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint SetTextAlign(HDC__* p0, uint p1);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int AddDrawRectangle(HDC__* p0, HPEN__* p1, HBRUSH__* p2, double p3, double p4, double p5,
        double p6);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern HBRUSH__* SetDrawBrush(HDC__* p0, uint p1, uint p2, ulong p3, HBRUSH__** p4);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int CreateDrawPath(HDC__* p0);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int AddDrawEllipse(HDC__* p0, HPEN__* p1, HBRUSH__* p2, double p3, double p4, double p5,
        double p6);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void DeleteDrawPath(HDC__* p0, int p1);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int L_PaintDC(HDC__* p0, _BITMAPHANDLE* p1, tagRECT* p2, tagRECT* p3, tagRECT* p4,
        tagRECT* p5, uint p6);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int AddDrawArcToPath(HDC__* p0, int p1, int p2, double p3, double p4, double p5, double p6,
        double p7, double p8, double p9, double p10);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void L_ResourceRemove(RESOURCE_TYPE p0, void* p1, int p2, char* p3);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int AddDrawPolyDrawToPath(HDC__* p0, int p1, tagPOINT* p2, byte* p3, int p4, int p5);

    /// <summary>
    /// GetTempPathW takes the buffer size in characters. It returns the length written, excluding
    /// the terminator. If the buffer is too small, it returns the size needed instead, so a result
    /// larger than p0 means nothing usable was written. For example, a 261-character buffer and a
    /// 30-character temp path return 30.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetTempPathW(uint p0, char* p1);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int AddDrawPolyLine(HDC__* p0, HPEN__* p1, tagPOINT* p2, int p3);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int FillMemInPath(char* p0, byte* p1, int p2);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void L_ResourceAdd(RESOURCE_TYPE p0, void* p1, int p2, char* p3);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int L_FillBitmap(_BITMAPHANDLE* p0, uint p1);

    /// <summary>
    /// GdiplusStartup writes a token through p0. Every Gdip call has to follow a startup that
    /// returned Status.Ok. GdiplusShutdown must receive that same token, and only after every image
    /// and graphics object has been disposed.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdiplusStartup(ulong* p0, GdiplusStartupInput* p1, GdiplusStartupOutput* p2);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdipGetImageWidth(GpImage* p0, uint* p1);

    /// <summary>
    /// The clone is an independent image and needs its own GdipDisposeImage, on top of the one for
    /// the source.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdipCloneImage(GpImage* p0, GpImage** p1);

    /// <summary>
    /// GdipRestoreGraphics takes a state number written by GdipSaveGraphics. Restoring an earlier
    /// state also discards any states saved after it.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdipRestoreGraphics(GpGraphics* p0, uint p1);

    /// <summary>
    /// The graphics object draws into the given device context, so GdipDeleteGraphics has to run
    /// before that context is deleted.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdipCreateFromHDC(HDC__* p0, GpGraphics** p1);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdipDisposeImage(GpImage* p0);

    /// <summary>
    /// Memory from GdipAlloc has to be released with GdipFree rather than any other allocator
    /// declared here.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* GdipAlloc(ulong p0);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdipSaveGraphics(GpGraphics* p0, uint* p1);

    /// <summary>
    /// GDI+ keeps the source file open for as long as the image lives. A file loaded this way
    /// cannot be deleted with DeleteFileW until GdipDisposeImage has run.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdipLoadImageFromFile(char* p0, GpImage** p1);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdipDrawImageRectI(GpGraphics* p0, GpImage* p1, int p2, int p3, int p4, int p5);

    /// <summary>
    /// The parameters are the destination x, y, width and height, then the source x, y, width and
    /// height in the unit given by p10. Mismatched sizes scale the image: a source of 0,0,100,50
    /// drawn into 0,0,200,100 doubles both axes. The attributes and callback pointers may be null.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdipDrawImageRectRectI(GpGraphics* p0, GpImage* p1, int p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9, Unit p10, GpImageAttributes* p11, void* p12, void* p13);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdipDeleteGraphics(GpGraphics* p0);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern Status GdipGetImageHeight(GpImage* p0, uint* p1);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void GdipFree(void* p0);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void GdiplusShutdown(ulong p0);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int AddDrawRoundRect(HDC__* p0, HPEN__* p1, HBRUSH__* p2, double p3, double p4, double p5,
        double p6, double p7, double p8);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int AddDrawPolyBezier(HDC__* p0, HPEN__* p1, tagPOINT* p2, int p3);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int AddDrawLine(HDC__* p0, HPEN__* p1, double p2, double p3, double p4, double p5);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int AddDrawPolyDraw(HDC__* p0, HPEN__* p1, HBRUSH__* p2, tagPOINT* p3, byte* p4, int p5,
        int p6);

    /// <summary>
    /// The output buffer must hold at least 260 characters. With p2 set to zero, the function
    /// creates an empty file and returns its unique number, so that file stays on disk until
    /// DeleteFileW removes it. A nonzero p2 only builds the name. A return of zero means failure.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetTempFileNameW(char* p0, char* p1, uint p2, char* p3);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void EndDrawPath(HDC__* p0, int p1, int p2);

    /// <summary>
    /// AddFontResourceW returns how many fonts were added, and zero means the file was not loaded.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int AddFontResourceW(char* p0);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FreeDrawFont_Hdc")]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void FreeDrawFont(HDC__* p0, HFONT__* p1, HFONT__** p2);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetDrawFont_Hdc")]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern HFONT__* SetDrawFont(HDC__* p0, tagLOGFONTW* p1, HFONT__** p2);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int L_RedirectedClose(L_HFILE__* p0);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern L_HFILE__* L_RedirectedOpen(char* p0, int p1, int p2);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint L_RedirectedRead(L_HFILE__* p0, byte* p1, uint p2);

    /// <summary>
    /// wcscpy_s takes the destination capacity in characters including the terminator, not in
    /// bytes. A 10-character source needs p1 of at least 11. It returns zero on success.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int wcscpy_s(char* p0, ulong p1, char* p2);

    /// <summary>
    /// p2 counts characters without any terminator. The measured size is written to p3 in logical
    /// units of the font currently selected into the device context.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetTextExtentPoint32W(HDC__* p0, char* p1, int p2, tagSIZE* p3);

    /// <summary>
    /// Colors are COLORREF values laid out as 0x00BBGGRR, so pure red is 0x000000FF. The previous
    /// text color is returned.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint SetTextColor(HDC__* p0, uint p1);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetDrawTextExtent_Hdc")]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetDrawTextExtent(HDC__* p0, char* p1, int p2, tagLOGFONTW* p3, tagSIZE* p4);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetDrawStringPath(HDC__* p0, tagLOGFONTW* p1, char* p2, int p3, int p4, int p5,
        DRAWTEXTALIGN p6, DRAWTEXTALIGN p7, int p8, _DRAWSTRINGPATH* p9);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int AddDrawStringPath(HDC__* p0, _DRAWSTRINGPATH* p1, uint p2, int p3, uint p4, uint p5,
        uint p6, ulong p7);

    /// <summary>
    /// SelectObject returns the object that was selected before. That object has to be selected
    /// back in before the new one is deleted, because a GDI object still selected into a device
    /// context cannot be deleted.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* SelectObject(HDC__* p0, void* p1);

    /// <summary>
    /// p6 is the number of characters. If p7 is not null, it must point to p6 advance widths. The
    /// rectangle p4 is used only when p3 holds clipping or opaque flags.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int ExtTextOutW(HDC__* p0, int p1, int p2, uint p3, tagRECT* p4, char* p5, uint p6, int* p7);

    /// <summary>
    /// GetCharWidth32W writes one int for each code point from p1 through p2 inclusive. Measuring
    /// 'A' to 'Z' (65 to 90) needs a buffer of 26 ints.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetCharWidth32W(HDC__* p0, uint p1, uint p2, int* p3);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int GetDrawTextMetrics(HDC__* p0, tagLOGFONTW* p1, tagTEXTMETRICW* p2);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void FreeDrawStringPath(HDC__* p0, _DRAWSTRINGPATH* p1);

    /// <summary>
    /// This only takes effect after SetGraphicsMode has put the device context in advanced mode;
    /// otherwise the call fails and the transform is left unchanged.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SetWorldTransform(HDC__* p0, tagXFORM* p1);

    /// <summary>
    /// The extra space is spread over the given number of break characters in the next text output.
    /// The setting carries over to later calls until it is reset with zero extra space.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SetTextJustification(HDC__* p0, int p1, int p2);

    /// <summary>
    /// modf returns the fractional part and stores the integral part through p1. For example, 3.75
    /// returns 0.75 and stores 3.0, and -2.5 returns -0.5 and stores -2.0, so both parts keep the
    /// sign.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern double modf(double p0, double* p1);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern HFONT__* L_WinCreateFontIndirectW(tagLOGFONTW* p0, int p1, char* p2);

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int L_WinDeleteObject(void* p0, int p1, char* p2);

    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* _getFiberPtrId();

    /// <summary>
    /// _amsg_exit reports a runtime error for the given code and ends the process; it never returns
    /// to the caller.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _amsg_exit(int p0);

    /// <summary>
    /// This seeds the stack-overrun check value. It has to run before any cookie-checked native
    /// function is entered, because a frame that starts under one cookie and returns under another
    /// fails its check.
    /// </summary>
    [DllImport("ltnative", CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    /// <summary>
    /// Sleep takes its delay in milliseconds; a value of zero gives up the rest of the current time
    /// slice.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    /// <summary>
    /// _cexit runs the registered exit handlers and flushes C runtime streams without ending the
    /// process.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    /// <summary>
    /// terminate ends the process abnormally and does not return, so nothing after this call in the
    /// same path runs.
    /// </summary>
    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("ltnative", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
}
