/*
 * Declares native entry points (Windows kernel and GDI calls, the GDI+ flat API, C runtime helpers
 * and exports of the ltnative library) and adds the managed helpers that turn PresentationML data
 * into values those calls take. The colour helpers test the choices of a DrawingML colour element
 * in a fixed order and return a 32-bit value with red in the low byte, the COLORREF layout that
 * GetSysColor also returns; FromHSLA, RgbFromSCRGB and GetMappedColorValue feed that path.
 * GetUpperRunStyles and GetUpperParagraphStyles build inherited text styles for the current
 * paragraph level by applying presentation, master and layout sources in turn, all read from the
 * shared Pptx object. The package helpers open a file as an Open XML package to test it, strip a
 * printer part from it or collect its run texts. The GDI+ helpers release native objects through
 * the pointer held in the first field of a wrapper.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    /// <summary>
    /// Windows pointer encoding pair: EncodePointer below scrambles a pointer with a per-process
    /// secret and DecodePointer reverses it, so a value can only be decoded in the process that
    /// encoded it. The reliability contract declares that the call neither corrupts state nor
    /// fails, which lets it be called inside constrained execution regions.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
    [global::System.Security.SecurityCriticalAttribute()]
    public static extern unsafe void* DecodePointer(void* Ptr);

    /// <summary>
    /// C runtime export, so it is bound with Cdecl, the CRT convention, while the two kernel
    /// imports around it keep the default platform convention.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImportAttribute("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [global::System.Security.SecurityCriticalAttribute()]
    public static extern unsafe void* _encoded_null();

    [global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    [global::System.Runtime.ConstrainedExecution.ReliabilityContract(global::System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, global::System.Runtime.ConstrainedExecution.Cer.Success)]
    [global::System.Security.SecurityCriticalAttribute()]
    public static extern unsafe void* EncodePointer(void* Ptr);

    /// <summary>
    /// Every ltnative import from here on uses Cdecl and, with no EntryPoint given, is looked up by
    /// its C# name. Where SetLastError is set, the marshaller saves the native error code so
    /// Marshal.GetLastWin32Error can read it after the call. SuppressUnmanagedCodeSecurity skips
    /// the runtime's stack walk for the unmanaged-code permission on each call.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void L_LocalFree(void *p0, int p1, char *p2);

    /// <summary>
    /// Backs MemorySetChars, MemorySetRect, MemorySetTextBox and GetUpperRunStyles, which pass a
    /// destination, a fill value and a count; the count is declared ulong, which matches a 64-bit
    /// size_t.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void L_MemorySet(void *p0, int p1, ulong p2);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void *L_LocalRealloc(void *p0, ulong p1, int p2, char *p3);

    /// <summary>
    /// MemoryCopyChars forwards here with the destination first and the source second.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void *L_MemoryCopy(void *p0, void *p1, ulong p2);

    /// <summary>
    /// The @ prefix lets the C# keyword new serve as the method name, so the entry point that is
    /// looked up is named new.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void *@new(ulong p0);

    /// <summary>
    /// Takes a null-terminated UTF-16 path and returns nonzero on success. FixSdkOpenProb calls it
    /// only after closing its own FileStream on the same file, because a handle this process still
    /// holds would make the delete fail.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int DeleteFileW(char *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern int __CxxQueryExceptionSize();

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int __CxxDetectRethrow(void *p0);

    /// <summary>
    /// FreeGraphics calls this with RESOURCE_TYPE.RT_GRAPHICS, the object pointer and the caller's
    /// line and file before it deletes the object.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void L_ResourceRemove(RESOURCE_TYPE p0, void *p1, int p2, char *p3);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void *p0, int p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void delete(void *p0);

    /// <summary>
    /// Win32 semantics: p0 is the buffer size in characters. The return is the length written or,
    /// when the buffer is too small, the size required.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe uint GetTempPathW(uint p0, char *p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int __CxxExceptionFilter(void *p0, void *p1, int p2, void *p3);

    /// <summary>
    /// Returns a pointer into p0 at the first match of p1, or null when there is none.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe char *wcsstr(char *p0, char *p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void *L_LocalAlloc(ulong p0, ulong p1, int p2, char *p3);

    /// <summary>
    /// GdipFree is the release call for memory obtained from GdipAlloc. This helper frees only the
    /// block and runs no GDI+ delete on any object the block wraps; FreeGraphics performs that
    /// delete first for graphics wrappers.
    /// </summary>
    internal static unsafe void FreeGdiplusObject(void *in_pVoid)
    {
        GdipFree(in_pVoid);
    }

    /// <summary>
    /// Returns a COLORREF, 0x00BBGGRR. The Pptx colour parsers below produce this same layout, so a
    /// system colour and a parsed colour can be used interchangeably.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe uint GetSysColor(int p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int __CxxRegisterExceptionObject(void *p0, void *p1);

    /// <summary>
    /// Takes the same arguments as L_ResourceRemove, which FreeGraphics calls when it releases a
    /// graphics object.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void L_ResourceAdd(RESOURCE_TYPE p0, void *p1, int p2, char *p3);

    /// <summary>
    /// Writes a token through p0 that must later be passed to GdiplusShutdown. The Gdip* calls in
    /// this file need a successful startup before they are used.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdiplusStartup(ulong *p0, Gdiplus.GdiplusStartupInput *p1, Gdiplus.GdiplusStartupOutput *p2);

    /// <summary>
    /// Writes the new pen through p3, and GdipDeletePen releases it. p0 is an ARGB value with alpha
    /// in the top byte, the layout MakeColor builds.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipCreatePen1(UInt32 p0, float p1, Gdiplus.Unit p2, Gdiplus.GpPen **p3);

    /// <summary>
    /// Writes the width in pixels through p1 and returns Status.Ok on success. GdipGetImageHeight
    /// does the same for the height.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipGetImageWidth(Gdiplus.GpImage *p0, uint* p1);

    /// <summary>
    /// Rotates or flips the image in place rather than returning a new one.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipImageRotateFlip(Gdiplus.GpImage *p0, Gdiplus.RotateFlipType p1);

    /// <summary>
    /// The clone written through p1 is a separate image and needs its own GdipDisposeImage.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipCloneImage(Gdiplus.GpImage *p0, Gdiplus.GpImage **p1);

    /// <summary>
    /// p1 is the state token that GdipSaveGraphics wrote. Restoring it returns the graphics object
    /// to the transform and clip it had when the state was saved.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipRestoreGraphics(Gdiplus.GpGraphics *p0, uint p1);

    /// <summary>
    /// p2 and p3 are ARGB end colours. The brush is written through p5 and is released with
    /// GdipDeleteBrush.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipCreateLineBrushI(Gdiplus.Point *p0, Gdiplus.Point *p1, UInt32 p2, UInt32 p3, Gdiplus.WrapMode p4, Gdiplus.GpLineGradient **p5);

    /// <summary>
    /// The graphics object written through p1 draws onto the device context and must be deleted
    /// with GdipDeleteGraphics, which DeleteGraphics and FreeGraphics do.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipCreateFromHDC(HDC__ *p0, Gdiplus.GpGraphics **p1);

    /// <summary>
    /// Coordinates are floats in the graphics object's current units, in x, y, width, height order.
    /// GdipDrawRectangle takes the same order with a pen in place of a brush.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipFillRectangle(Gdiplus.GpGraphics *p0, Gdiplus.GpBrush *p1, float p2, float p3, float p4, float p5);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipDrawRectangle(Gdiplus.GpGraphics *p0, Gdiplus.GpPen *p1, float p2, float p3, float p4, float p5);

    /// <summary>
    /// The object written through p0 is released with GdipDisposeImageAttributes, which
    /// DeleteImageAttributes calls.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipCreateImageAttributes(Gdiplus.GpImageAttributes **p0);

    /// <summary>
    /// Releases an image obtained from GdipLoadImageFromFile or GdipCloneImage.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipDisposeImage(Gdiplus.GpImage *p0);

    /// <summary>
    /// Memory from here is released with GdipFree, as FreeGdiplusObject and FreeGraphics do.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void *GdipAlloc(ulong p0);

    /// <summary>
    /// Writes through p1 the state token that GdipRestoreGraphics takes.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipSaveGraphics(Gdiplus.GpGraphics *p0, UInt32 *p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipDisposeImageAttributes(Gdiplus.GpImageAttributes *p0);

    /// <summary>
    /// p1 holds colours and p2 holds blend positions; they are parallel arrays of p3 entries each.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipSetLinePresetBlend(Gdiplus.GpLineGradient *p0, UInt32 *p1, float *p2, int p3);

    /// <summary>
    /// p0 is a null-terminated UTF-16 path. The image written through p1 is released with
    /// GdipDisposeImage.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipLoadImageFromFile(char *p0, Gdiplus.GpImage **p1);

    /// <summary>
    /// Takes integer x, y, width and height, and the image is scaled to fill that rectangle.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipDrawImageRectI(Gdiplus.GpGraphics *p0, Gdiplus.GpImage *p1, int p2, int p3, int p4, int p5);

    /// <summary>
    /// DeleteGraphics and FreeGraphics call this with the pointer they read from a Graphics
    /// wrapper.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipDeleteGraphics(Gdiplus.GpGraphics *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipGetImageHeight(Gdiplus.GpImage *p0, uint* p1);

    /// <summary>
    /// A nonzero p2 enables the adjustment. p3 is the colour matrix and p4 the optional grayscale
    /// matrix.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipSetImageAttributesColorMatrix(Gdiplus.GpImageAttributes *p0, Gdiplus.ColorAdjustType p1, int p2, Gdiplus.ColorMatrix *p3, Gdiplus.ColorMatrix *p4, Gdiplus.ColorMatrixFlags p5);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipCloneBrush(Gdiplus.GpBrush *p0, Gdiplus.GpBrush **p1);

    /// <summary>
    /// Releases a pen created by GdipCreatePen1.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipDeletePen(Gdiplus.GpPen *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void GdipFree(void *p0);

    /// <summary>
    /// Releases a brush from GdipCreateLineBrushI or GdipCloneBrush.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe Gdiplus.Status GdipDeleteBrush(Gdiplus.GpBrush *p0);

    /// <summary>
    /// Packs an opaque ARGB value into the 32-bit storage of a Color, with 0xFF in the top byte: r
    /// 0x12, g 0x34, b 0x56 gives 0xFF123456. This byte order is the reverse of the COLORREF values
    /// the Pptx colour parsers return, where red sits in the low byte. The argument is returned so
    /// the call can be used inline.
    /// </summary>
    internal static unsafe Gdiplus.Color *MakeColor(Gdiplus.Color *c, byte r, byte g, byte b)
    {
        *((int*) c) = ( ( ( ( ((0xFF << 8) | (int) r) << 8 ) | g ) << 8 ) | b );
        return c;
    }

    /// <summary>
    /// Same packing with an alpha from the caller: a 0x80, r 0xFF, g 0, b 0 gives 0x80FF0000. The
    /// byte operands are promoted to int, so an alpha of 0x80 or more lands in the sign bit, and
    /// the 32 stored bits are unaffected by that.
    /// </summary>
    internal static unsafe Gdiplus.Color *MakeColor(Gdiplus.Color *c, byte a, byte r, byte g, byte b)
    {
        *((int*) c) = ( ( ( ( ( (a << 8) | r) << 8 ) | g ) << 8 ) | b );
        return c;
    }

    /// <summary>
    /// Reads the native GpImageAttributes pointer from the first pointer-sized field of the
    /// ImageAttributes wrapper and disposes that native object. The wrapper's own memory is left
    /// for the caller to release.
    /// </summary>
    internal static unsafe void DeleteImageAttributes(Gdiplus.ImageAttributes *a)
    {
        GdipDisposeImageAttributes(*((Gdiplus.GpImageAttributes**)a));
    }

    /// <summary>
    /// Deletes the native graphics held in the wrapper's first field. Unlike FreeGraphics, it
    /// neither removes the resource entry nor frees the wrapper block.
    /// </summary>
    internal static unsafe void DeleteGraphics(Gdiplus.Graphics *a)
    {
        GdipDeleteGraphics(*((Gdiplus.GpGraphics**)a));
    }

    /// <summary>
    /// Takes the token that GdiplusStartup wrote. GDI+ objects still alive at this point can no
    /// longer be used.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern void GdiplusShutdown(ulong p0);

    /// <summary>
    /// The draw-path and shape imports that lack SetLastError do not have their error code saved,
    /// so Marshal.GetLastWin32Error after one of them does not reflect that call.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int CreateDrawPath(HDC__ *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawImage(HDC__ *p0, _BITMAPHANDLE *p1, int p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe uint L_RedirectedWrite(L_HFILE__ *p0, byte *p1, uint p2);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void FreeDrawPen(HDC__ *p0, HPEN__ *p1, HPEN__ **p2);

    /// <summary>
    /// p1 is the destination capacity in characters, not bytes, and a return of zero means success.
    /// wcscat_s and wcsncpy_s follow the same convention.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int wcscpy_s(char *p0, ulong p1, char *p2);

    /// <summary>
    /// Win32 ignores SetWorldTransform on a device context until this call has put it in the
    /// advanced graphics mode.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int SetGraphicsMode(HDC__ *p0, int p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_CreateBitmap(_BITMAPHANDLE *p0, uint p1, uint p2, uint p3, uint p4, uint p5, uint p6, tagRGBQUAD *p7, uint p8, byte *p9, ulong p10);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_FlipBitmap(_BITMAPHANDLE *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawEllipse(HDC__ *p0, HPEN__ *p1, HBRUSH__ *p2, double p3, double p4, double p5, double p6);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_DeleteLeadDC(HDC__ *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void DeleteDrawPath(HDC__ *p0, int p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int wcscat_s(char *p0, ulong p1, char *p2);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_RedirectedClose(L_HFILE__ *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_ContBrightIntBitmap(_BITMAPHANDLE *p0, int p1, int p2, int p3, uint p4);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawBezierToPath(HDC__ *p0, int p1, tagPOINT *p2, int p3);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int StrokeAndFillDrawPath(HDC__ *p0, int p1, HPEN__ *p2, HBRUSH__ *p3);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void FreeDrawFont(HDC__ *p0, HFONT__ *p1, HFONT__ **p2);

    /// <summary>
    /// Takes a COLORREF and returns the previous text colour so a caller can restore it afterwards.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe uint SetTextColor(HDC__ *p0, uint p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawArc(HDC__ *p0, HPEN__ *p1, double p2, double p3, double p4, double p5, double p6, double p7, double p8, double p9);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawArcToPath(HDC__ *p0, int p1, int p2, double p3, double p4, double p5, double p6, double p7, double p8, double p9, double p10);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int GetDrawTextExtent(HDC__ *p0, char *p1, int p2, tagLOGFONTW *p3, tagSIZE *p4);

    /// <summary>
    /// Works like SetTextColor for the background colour and also returns the previous value.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe uint SetBkColor(HDC__ *p0, uint p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_CopyBitmapRect(_BITMAPHANDLE *p0, _BITMAPHANDLE *p1, uint p2, int p3, int p4, uint p5, uint p6);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_ReverseBitmap(_BITMAPHANDLE *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void L_FreeBitmap(_BITMAPHANDLE *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawPie(HDC__ *p0, HPEN__ *p1, HBRUSH__ *p2, double p3, double p4, double p5, double p6, double p7, double p8, double p9, double p10);

    /// <summary>
    /// Returns the handle type that L_RedirectedWrite and L_RedirectedClose take.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe L_HFILE__ *L_RedirectedOpen(char *p0, int p1, int p2);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_SizeBitmap(_BITMAPHANDLE *p0, int p1, int p2, uint p3);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern int L_GetScreenDpiY();

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int GetDrawStringPath(HDC__ *p0, tagLOGFONTW *p1, char *p2, int p3, int p4, int p5, DRAWTEXTALIGN p6, DRAWTEXTALIGN p7, int p8, _DRAWSTRINGPATH *p9);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int StrokeDrawPath(HDC__ *p0, int p1, HPEN__ *p2);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_SetBitmapNewPalette(_BITMAPHANDLE *p0, tagRGBQUAD *p1, int p2);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawPolyDrawToPath(HDC__ *p0, int p1, tagPOINT *p2, byte *p3, int p4, int p5);

    /// <summary>
    /// Sets the background mix mode. The colour set with SetBkColor is only painted behind text and
    /// hatches in opaque mode.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int SetBkMode(HDC__ *p0, int p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawStringPath(HDC__ *p0, _DRAWSTRINGPATH *p1, uint p2, int p3, uint p4, uint p5, uint p6, ulong p7);

    /// <summary>
    /// Returns the object previously selected into the device context. That object must be selected
    /// back before the new object can be deleted.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void *SelectObject(HDC__ *p0, void *p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_GetBitmapAlpha(_BITMAPHANDLE *p0, _BITMAPHANDLE *p1, uint p2);

    /// <summary>
    /// Takes a bitmap handle and returns an HDC__ of the type that L_DeleteLeadDC takes.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe HDC__ *L_CreateLeadDC(_BITMAPHANDLE *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_RotateBitmap(_BITMAPHANDLE *p0, int p1, uint p2, uint p3);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void *L_LocalAllocInit(ulong p0, ulong p1, int p2, char *p3);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void FreeDrawBrush(HDC__ *p0, HBRUSH__ *p1, HBRUSH__ **p2);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawEllipseToPath(HDC__ *p0, int p1, int p2, int p3, int p4, int p5);

    /// <summary>
    /// SetImageEffects runs L_AutoBinaryBitmap only when this returns 0 for argument 0.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern int L_IsSupportLocked(uint p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_GrayScaleBitmap(_BITMAPHANDLE *p0, int p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe HRGN__ *SetDrawClipRgn(HDC__ *p0, double p1, double p2, double p3, double p4);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int FillDrawPath(HDC__ *p0, int p1, HBRUSH__ *p2);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawPolyLine(HDC__ *p0, HPEN__ *p1, tagPOINT *p2, int p3);

    /// <summary>
    /// A module handle returned here is released with FreeLibrary. Each successful load needs one
    /// matching free.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe HINSTANCE__ *LoadLibraryW(char *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawLineToPath(HDC__ *p0, int p1, int p2, int p3, int p4, int p5, int p6);

    /// <summary>
    /// Maps the palette currently selected into the device context onto the system palette and
    /// returns how many entries changed.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe uint RealizePalette(HDC__ *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawPolygon(HDC__ *p0, HPEN__ *p1, HBRUSH__ *p2, tagPOINT *p3, int p4, int p5);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void FreeDrawClipRgn(HDC__ *p0, HRGN__ *p1);

    /// <summary>
    /// Returns the previously selected palette, which can be selected back when drawing is done.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe HPALETTE__ *SelectPalette(HDC__ *p0, HPALETTE__ *p1, int p2);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void FreeDrawStringPath(HDC__ *p0, _DRAWSTRINGPATH *p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawMovetoToPath(HDC__ *p0, int p1, int p2, int p3);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe HPEN__ *SetDrawPen(HDC__ *p0, UInt32 p1, uint p2, int p3, HPEN__ **p4);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe HPEN__ *L_WinExtCreatePen(uint p0, uint p1, tagLOGBRUSH *p2, UInt32 p3, uint *p4, int p5, char *p6);

    /// <summary>
    /// Single-precision trigonometry in radians. tanf below is the one FixEllipticalArcAngle uses.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern float cosf(float p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int SetWorldTransform(HDC__ *p0, tagXFORM *p1);

    /// <summary>
    /// Returns the fractional part and writes the integer part through p1, both with the sign of
    /// p0: modf(-2.75) returns -0.75 and stores -2.0.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe double modf(double p0, double *p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe HFONT__ *SetDrawFont(HDC__ *p0, tagLOGFONTW *p1, HFONT__ **p2);

    /// <summary>
    /// p2 is the number of points in p1, and Win32 draws nothing for fewer than two.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int Polyline(HDC__ *p0, tagPOINT *p1, int p2);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_FillBitmap(_BITMAPHANDLE *p0, uint p1);

    /// <summary>
    /// Releases one reference on a module from LoadLibraryW.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int FreeLibrary(HINSTANCE__ *p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawRoundRect(HDC__ *p0, HPEN__ *p1, HBRUSH__ *p2, double p3, double p4, double p5, double p6, double p7, double p8);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_CopyBitmapData(_BITMAPHANDLE *p0, _BITMAPHANDLE *p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern float tanf(float p0);

    /// <summary>
    /// p4 is the character count, so the string need not be null-terminated.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int TextOutW(HDC__ *p0, int p1, int p2, char *p3, int p4);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawRectangle(HDC__ *p0, HPEN__ *p1, HBRUSH__ *p2, double p3, double p4, double p5, double p6);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawLine(HDC__ *p0, HPEN__ *p1, double p2, double p3, double p4, double p5);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern float sinf(float p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe HBRUSH__ *SetDrawBrush(HDC__ *p0, uint p1, uint p2, ulong p3, HBRUSH__ **p4);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern int L_GetScreenDpiX();

    /// <summary>
    /// p3 is the maximum number of characters copied from p2. On success the destination is
    /// null-terminated.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int wcsncpy_s(char *p0, ulong p1, char *p2, ulong p3);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int AddDrawPolyDraw(HDC__ *p0, HPEN__ *p1, HBRUSH__ *p2, tagPOINT *p3, byte *p4, int p5, int p6);

    /// <summary>
    /// With p2 equal to 0, Win32 creates a new empty file with a unique name and writes its path to
    /// p3, which must hold MAX_PATH characters.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe uint GetTempFileNameW(char *p0, char *p1, uint p2, char *p3);

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void EndDrawPath(HDC__ *p0, int p1, int p2);

    /// <summary>
    /// MarshalAs U2 passes the char as an unsigned 16-bit value, matching the native wide
    /// character. The return points into p0, or is null when the character is absent.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe char *wcschr(char * p0, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U2)] char p1);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_WinDeleteObject(void *p0, int p1, char *p2);

    /// <summary>
    /// SetImageEffects calls this for the bi-level effect with a flag of 0.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int L_AutoBinaryBitmap(_BITMAPHANDLE *p0, uint p1);

    /// <summary>
    /// Returns 1 when the Open XML SDK can open the path read-only as a presentation and 0 when
    /// Open throws for any reason, such as a missing file or a package that is not a presentation.
    /// The document is closed at once, so the call only tests the file.
    /// </summary>
    internal static unsafe int IsPptxFile(char *pszFileName)
    {
        global::DocumentFormat.OpenXml.Packaging.PresentationDocument Pr = null;
        try
        {
            // new string(char*) copies up to the first null character, so pszFileName must be
            // null-terminated.
            Pr = global::DocumentFormat.OpenXml.Packaging.PresentationDocument.Open(new System.String(pszFileName), false);
        }
        catch (global::System.Exception)
        {
            return 0;
        }
        Pr.Close();
        return 1;
    }

    /// <summary>
    /// Loads the whole file into memory, opens that copy as a writable package and, when the part
    /// named by PptxOfficeResource.PrinterBinPart exists, deletes it together with the last
    /// relationship of type PrinterRelationshipType held by the part at PrinterPart. The edits stay
    /// in memory unless CheckIfTempFile reports the path as a temporary file; in that case the file
    /// on disk is replaced by the edited copy and the method returns what IsPptxFile says about it.
    /// Every other path that returns normally gives 0. A failure to open the package closes the
    /// file and rethrows.
    /// </summary>
    internal static unsafe int FixSdkOpenProb(char *pszFileName)
    {
        global::System.IO.Packaging.Package oPackage = null;
        global::System.Collections.Generic.IEnumerator<global::System.IO.Packaging.PackageRelationship> RelEnumerator;
        global::System.IO.FileStream fs;
        var memStream = new global::System.IO.MemoryStream();
        var nRet = default(int);
        global::System.IO.FileStream tempfs;
        System.IO.Packaging.PackageRelationship srcdocRel;
        System.IO.Packaging.PackagePart mainPart;
        System.Uri printerPartUri;
        System.IO.BinaryReader br;
        var fileName = new System.String(pszFileName);
        // The stream is opened read/write and stays open until one of the exits below closes it.
        // This constructor's default sharing lets other readers in but blocks writers and deletes.
        fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
        br = new System.IO.BinaryReader(fs);
        // Rewinds so that ReadBytes starts at the first byte of the file.
        br.BaseStream.Position = 0;
        System.Uri printerUri;
        bool bHas;
        // The whole file is copied into memStream so the package edits below work on the memory
        // copy, and the file on disk changes only if it is rewritten later.
        byte[] readfsBytes = br.ReadBytes((int)fs.Length);
        memStream.Write(readfsBytes, 0, (int)fs.Length);
        // Opening with ReadWrite is what allows parts and relationships to be deleted. On failure
        // the file stream is closed before the exception propagates.
        try { oPackage = System.IO.Packaging.Package.Open(memStream, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite); }
        catch { fs.Close(); throw; }
        if (oPackage != null)
        {
            // The part URI is relative and is taken from PptxOfficeResource as stored.
            printerPartUri = new System.Uri(global::PptxOfficeResource.PrinterBinPart, System.UriKind.Relative);
            bHas = oPackage.PartExists(printerPartUri);
            if (bHas)
            {
                printerUri = new System.Uri(global::PptxOfficeResource.PrinterPart, System.UriKind.RelativeOrAbsolute);
                mainPart = oPackage.GetPart(printerUri);
                srcdocRel = null;
                // Each pass overwrites srcdocRel, so when several relationships of the type exist
                // only the last one is removed below.
                RelEnumerator = mainPart.GetRelationshipsByType(global::PptxOfficeResource.PrinterRelationshipType).GetEnumerator();
                try
                {
                    while (RelEnumerator.MoveNext())
                    {
                        srcdocRel = RelEnumerator.Current;
                    }
                }
                finally
                { if (RelEnumerator != null) RelEnumerator.Dispose(); }
                // The part exists but no relationship of the type was found, so nothing is changed
                // or written and 0 is returned.
                if (srcdocRel == null)
                {
                    oPackage.Close();
                    fs.Close();
                    return nRet;
                }
                // Both are removed. Deleting the part alone would leave the relationship in the
                // source part pointing at a missing target.
                mainPart.DeleteRelationship(srcdocRel.Id);
                oPackage.DeletePart(printerPartUri);
            }
            // Closing the package writes its changes back into memStream, which is why this comes
            // before memStream is copied to disk. When no printer part was found, the copy is
            // unchanged but can still be written out below.
            oPackage.Close();
            // Only a path that CheckIfTempFile reports as temporary is overwritten. For any other
            // path the edited copy is dropped and 0 is returned.
            if (CheckIfTempFile(pszFileName) != 0)
            {
                // The file stream is closed before DeleteFileW so this process's own handle cannot
                // block the delete.
                fs.Close();
                DeleteFileW(pszFileName);
                // FileMode.Create recreates the file, and the whole of memStream is written from
                // offset 0, so the file ends up byte for byte the edited package.
                tempfs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                tempfs.Seek(0, System.IO.SeekOrigin.Begin);
                tempfs.Write(memStream.ToArray(), 0, (int)memStream.Length);
                tempfs.Close();
                // The rewritten file is checked by opening it as a presentation. Only a result of
                // 1 here lets the method return 1, through the code after this block.
                nRet = IsPptxFile(pszFileName);
                if (1 != nRet)
                {
                    return nRet;
                }
            }
        }
        fs.Close();

        return nRet;
    }

    /// <summary>
    /// Returns 1 when the package at the path has a package-level relationship of type
    /// DocumentRelationshipType whose target part can be opened as a stream, and 0 when no such
    /// relationship exists. Exceptions from Package.Open propagate as they are; an exception while
    /// resolving or opening the target part closes the package first.
    /// </summary>
    internal static unsafe int CheckPpxPackages(char *pszFileName)
    {
        global::System.IO.Packaging.Package oPackage = global::System.IO.Packaging.Package.Open(new System.String(pszFileName), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
        if (oPackage == null)
        {
            return 0;
        }
        global::System.Collections.Generic.IEnumerator<global::System.IO.Packaging.PackageRelationship> RelEnumerator;
        var Reader = default(global::System.Xml.XmlTextReader);
        // The lookup is made on the package itself, not on a part, so only root relationships
        // count.
        RelEnumerator = oPackage.GetRelationshipsByType(global::PptxOfficeResource.DocumentRelationshipType).GetEnumerator();
        try
        {
            // Only the first relationship of the type is examined.
            if (RelEnumerator.MoveNext())
            {
                global::System.IO.Packaging.PackageRelationship dRel = RelEnumerator.Current;
                System.Uri uri;
                // The target is resolved against the package root "/", so a relative target such
                // as ppt/presentation.xml becomes the part name /ppt/presentation.xml.
                uri = global::System.IO.Packaging.PackUriHelper.ResolvePartUri(new System.Uri("/", System.UriKind.Relative), dRel.TargetUri);
                // The reader exists only to prove that the part stream opens; no XML is read from
                // it before it is disposed.
                Reader = new global::System.Xml.XmlTextReader(oPackage.GetPart(uri).GetStream());
            }
        }
        catch { oPackage.Close(); throw; }
        finally
        { if (RelEnumerator != null) RelEnumerator.Dispose(); }
        // Reader stays null when the package has no relationship of the type.
        if (Reader == null)
        {
            oPackage.Close();
            if (oPackage != null)
                ((System.IDisposable)oPackage).Dispose();
            return 0;
        }
        ((System.IDisposable)Reader).Dispose();
        oPackage.Close();
        if (oPackage != null)
            ((System.IDisposable)oPackage).Dispose();
        return 1;
    }

    /// <summary>
    /// Typed wrapper that forwards dest, the fill value and count unchanged to L_MemorySet.
    /// MemorySetRect and MemorySetTextBox do the same and differ only in the pointer type they
    /// accept.
    /// </summary>
    internal static unsafe void MemorySetChars(char *dest, int c, ulong count)
    {
        L_MemorySet(dest, c, count);
    }

    /// <summary>
    /// A null pointer is a no-op. Otherwise the object's resource entry is removed under
    /// RT_GRAPHICS with the caller's line and file, the native GpGraphics stored in the wrapper's
    /// first field is deleted, and only then is the wrapper block released with GdipFree.
    /// </summary>
    internal static unsafe void FreeGraphics(int line, char *fileName, Gdiplus.Graphics *p)
    {
        if (p == null)
        {
            return;
        }
        L_ResourceRemove(RESOURCE_TYPE.RT_GRAPHICS, p, line, fileName);
        GdipDeleteGraphics(*((Gdiplus.GpGraphics**)p));
        // Freed last because the previous step read the native pointer out of this block.
        GdipFree(p);
        return;
    }

    internal static unsafe void MemorySetRect(tagRECTF *dest, int c, ulong count)
    {
        L_MemorySet(dest, c, count);
    }

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe void *_getFiberPtrId();

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern void _amsg_exit(int p0);

    /// <summary>
    /// Math.Abs throws OverflowException for int.MinValue instead of returning it, so
    /// abs(int.MinValue) throws.
    /// </summary>
    internal static int abs(int _X)
    {
        return global::System.Math.Abs(_X);
    }

    [global::System.Runtime.InteropServices.DllImport("ltnative", CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern void __security_init_cookie();

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern void Sleep(uint p0);

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern void _cexit();

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern void terminate();

    [global::System.Runtime.InteropServices.DllImport("ltnative", SetLastError=true, CallingConvention=global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [global::System.Security.SuppressUnmanagedCodeSecurityAttribute()]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS *p0);

    /// <summary>
    /// Fills both rectangles only for a p:grpSp element outside layout mode (bIsLayout equal to 0)
    /// whose group transform has both a child offset and child extents, and then returns 1. In
    /// every other case it returns 0 and leaves both rectangles untouched. Positions are converted
    /// from EMUs, 914400 per inch, to pixels at the resolutions in Pptx.Options, using the X
    /// resolution for Left and Width and the Y resolution for Top and Height.
    /// </summary>
    internal static int GetGrpDimensions(Pptx Pptx, DocumentFormat.OpenXml.OpenXmlElement Element, PptxManagedRect GrpSpDimensions, PptxManagedRect GrpSpChDimensions, int bIsLayout)
    {
        // Layout mode skips group scaling entirely, as does any element that is not a group shape.
        if (Element is global::DocumentFormat.OpenXml.Presentation.GroupShape && bIsLayout==0)
        {
            DocumentFormat.OpenXml.Presentation.GroupShapeProperties PrGrpSP = Element.GetFirstChild<global::DocumentFormat.OpenXml.Presentation.GroupShapeProperties>();
            if (PrGrpSP.TransformGroup.ChildOffset != null && PrGrpSP.TransformGroup.ChildExtents != null)
            {
                // Example: an offset y of 1828800 EMU at a vertical resolution of 96 gives 1828800
                // * 96 / 914400 = 192 pixels. Dividing by a double keeps the fractional part.
                GrpSpDimensions.Top = (long)PrGrpSP.TransformGroup.Offset.Y * (int)Pptx.Options.uYResolution / 914400d;
                GrpSpDimensions.Left = (long)PrGrpSP.TransformGroup.Offset.X * (int)Pptx.Options.uXResolution / 914400d;
                GrpSpDimensions.Width = (long)PrGrpSP.TransformGroup.Extents.Cx * (int)Pptx.Options.uXResolution / 914400d;
                GrpSpDimensions.Height = (long)PrGrpSP.TransformGroup.Extents.Cy * (int)Pptx.Options.uYResolution / 914400d;

                // Child offsets and extents are read as raw attribute strings named x, y, cx and
                // cy with no namespace, parsed with Convert.ToInt64 and scaled the same way: a cx
                // of 457200 at 96 dpi becomes 48.
                GrpSpChDimensions.Top = System.Convert.ToInt64(PrGrpSP.TransformGroup.ChildOffset.GetAttribute("y", "").Value) * (int)Pptx.Options.uYResolution / 914400d;
                GrpSpChDimensions.Left = System.Convert.ToInt64(PrGrpSP.TransformGroup.ChildOffset.GetAttribute("x", "").Value) * (int)Pptx.Options.uXResolution / 914400d;
                GrpSpChDimensions.Width = System.Convert.ToInt64(PrGrpSP.TransformGroup.ChildExtents.GetAttribute("cx", "").Value) * (int)Pptx.Options.uXResolution / 914400d;
                GrpSpChDimensions.Height = System.Convert.ToInt64(PrGrpSP.TransformGroup.ChildExtents.GetAttribute("cy", "").Value) * (int)Pptx.Options.uYResolution / 914400d;

                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Picks the Open XML part that matches Pptx.CurrentPart: the slide master, the layout reached
    /// through the slide part's SlideLayoutPart, or, for any other value, the slide part itself.
    /// </summary>
    internal static DocumentFormat.OpenXml.Packaging.OpenXmlPart GetCurrentPart(Pptx Pptx)
    {
        switch (Pptx.CurrentPart)
        {
            case _PPTXCURRENTPART.IS_MASTER:
                return Pptx.MyPptxSlide.PptxSlideMasterPart;
            case _PPTXCURRENTPART.IS_LAYOUT:
                return Pptx.MyPptxSlide.PptxSlidePart.SlideLayoutPart;
            default:
                return Pptx.MyPptxSlide.PptxSlidePart;
        }
    }

    /// <summary>
    /// Applies the a:blip effects of a picture to the native bitmap in a fixed order: luminance,
    /// then grayscale, then bi-level. A negative code from either of the first two stops processing
    /// and is returned, and the bi-level result is returned as it is. With no effect present the
    /// result is 1.
    /// </summary>
    internal static unsafe int SetImageEffects(DocumentFormat.OpenXml.Presentation.Picture Pict, _BITMAPHANDLE* pBitmap)
    {
        int RetVal = 1;

        DocumentFormat.OpenXml.Drawing.LuminanceEffect Lum;
        int Bright, Contrast;
        int bHasLum = 0;
        // Each effect is the first child of its type under the picture's a:blip, so BlipFill and
        // Blip must both be present.
        Lum = Pict.BlipFill.Blip.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.LuminanceEffect>();


        DocumentFormat.OpenXml.Drawing.Grayscale Graysc = Pict.BlipFill.Blip.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.Grayscale>();
        DocumentFormat.OpenXml.Drawing.BiLevel BiLev = Pict.BlipFill.Blip.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.BiLevel>();

        Contrast= 0;
        Bright = 0;
        if (Lum != null)
        {
            if (Lum.Brightness != null)
            {
                // Brightness and contrast are in thousandths of a percent, from -100000 to 100000,
                // and are mapped linearly onto -1000 to 1000: a brightness of 50000 gives (150000
                // * 2000 / 200000) - 1000 = 500. The intermediate product reaches at most
                // 400000000, which fits in an int.
                Bright = (((int)Lum.Brightness + 100000) * 2000 / (2 * 100000)) - 1000;
                bHasLum = 1;
            }
            if (Lum.Contrast != null)
            {
                Contrast = (((int)Lum.Contrast + 100000) * 2000 / (2 * 100000)) - 1000;
            }

            // A missing value stays 0, so a lone contrast still passes a brightness of 0 and the
            // reverse. The call is skipped only when neither attribute is set.
            if (Lum.Contrast != null || bHasLum != 0)
            {
                RetVal = L_ContBrightIntBitmap(pBitmap, Contrast, Bright, 0, 0);
                if (RetVal < 0)
                    return RetVal;
            }
        }
        if (Graysc != null)
        {
            RetVal = L_GrayScaleBitmap(pBitmap, 8);
            if (RetVal < 0)
                return RetVal;
        }
        if (BiLev != null)
        {
            // Bi-level conversion runs only when L_IsSupportLocked(0) returns 0. Otherwise RetVal
            // keeps the value from the earlier steps.
            if (L_IsSupportLocked(0) == 0)
            {
                RetVal = L_AutoBinaryBitmap(pBitmap, 0);
            }
        }
        return RetVal;
    }

    /// <summary>
    /// Maps an angle on an ellipse with the given radii through atan((xRadius / yRadius) *
    /// tan(angle)), keeping both the quadrant and the number of full turns of the input. The angle
    /// is first brought into the range 0 to 360 while angleReset records the turns removed; the
    /// atan result is then folded back into the original quadrant, and angleReset is added back.
    /// Angles within 0.0001 of 0, 90, 180 or 270 after normalisation skip the formula, because tan
    /// is zero or unbounded there.
    /// </summary>
    internal static double FixEllipticalArcAngle(double xRadius, double yRadius, double dAngle)
    {
        double dAngleOld;
        double dAngleNew = dAngle;
        double k90 = 90.0;
        double k180 = 180.0;
        double k270 = 270.0;
        double k360 = 360.0;
        double kTolerance = 0.0001;
        double angleReset = 0;

        //
        // Keep the angle in the 0 to 360 degrees range
        //
        if (dAngle < 0)
        {
            // Example: -315 is raised once to 45, and angleReset becomes -360.
            do
            {
                dAngleNew += k360;
                angleReset -= k360;
            } while (dAngleNew < 0);
        }
        //
        if (dAngleNew >= k360)
        {
            do
            {
                dAngleNew -= k360;
                angleReset += k360;
            } while (dAngleNew >= k360);
        }
        //
        // Special cases
        //
        if ((System.Math.Abs(dAngleNew) > kTolerance) &&
            (System.Math.Abs(dAngleNew - k90) > kTolerance) &&
            (System.Math.Abs(dAngleNew - k180) > kTolerance) &&
            (System.Math.Abs(dAngleNew - k270) > kTolerance))
        {
            // dAngleOld keeps the normalised angle so the quadrant can still be chosen after atan
            // has replaced dAngleNew.
            dAngleOld = dAngleNew;

            // The same factor 3.142857 / 180 converts degrees to radians for tanf and converts the
            // Math.Atan result back to degrees. The result is narrowed to float at both ends.
            float tanAngle = tanf((float)(dAngleNew * 3.142857 / 180.0));
            dAngleNew = ((float)(System.Math.Atan((xRadius / yRadius) * tanAngle) * 180.0 / 3.142857));
            // Math.Atan returns an angle between -90 and 90 degrees. A negative result comes from
            // the second and fourth quadrants, where tan is negative, and is lifted by 90 before
            // the quadrant offset is added.
            if (dAngleNew < 0)
                dAngleNew += k90;
            // Trace with xRadius 2 and yRadius 1: 45 gives atan(2), about 63.4; 135 gives
            // atan(-2), about -63.4, lifted to 26.6 and offset by 90 to about 116.6; 315 gives
            // about 26.6 plus 270, or 296.6.
            if (dAngleOld > k270)
                dAngleNew += k270;
            else
                if (dAngleOld > k180)
                    dAngleNew += k180;
                else
                    if (dAngleOld > k90)
                        dAngleNew += k90;

            // Adding angleReset restores the full turns, so -315 with these radii ends at about
            // 63.4 - 360 = -296.6.
            dAngleNew = angleReset + dAngleNew;
        }
        else
        {
            // The special-case branch returns the caller's angle rather than the normalised one,
            // so -270 stays -270.
            dAngleNew = dAngle;
        }

        return dAngleNew;
    }

    /// <summary>
    /// Handles only formulas whose first space-separated token is val and returns the second token
    /// as an int: "val 25000" gives 25000. Any other formula returns -1.
    /// </summary>
    internal static unsafe int GetFormulaValue(Pptx Pptx, _MYSHAPE* pMyShape, string FormulaString)
    {
        string[] FormulaCompArray;
        char[] SplitChars = new char[1];
        SplitChars[0] = ' ';

        // The split is on single spaces, so two spaces in a row produce an empty token.
        FormulaCompArray = FormulaString.Split(SplitChars);

        if (FormulaCompArray[0] == "val")
            return System.Convert.ToInt32(FormulaCompArray[1]);

        return -1;
    }

    /// <summary>
    /// A null element leaves both outputs untouched. Otherwise the colour is split into R (low
    /// byte), G and B and written back in the same layout with the top byte cleared. When the
    /// element has an a:alpha child, its value in thousandths of a percent is scaled to 0 to 255:
    /// 50000 gives 0.5 * 255 = 127.5, truncated to 127. Without that child *AlphaVal keeps its
    /// value. The return is 1 in every case.
    /// </summary>
    internal static unsafe int UpdateColorValues(DocumentFormat.OpenXml.OpenXmlElement element, uint *rgb, byte* AlphaVal)
    {
        if (null == element)
            return 1;
        uint Rgb = *rgb;
        byte R = (byte)Rgb, G, B;
        B = (byte)(Rgb >> 16);
        G = (byte)((UInt16)Rgb >> 8);

        global::DocumentFormat.OpenXml.Drawing.Alpha AlphaEff = element.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.Alpha>();
        if (AlphaEff != null)
        {
            *AlphaVal = (byte)(((int)(uint)(((double)AlphaEff.Val) / 100000.0 * 255.0)) & 0xFF);
        }

        *((int*)rgb) = ((G << 8) | (B << 16) | R);
        return 1;
    }

    /// <summary>
    /// Resolves a DrawingML colour choice to a COLORREF-style value with red in the low byte. The
    /// choices are tested in this order: HSL, preset, hex RGB, percentage RGB, scheme, system. When
    /// none is set, the slide's background colour clBackColor is returned.
    /// </summary>
    internal static uint ParseDrawingPptxColor(Pptx Pptx, DocumentFormat.OpenXml.Drawing.ColorType ClrType)
    {
        // HSL components are rescaled to 0 to 255 before FromHSLA divides them back down. Hue is
        // in 60000ths of a degree, so 10800000 (180 degrees) becomes 127.5; saturation and
        // luminance are in thousandths of a percent.
        if (ClrType.HslColor != null)
            return FromHSLA(ClrType.HslColor.HueValue.Value * 255.0 / 21600000, ClrType.HslColor.SatValue.Value * 255.0 / 100000, ClrType.HslColor.LumValue.Value * 255.0 / 100000, 1.0);
        else
            if (ClrType.PresetColor != null)
            return RgbFromPreset(ClrType.PresetColor);
        else
                if (ClrType.RgbColorModelHex != null)
        {
            // Hex RRGGBB is reordered so red lands in the low byte: "1A2B3C" parses to 0x1A2B3C,
            // the green byte 0x2B stays in the middle, and the result is 0x3C2B1A.
            uint Rgb = (uint)int.Parse(ClrType.RgbColorModelHex.Val, System.Globalization.NumberStyles.AllowHexSpecifier);
            uint uRgb = ((byte)(((UInt16)Rgb) >> 8));
            uRgb = (uRgb << 8) | (uint)(byte)(Rgb >> 16) | ((uint)(byte)Rgb << 16);

            return uRgb;
        }
        else
                    if (ClrType.RgbColorModelPercentage != null)
            return RgbFromSCRGB(ClrType.RgbColorModelPercentage);
        else
                        if (ClrType.SchemeColor != null)
            return ParseSchemeColor(Pptx, ClrType.SchemeColor, ClrType.SchemeColor);
        else
                            if (ClrType.SystemColor != null)
            return GetSysColor(SystemColorIndex(ClrType.SystemColor.Val.Value));
        else
                                return Pptx.MyPptxSlide.clBackColor;
    }

    /// <summary>
    /// Converts hue, saturation and lightness given on a 0 to 255 scale into a COLORREF-style value
    /// with red in the low byte. It uses the two-level method: m2 is the upper and m1 the lower
    /// channel level, and the hue's sextant decides which channel takes m2, which takes m1 and
    /// which takes an interpolated level.
    /// </summary>
    internal static uint FromHSLA(double H, double S, double L, double A)
    {
        H = (H / 255.0);
        S = (S / 255.0);
        L = (L / 255.0);

        double m1, m2;
        double r, g, b;
        r = g = b = L;
        // Example: H 0, S 255, L 127.5 (pure red) scale to 0, 1 and 0.5, so m2 = (1 + 1) * 0.5 = 1
        // and m1 = 0. Sextant 0 gives r = 1 and g = b = 0, and the result is 0x0000FF.
        if (L <= 0.5f)
            m2 = ((S + 1.0) * L);
        else
            m2 = (S + L - S * L);
        // For non-negative S, m2 is positive unless L is 0, so only black keeps all three channels
        // at L. A saturation of 0 still yields grey, because m1 and m2 then both equal L.
        if (m2 > 0)
        {
            m1 = (L + L - m2);
            H = (H * 6);
            // sextant is the integer part of H * 6 and selects a 60-degree segment. m reduces to
            // (m2 - m1) times the fraction within that segment, and Mid1 and Mid2 are the falling
            // and rising levels built from it.
            int sextant = (int)H;
            double m = ((m2 - m1) / m2) * (H - sextant) * m2;
            double Mid2 = m + m1;
            double Mid1 = m2 - m;
            switch (sextant)
            {
                // Case 6 is reached only when H is exactly 1, which is 360 degrees, and is handled
                // like 0, so the hue wraps back to red.
                case 6:
                case 0:
                    r = m2;
                    g = Mid2;
                    b = m1;
                    break;
                case 1:
                    r = Mid1;
                    g = m2;
                    b = m1;
                    break;
                case 2:
                    r = m1;
                    g = m2;
                    b = Mid2;
                    break;
                case 3:
                    r = m1;
                    g = Mid1;
                    b = m2;
                    break;
                case 4:
                    r = Mid2;
                    g = m1;
                    b = m2;
                    break;
                case 5:
                    r = m2;
                    g = m1;
                    b = Mid1;
                    break;
            }
        }

        // Each channel is scaled back to 0 to 255, truncated and masked to one byte, then packed
        // with red in the low byte, green in bits 8 to 15 and blue in bits 16 to 23.
        return (uint)(((UInt32)((g * 255.0)) & 0xFF) << 8) + (uint)(((UInt32)((b * 255.0)) & 0xFF) << 16) + (uint)((UInt32)((r * 255.0)) & 0xFF);
    }

    /// <summary>
    /// Scales each a:scrgbClr component, given in thousandths of a percent, to 0 to 255 with
    /// integer division and packs the result with red in the low byte.
    /// </summary>
    internal static uint RgbFromSCRGB(DocumentFormat.OpenXml.Drawing.RgbColorModelPercentage pSCRGB)
    {
        int B, G, R;

        // Example: 50000 gives 50000 * 255 / 100000 = 127. The product for 100000 is 25500000,
        // well inside int range.
        R = pSCRGB.RedPortion.Value * 255 / 100000;
        G = pSCRGB.GreenPortion.Value * 255 / 100000;
        B = pSCRGB.BluePortion.Value * 255 / 100000;
        return ((uint)(byte)B << 16) | ((uint)(byte)G << 8) | (uint)(byte)R;
    }

    /// <summary>
    /// Translates a scheme colour through the slide master's colour map. The logical names bg1,
    /// tx1, bg2, tx2, the six accents and the two hyperlink colours are replaced by the slot that
    /// the master's clrMap assigns to them, so a clrMap with bg1 set to "lt1" turns Background1
    /// into Light1. Any value the switch does not list is returned unchanged.
    /// </summary>
    internal static DocumentFormat.OpenXml.Drawing.SchemeColorValues GetMappedColorValue(Pptx Pptx, DocumentFormat.OpenXml.Drawing.SchemeColor SchemColor, DocumentFormat.OpenXml.Drawing.SchemeColor StyleSchemeColor)
    {
        DocumentFormat.OpenXml.Drawing.SchemeColorValues ScmClrVal;
        ScmClrVal = (DocumentFormat.OpenXml.Drawing.SchemeColorValues)SchemColor.Val;
        switch (ScmClrVal)
        {
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Background1:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.Background1.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Text1:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.Text1.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Background2:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.Background2.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Text2:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.Text2.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent1:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.Accent1.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent2:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.Accent2.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent3:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.Accent3.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent4:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.Accent4.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent5:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.Accent5.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent6:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.Accent6.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Hyperlink:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.Hyperlink.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.FollowedHyperlink:
                ScmClrVal = GetColorValueFromString(Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.ColorMap.FollowedHyperlink.InnerText);
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.PhColor:
                // phClr takes the value of StyleSchemeColor when one is given and otherwise stays
                // phClr. The dk1, lt1, dk2 and lt2 cases below return their own value.
                if (StyleSchemeColor != null)
                    ScmClrVal = (DocumentFormat.OpenXml.Drawing.SchemeColorValues)StyleSchemeColor.Val;
                else
                    ScmClrVal = (DocumentFormat.OpenXml.Drawing.SchemeColorValues)SchemColor.Val;
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Dark1:
                ScmClrVal = (DocumentFormat.OpenXml.Drawing.SchemeColorValues)SchemColor.Val;
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Light1:
                ScmClrVal = (DocumentFormat.OpenXml.Drawing.SchemeColorValues)SchemColor.Val;
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Dark2:
                ScmClrVal = (DocumentFormat.OpenXml.Drawing.SchemeColorValues)SchemColor.Val;
                break;
            case global::DocumentFormat.OpenXml.Drawing.SchemeColorValues.Light2:
                ScmClrVal = (DocumentFormat.OpenXml.Drawing.SchemeColorValues)SchemColor.Val;
                break;
        }
        return ScmClrVal;
    }

    /// <summary>
    /// Maps a clrMap attribute string such as dk1, bg1, accent3 or folHlink to its
    /// SchemeColorValues member by exact, case-sensitive comparison.
    /// </summary>
    internal static DocumentFormat.OpenXml.Drawing.SchemeColorValues GetColorValueFromString(string StrColor)
    {
        DocumentFormat.OpenXml.Drawing.SchemeColorValues ScmClrVal;

        // Any string that matches none of the names below, including null, falls back to Text1.
        ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Text1;

        if (StrColor == "dk1")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Dark1;
        }
        else
        if (StrColor == "bg1")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Background1;
        }
        else
            if (StrColor == "tx1")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Text1;
        }
        else
                if (StrColor == "lt1")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Light1;
        }
        else
                    if (StrColor == "bg2")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Background2;
        }
        else
                        if (StrColor == "dk2")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Dark2;
        }
        else
                            if (StrColor == "tx2")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Text2;
        }
        else
                                if (StrColor == "lt2")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Light2;
        }
        else
                                    if (StrColor == "accent1")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent1;
        }
        else
                                        if (StrColor == "accent2")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent2;
        }
        else
                                            if (StrColor == "accent3")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent3;
        }
        else
                                                if (StrColor == "accent4")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent4;
        }
        else
                                                    if (StrColor == "accent5")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent5;
        }
        else
                                                        if (StrColor == "accent6")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Accent6;
        }
        else
                                                            if (StrColor == "hlink")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Hyperlink;
        }
        else
                                                                if (StrColor == "folHlink")
        {
            ScmClrVal = DocumentFormat.OpenXml.Drawing.SchemeColorValues.FollowedHyperlink;
        }
        return ScmClrVal;
    }

    /// <summary>
    /// Splits a COLORREF-style value (red in the low byte) into hue, saturation and lightness, each
    /// written in the range 0 to 1. Lightness is the mean of the largest and smallest channel,
    /// saturation is their difference relative to lightness, and hue is counted in sixths of a turn
    /// and then divided by 6. All three outputs start at 0, so black leaves them all at 0 and a
    /// grey leaves hue and saturation at 0.
    /// </summary>
    internal static unsafe void RGB2HSL(uint rgb, double* pH, double* pS, double* pL)
    {
        double     r, g, b;

        r = (double)((Byte)rgb) / 255.0;
        g = (double)((Byte)(((UInt16)rgb) >> 8)) / 255.0;
        b = (double)((Byte)(rgb >> 16)) / 255.0;
        *pH = 0.0;
        *pS = 0.0;
        *pL = 0.0;
        // The largest and smallest of the three channels drive every later step.
        double max = (g > b) ? g : b;
        max = (max > r) ? max : r;
        double min = (g < b) ? g : b;
        min = (min < r) ? min : r;
        double mSum = min + max;
        double hSum = mSum / 2.0;

        *pL = hSum;

        if (hSum > 0.0)
        {
            double mDif = max - min;
            *pS = mDif;
            if (mDif > 0.0)
            {
                double surplus;

                // The divisor for saturation switches at lightness 0.5: max + min at or below it,
                // 2 - max - min above it.
                if (*pL <= 0.5)
                    surplus = mSum;
                else
                    surplus = 2.0 - max - min;

                *pS = mDif / surplus;

                double red_k = (max - r) / mDif;
                double green_k = (max - g) / mDif;
                double blue_k = (max - b) / mDif;

                // Example: 0x0080FF gives r = 1, g about 0.502 and b = 0, so L = 0.5 and S = 1.
                // Here r is max but g is not min, so H = (1 - (1 - 0.502)) / 6, about 0.084,
                // roughly 30 degrees. Pure red 0x0000FF takes the blue_k + 5 branch with blue_k =
                // 1 and comes out as hue 1.0.
                if (r == max)
                {
                    if (g == min)
                        *pH = (blue_k) + 5.0;
                    else
                        *pH = (1.0 - green_k);
                }
                else
                {
                    if (g == max)
                    {
                        if (b == min)
                            *pH = (red_k) + 1.0;
                        else
                            *pH = (3.0 - blue_k);
                    }
                    else
                    {
                        if (r == min)
                            *pH = (green_k) + 3.0;
                        else
                            *pH = (5.0 - red_k);
                    }
                }

                *pH = *pH / 6.0;
            }
        }
    }

    /// <summary>
    /// Like ParsePptxColor for the Color2Type choice, but with no scheme branch. Hex and system
    /// colours are parsed as hex text and passed to SwapRB, and a system colour uses the text of
    /// its a:sysClr lastClr attribute rather than a GetSysColor lookup. With no choice set, the
    /// slide background colour is returned.
    /// </summary>
    internal static uint ParsePptxColor2(Pptx Pptx, DocumentFormat.OpenXml.Drawing.Color2Type Clr2Type)
    {
        if (Clr2Type.HslColor != null)
            return FromHSLA(Clr2Type.HslColor.HueValue.Value * 255.0 / 21600000, Clr2Type.HslColor.SatValue.Value * 255.0 / 100000, Clr2Type.HslColor.LumValue.Value * 255.0 / 100000, 1.0);
        else
            if (Clr2Type.PresetColor != null)
            return RgbFromPreset(Clr2Type.PresetColor);
        else
                if (Clr2Type.RgbColorModelHex != null)
            return SwapRB((uint)int.Parse(Clr2Type.RgbColorModelHex.Val.InnerText, System.Globalization.NumberStyles.AllowHexSpecifier));
        else
                    if (Clr2Type.RgbColorModelPercentage != null)
            return RgbFromSCRGB(Clr2Type.RgbColorModelPercentage);
        else
                        if (Clr2Type.SystemColor != null)
            return SwapRB((uint)int.Parse(Clr2Type.SystemColor.LastColor.InnerText, System.Globalization.NumberStyles.AllowHexSpecifier));
        else
                            return Pptx.MyPptxSlide.clBackColor;
    }

    /// <summary>
    /// Uses the same order and conversions as ParseDrawingPptxColor: HSL, preset, hex, percentage,
    /// scheme and system, with the slide background colour as the fallback. A hex value "1A2B3C"
    /// again comes out as 0x3C2B1A.
    /// </summary>
    internal static uint ParsePptxColor(Pptx Pptx, DocumentFormat.OpenXml.Drawing.ColorType ClrType)
    {
        if (ClrType.HslColor != null)
            return FromHSLA(ClrType.HslColor.HueValue.Value * 255.0 / 21600000, ClrType.HslColor.SatValue.Value * 255.0 / 100000, ClrType.HslColor.LumValue.Value * 255.0 / 100000, 1.0);
        else
            if (ClrType.PresetColor != null)
            return RgbFromPreset(ClrType.PresetColor);
        else
                if (ClrType.RgbColorModelHex != null)
        {
            uint Rgb = (uint)int.Parse(ClrType.RgbColorModelHex.Val, System.Globalization.NumberStyles.AllowHexSpecifier);
            uint uRgb= ((byte)((ushort)Rgb >> 8));
            uRgb = (uRgb << 8) | (uint)((byte)(Rgb >> 16)) | ((uint)((byte)Rgb) << 16);
            return uRgb;
        }
        else
                    if (ClrType.RgbColorModelPercentage != null)
            return RgbFromSCRGB(ClrType.RgbColorModelPercentage);
        else
                        if (ClrType.SchemeColor != null)
            return ParseSchemeColor(Pptx, ClrType.SchemeColor, ClrType.SchemeColor);
        else
                            if (ClrType.SystemColor != null)
            return GetSysColor(SystemColorIndex(ClrType.SystemColor.Val.Value));
        else
                                return Pptx.MyPptxSlide.clBackColor;
    }

    /// <summary>
    /// Builds the inherited run properties for the current paragraph level into *pMyRunProp. It
    /// first fills the structure with L_MemorySet using 0 and a count of 144, then hands each
    /// source that applies to GetMyRunProperties in this order: the presentation default text style
    /// (non-placeholders only), then the master title, body or other style, then the list style of
    /// the matching layout placeholder shape. Pptx.nCurrentParagraphLevel is taken as 1-based; a
    /// level outside 1 to 9 matches no case at any step, so no source is applied.
    /// </summary>
    internal static unsafe void GetUpperRunStyles(Pptx Pptx, _MYRUNPROPERTIES* pMyRunProp)
    {
        DocumentFormat.OpenXml.Drawing.TextParagraphPropertiesType TxParagraph = null;
        DocumentFormat.OpenXml.Drawing.ListStyle ListStyle = null;
        DocumentFormat.OpenXml.Presentation.TextListStyleType DefaultTextStyle = null;

        DocumentFormat.OpenXml.Presentation.Presentation sPres = Pptx.PptxDoc.PresentationPart.Presentation;

        L_MemorySet(pMyRunProp, 0, 144);
        if (Pptx.bIsPlaceholder == global::DrawTypes.FALSE)
        {
            if (sPres.DefaultTextStyle != null)
            {
                switch (Pptx.nCurrentParagraphLevel - 1)
                {
                    case 0: TxParagraph = sPres.DefaultTextStyle.Level1ParagraphProperties; break;
                    case 1: TxParagraph = sPres.DefaultTextStyle.Level2ParagraphProperties; break;
                    case 2: TxParagraph = sPres.DefaultTextStyle.Level3ParagraphProperties; break;
                    case 3: TxParagraph = sPres.DefaultTextStyle.Level4ParagraphProperties; break;
                    case 4: TxParagraph = sPres.DefaultTextStyle.Level5ParagraphProperties; break;
                    case 5: TxParagraph = sPres.DefaultTextStyle.Level6ParagraphProperties; break;
                    case 6: TxParagraph = sPres.DefaultTextStyle.Level7ParagraphProperties; break;
                    case 7: TxParagraph = sPres.DefaultTextStyle.Level8ParagraphProperties; break;
                    case 8: TxParagraph = sPres.DefaultTextStyle.Level9ParagraphProperties; break;
                }
                if (TxParagraph != null)
                {
                    // Only the a:defRPr child of the level properties is read; other children of
                    // the level are ignored here.
                    var DefRunProperties = TxParagraph.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.DefaultRunProperties>();
                    if (DefRunProperties != null)
                    {
                        GetMyRunProperties(Pptx, DefRunProperties, pMyRunProp);
                    }
                }
            }
        }
        else
        {
            if (Pptx.CurrentPlaceholder.Type != null)
            {
                if ((global::DocumentFormat.OpenXml.Presentation.PlaceholderValues)Pptx.CurrentPlaceholder.Type == global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.SubTitle)
                {
                    // Subtitle placeholders get lfHeight -32 before the master and layout styles
                    // are applied. In LOGFONT a negative height is a character height rather than
                    // a cell height.
                    pMyRunProp->LogFont.lfHeight = -32;
                }
            }
        }

        if (Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles != null)
        {
            // Title and centred-title placeholders take the master's title style. Placeholders
            // with no type, body placeholders and subtitle placeholders take the body style, and
            // only non-placeholders take the other style. A placeholder of any other type, such as
            // a footer, gets no master style at this step.
            if (Pptx.bIsPlaceholder != global::DrawTypes.FALSE && Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles.TitleStyle != null
                && Pptx.CurrentPlaceholder.Type != null
                && ((DocumentFormat.OpenXml.Presentation.PlaceholderValues)Pptx.CurrentPlaceholder.Type == global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Title || (global::DocumentFormat.OpenXml.Presentation.PlaceholderValues)Pptx.CurrentPlaceholder.Type == global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.CenteredTitle))
            {
                DefaultTextStyle = Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles.TitleStyle;
            }
            else
            {
                if (Pptx.bIsPlaceholder != global::DrawTypes.FALSE && (Pptx.CurrentPlaceholder.Type == null || (global::DocumentFormat.OpenXml.Presentation.PlaceholderValues)Pptx.CurrentPlaceholder.Type == global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Body || (global::DocumentFormat.OpenXml.Presentation.PlaceholderValues)Pptx.CurrentPlaceholder.Type == global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.SubTitle) && Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles.BodyStyle != null)
                {
                    DefaultTextStyle = Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles.BodyStyle;
                }
                else
                {
                    if (Pptx.bIsPlaceholder == global::DrawTypes.FALSE && Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles.OtherStyle != null)
                    {
                        DefaultTextStyle = Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles.OtherStyle;
                    }
                }
            }
            if (DefaultTextStyle != null)
            {
                switch (Pptx.nCurrentParagraphLevel - 1)
                {
                    case 0: TxParagraph = DefaultTextStyle.Level1ParagraphProperties; break;
                    case 1: TxParagraph = DefaultTextStyle.Level2ParagraphProperties; break;
                    case 2: TxParagraph = DefaultTextStyle.Level3ParagraphProperties; break;
                    case 3: TxParagraph = DefaultTextStyle.Level4ParagraphProperties; break;
                    case 4: TxParagraph = DefaultTextStyle.Level5ParagraphProperties; break;
                    case 5: TxParagraph = DefaultTextStyle.Level6ParagraphProperties; break;
                    case 6: TxParagraph = DefaultTextStyle.Level7ParagraphProperties; break;
                    case 7: TxParagraph = DefaultTextStyle.Level8ParagraphProperties; break;
                    case 8: TxParagraph = DefaultTextStyle.Level9ParagraphProperties; break;
                }
                if (TxParagraph != null)
                {
                    var DefRunProperties = TxParagraph.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.DefaultRunProperties>();
                    if (DefRunProperties != null)
                    {
                        GetMyRunProperties(Pptx, DefRunProperties, pMyRunProp);
                    }
                }
            }
        }
        // The last and most specific source is the list style on the layout placeholder shape of
        // the same type. Slide-number placeholders and types not listed leave ListStyle null.
        if (Pptx.bIsPlaceholder != global::DrawTypes.FALSE && Pptx.CurrentPlaceholder.Type != null)
        {
            switch ((DocumentFormat.OpenXml.Presentation.PlaceholderValues)Pptx.CurrentPlaceholder.Type)
            {
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Title:
                    {
                        // Each case reads the layout shape stored for its placeholder type on the
                        // slide and uses it only when the shape, its text body and its list style
                        // all exist.
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhTitle;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhTitle.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhTitle.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Body:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhBody;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhBody.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhBody.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.CenteredTitle:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhCenterTitle;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhCenterTitle.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhCenterTitle.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.SubTitle:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhSubTitle;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhSubTitle.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhSubTitle.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.DateAndTime:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhDateTime;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhDateTime.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhDateTime.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.SlideNumber:
                    {
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Footer:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhFooter;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhFooter.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhFooter.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Header:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.phHeader;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.phHeader.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.phHeader.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
            }
            if (ListStyle != null)
            {
                switch (Pptx.nCurrentParagraphLevel - 1)
                {
                    case 0: TxParagraph = ListStyle.Level1ParagraphProperties; break;
                    case 1: TxParagraph = ListStyle.Level2ParagraphProperties; break;
                    case 2: TxParagraph = ListStyle.Level3ParagraphProperties; break;
                    case 3: TxParagraph = ListStyle.Level4ParagraphProperties; break;
                    case 4: TxParagraph = ListStyle.Level5ParagraphProperties; break;
                    case 5: TxParagraph = ListStyle.Level6ParagraphProperties; break;
                    case 6: TxParagraph = ListStyle.Level7ParagraphProperties; break;
                    case 7: TxParagraph = ListStyle.Level8ParagraphProperties; break;
                    case 8: TxParagraph = ListStyle.Level9ParagraphProperties; break;
                }
                if (TxParagraph != null)
                {
                    var DefRunProperties = TxParagraph.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.DefaultRunProperties>();
                    if (DefRunProperties != null)
                    {
                        GetMyRunProperties(Pptx, DefRunProperties, pMyRunProp);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the inherited paragraph properties for the current level into MyParagProp through
    /// MergeParagProp, using the same sources and level mapping as GetUpperRunStyles with two
    /// differences: a subtitle placeholder gets no master body style, and non-placeholders get no
    /// master other style. MyParagProp is not reset first, so any value already in it stays unless
    /// a source sets that property.
    /// </summary>
    internal static void GetUpperParagraphStyles(Pptx Pptx, MyParagraphProperties MyParagProp)
    {
        DocumentFormat.OpenXml.Drawing.TextParagraphPropertiesType TxParagraph = null;
        DocumentFormat.OpenXml.Drawing.ListStyle ListStyle = null;
        DocumentFormat.OpenXml.Presentation.TextListStyleType DefaultTextStyle = null;

        DocumentFormat.OpenXml.Presentation.Presentation sPres = Pptx.PptxDoc.PresentationPart.Presentation;

        // Only non-placeholder text starts from the presentation-wide default text style.
        if (Pptx.bIsPlaceholder == global::DrawTypes.FALSE)
        {
            if (sPres.DefaultTextStyle != null)
            {
                switch (Pptx.nCurrentParagraphLevel - 1)
                {
                    case 0: TxParagraph = sPres.DefaultTextStyle.Level1ParagraphProperties; break;
                    case 1: TxParagraph = sPres.DefaultTextStyle.Level2ParagraphProperties; break;
                    case 2: TxParagraph = sPres.DefaultTextStyle.Level3ParagraphProperties; break;
                    case 3: TxParagraph = sPres.DefaultTextStyle.Level4ParagraphProperties; break;
                    case 4: TxParagraph = sPres.DefaultTextStyle.Level5ParagraphProperties; break;
                    case 5: TxParagraph = sPres.DefaultTextStyle.Level6ParagraphProperties; break;
                    case 6: TxParagraph = sPres.DefaultTextStyle.Level7ParagraphProperties; break;
                    case 7: TxParagraph = sPres.DefaultTextStyle.Level8ParagraphProperties; break;
                    case 8: TxParagraph = sPres.DefaultTextStyle.Level9ParagraphProperties; break;
                }
                // MergeParagProp ignores a null source, so a level with no properties adds
                // nothing.
                MergeParagProp(MyParagProp, TxParagraph);
            }
        }

        // For placeholders, the master's title or body style is the next layer; for
        // non-placeholders this whole block merges nothing.
        if (Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles != null)
        {
            if (Pptx.bIsPlaceholder != global::DrawTypes.FALSE && Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles.TitleStyle != null
                && Pptx.CurrentPlaceholder.Type != null
                && ((DocumentFormat.OpenXml.Presentation.PlaceholderValues)Pptx.CurrentPlaceholder.Type == global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Title || (global::DocumentFormat.OpenXml.Presentation.PlaceholderValues)Pptx.CurrentPlaceholder.Type == global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.CenteredTitle))
            {
                DefaultTextStyle = Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles.TitleStyle;
            }
            else
                if (Pptx.bIsPlaceholder != global::DrawTypes.FALSE && (Pptx.CurrentPlaceholder.Type == null || (global::DocumentFormat.OpenXml.Presentation.PlaceholderValues)Pptx.CurrentPlaceholder.Type == global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Body) && Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles.BodyStyle != null)
            {
                DefaultTextStyle = Pptx.MyPptxSlide.PptxSlideMasterPart.SlideMaster.TextStyles.BodyStyle;
            }
            if (DefaultTextStyle != null)
            {
                switch (Pptx.nCurrentParagraphLevel - 1)
                {
                    case 0: TxParagraph = DefaultTextStyle.Level1ParagraphProperties; break;
                    case 1: TxParagraph = DefaultTextStyle.Level2ParagraphProperties; break;
                    case 2: TxParagraph = DefaultTextStyle.Level3ParagraphProperties; break;
                    case 3: TxParagraph = DefaultTextStyle.Level4ParagraphProperties; break;
                    case 4: TxParagraph = DefaultTextStyle.Level5ParagraphProperties; break;
                    case 5: TxParagraph = DefaultTextStyle.Level6ParagraphProperties; break;
                    case 6: TxParagraph = DefaultTextStyle.Level7ParagraphProperties; break;
                    case 7: TxParagraph = DefaultTextStyle.Level8ParagraphProperties; break;
                    case 8: TxParagraph = DefaultTextStyle.Level9ParagraphProperties; break;
                }
                MergeParagProp(MyParagProp, TxParagraph);
            }
        }
        if (Pptx.bIsPlaceholder != global::DrawTypes.FALSE && Pptx.CurrentPlaceholder.Type != null)
        {
            switch ((DocumentFormat.OpenXml.Presentation.PlaceholderValues)Pptx.CurrentPlaceholder.Type)
            {
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Title:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhTitle;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhTitle.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhTitle.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Body:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhBody;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhBody.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhBody.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.CenteredTitle:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhCenterTitle;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhCenterTitle.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhCenterTitle.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.SubTitle:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhSubTitle;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhSubTitle.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhSubTitle.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.DateAndTime:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhDateTime;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhDateTime.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhDateTime.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.SlideNumber:
                    {
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Footer:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.PhFooter;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.PhFooter.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.PhFooter.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
                case global::DocumentFormat.OpenXml.Presentation.PlaceholderValues.Header:
                    {
                        MyPlaceholder pMyPH = Pptx.MyPptxSlide.Placeholders.phHeader;
                        if (pMyPH.LayoutShape != null && pMyPH.LayoutShape.TextBody != null && Pptx.MyPptxSlide.Placeholders.phHeader.LayoutShape.TextBody.ListStyle != null)
                        {
                            ListStyle = Pptx.MyPptxSlide.Placeholders.phHeader.LayoutShape.TextBody.ListStyle;
                        }
                        break;
                    }
            }
            if (ListStyle != null)
            {
                switch (Pptx.nCurrentParagraphLevel - 1)
                {
                    case 0: TxParagraph = ListStyle.Level1ParagraphProperties; break;
                    case 1: TxParagraph = ListStyle.Level2ParagraphProperties; break;
                    case 2: TxParagraph = ListStyle.Level3ParagraphProperties; break;
                    case 3: TxParagraph = ListStyle.Level4ParagraphProperties; break;
                    case 4: TxParagraph = ListStyle.Level5ParagraphProperties; break;
                    case 5: TxParagraph = ListStyle.Level6ParagraphProperties; break;
                    case 6: TxParagraph = ListStyle.Level7ParagraphProperties; break;
                    case 7: TxParagraph = ListStyle.Level8ParagraphProperties; break;
                    case 8: TxParagraph = ListStyle.Level9ParagraphProperties; break;
                }
                MergeParagProp(MyParagProp, TxParagraph);
            }
        }
    }

    /// <summary>
    /// Overlays one level of paragraph properties onto MyPfProp. Each attribute present in the
    /// source replaces the stored value, most of them as a Clone of the source value, and each
    /// absent attribute leaves the stored value alone, so calls made from the least to the most
    /// specific source end with the most specific value in place. Alignment and FontAlignment are
    /// assigned directly rather than cloned.
    /// </summary>
    internal static void MergeParagProp(MyParagraphProperties MyPfProp, DocumentFormat.OpenXml.Drawing.TextParagraphPropertiesType SrcPfProp)
    {
        if (SrcPfProp != null)
        {
            if (SrcPfProp.Alignment != null)
            {
                MyPfProp.ParagProp.Alignment = SrcPfProp.Alignment;
            }
            if (SrcPfProp.DefaultTabSize != null)
            {
                MyPfProp.ParagProp.DefaultTabSize= (DocumentFormat.OpenXml.Int32Value)SrcPfProp.DefaultTabSize.Clone();
            }
            if (SrcPfProp.EastAsianLineBreak != null)
            {
                MyPfProp.ParagProp.EastAsianLineBreak= (DocumentFormat.OpenXml.BooleanValue)SrcPfProp.EastAsianLineBreak.Clone();
            }
            if (SrcPfProp.FontAlignment != null)
            {
                MyPfProp.ParagProp.FontAlignment = SrcPfProp.FontAlignment;
            }
            if (SrcPfProp.Height != null)
            {
                MyPfProp.ParagProp.Height= (DocumentFormat.OpenXml.BooleanValue)SrcPfProp.Height.Clone();
            }
            if (SrcPfProp.Indent != null)
            {
                MyPfProp.ParagProp.Indent = (DocumentFormat.OpenXml.Int32Value)SrcPfProp.Indent.Clone();
            }
            if (SrcPfProp.LatinLineBreak != null)
            {
                MyPfProp.ParagProp.LatinLineBreak= (DocumentFormat.OpenXml.BooleanValue)SrcPfProp.LatinLineBreak.Clone();
            }
            if (SrcPfProp.LeftMargin != null)
            {
                MyPfProp.ParagProp.LeftMargin= (DocumentFormat.OpenXml.Int32Value)SrcPfProp.LeftMargin.Clone();
            }
            if (SrcPfProp.Level != null)
            {
                MyPfProp.ParagProp.Level= (DocumentFormat.OpenXml.Int32Value)SrcPfProp.Level.Clone();
            }
            if (SrcPfProp.LineSpacing != null)
            {
                MyPfProp.ParagProp.LineSpacing= (DocumentFormat.OpenXml.Drawing.LineSpacing)SrcPfProp.LineSpacing.Clone();
            }
            if (SrcPfProp.RightMargin != null)
            {
                MyPfProp.ParagProp.RightMargin= (DocumentFormat.OpenXml.Int32Value)SrcPfProp.RightMargin.Clone();
            }
            if (SrcPfProp.RightToLeft != null)
            {
                MyPfProp.ParagProp.RightToLeft= (DocumentFormat.OpenXml.BooleanValue)SrcPfProp.RightToLeft.Clone();
            }
            if (SrcPfProp.SpaceAfter != null)
            {
                MyPfProp.ParagProp.SpaceAfter= (DocumentFormat.OpenXml.Drawing.SpaceAfter)SrcPfProp.SpaceAfter.Clone();
            }
            if (SrcPfProp.SpaceBefore != null)
            {
                MyPfProp.ParagProp.SpaceBefore= (DocumentFormat.OpenXml.Drawing.SpaceBefore)SrcPfProp.SpaceBefore.Clone();
            }
            // Each bullet child is looked up as the first child of its type in the source level.
            var NoBullet = SrcPfProp.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.NoBullet>();
            var CharacterBullet = SrcPfProp.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.CharacterBullet>();
            var BulletFont = SrcPfProp.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.BulletFont>();
            var BulletFontText = SrcPfProp.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.BulletFontText>();
            var BulletColor = SrcPfProp.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.BulletColor>();
            var BulletColorText = SrcPfProp.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.BulletColorText>();
            var BPts = SrcPfProp.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.BulletSizePoints>();
            var BPercent = SrcPfProp.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.BulletSizePercentage>();
            var BAutoNum = SrcPfProp.GetFirstChild<global::DocumentFormat.OpenXml.Drawing.AutoNumberedBullet>();

            // Bullet elements follow the same rule: a found element replaces the stored one and a
            // missing one leaves it in place. A NoBullet stored from an earlier level therefore
            // stays even when a later level adds a character bullet, and ParagraphHasBullet then
            // reports no bullet.
            if (NoBullet != null) MyPfProp.NoBullet = NoBullet;
            if (CharacterBullet != null) MyPfProp.CharacterBullet = CharacterBullet;
            if (BulletFont != null) MyPfProp.BulletFont = BulletFont;
            if (BulletFontText != null) MyPfProp.BulletFontText = BulletFontText;
            if (BulletColor != null) MyPfProp.BulletColor = BulletColor;
            if (BulletColorText != null) MyPfProp.BulletColorText = BulletColorText;
            if (BPts != null) MyPfProp.BulletSizePoints = BPts;
            if (BPercent != null) MyPfProp.BulletSizePercentage = BPercent;
            if (BAutoNum != null) MyPfProp.BulletAutoNum = BAutoNum;
        }


    }

    /// <summary>
    /// A null border passes a null outline to OutlineToLogPen, which then chooses the pen for a
    /// missing border.
    /// </summary>
    internal static tagLOGPEN GetTableBorderLogPen(Pptx Pptx, DocumentFormat.OpenXml.Drawing.ThemeableLineStyleType TblBorder)
    {
        DocumentFormat.OpenXml.Drawing.Outline Outline;

        if (TblBorder != null)
            Outline = TblBorder.Outline;
        else
            Outline = null;

        return OutlineToLogPen(Pptx, Outline);
    }


    /// <summary>
    /// Returns TRUE only when properties exist, NoBullet is absent, and at least one of
    /// CharacterBullet, BulletFont, BulletFontText, BulletColor or BulletColorText is set. Bullet
    /// size and auto-numbering alone do not make a bullet.
    /// </summary>
    internal static int ParagraphHasBullet(MyParagraphProperties MyParagProperties)
    {
        if ((MyParagProperties != null) && (MyParagProperties.NoBullet == null) && ((MyParagProperties.CharacterBullet != null) || (MyParagProperties.BulletFont != null) || (MyParagProperties.BulletFontText != null) || (MyParagProperties.BulletColor != null) || (MyParagProperties.BulletColorText != null)))
            return global::DrawTypes.TRUE;
        else
            return global::DrawTypes.FALSE;
    }

    /// <summary>
    /// Builds a bit set from zero-based row and column indices that records where a cell sits in
    /// the table: 64 for the first row, 256 for the last row, 32 for the first column, 128 for the
    /// last column, and 512, 1024, 4096 and 2048 for the top-right, top-left, bottom-left and
    /// bottom-right corners. In a 3 by 3 table, cell (0, 0) gets 64 | 32 | 2 | 1 | 1024 = 1123 and
    /// cell (2, 2) gets 256 | 128 | 2 | 1 | 2048 = 2435. In a one-row table every cell has both the
    /// first-row and the last-row bit.
    /// </summary>
    internal static uint GetAppliedFlags(DocumentFormat.OpenXml.Drawing.TableCell TblCell, int nRow, int nCol, int nTotalRows, int nTotalCols)
    {
        uint Flags = 0;
        Flags |= ((nRow == 0) ? 64u : 0u);
        Flags |= ((nRow == nTotalRows - 1) ? 256u : 0u);
        Flags |= ((nCol == 0) ? 32u : 0u);
        Flags |= ((nCol == nTotalCols - 1) ? 128u : 0u);
        // Exactly one row parity bit (2 for even rows, 8 for odd) and one column parity bit (1 for
        // even columns, 4 for odd) are set on every cell.
        Flags |= ((nRow % 2 == 0) ? 2u : 8u);
        Flags |= ((nCol % 2 == 0) ? 1u : 4u);
        // Corner bits are added on top of the edge bits, so a corner cell carries both.
        if (nRow == 0)
        {
            if (nCol == nTotalCols - 1)
            {
                Flags |= 512u;
            }
            if (nCol == 0)
            {
                Flags |= 1024u;
            }
        }
        if (nCol == 0)
        {
            if (nRow == nTotalRows - 1)
            {
                Flags |= 4096u;
            }
        }
        if ((nRow == nTotalRows - 1) && (nCol == nTotalCols - 1))
        {
            Flags |= 2048u;
        }
        return Flags;
    }

    /// <summary>
    /// Writes the element kind and returns 1 for p:sp or p:cxnSp. For anything else it returns 0
    /// and leaves *ElementType as it was.
    /// </summary>
    internal static unsafe int IsShapeOrConncetionShape(DocumentFormat.OpenXml.OpenXmlElement Element, _PPTX_ELEMENT_TYPE* ElementType)
    {
        if (Element is global::DocumentFormat.OpenXml.Presentation.Shape)
        {
            *ElementType = _PPTX_ELEMENT_TYPE._PPTX_SHAPE;
            return 1;
        }
        else
                if (Element is global::DocumentFormat.OpenXml.Presentation.ConnectionShape)
        {
            *ElementType = _PPTX_ELEMENT_TYPE._PPTX_CONNECTION_SHAPE;
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Collects the text of every a:r run reached along this path: the root, its first cSld, that
    /// element's first spTree, each sp in it, the shape's first txBody, each p and each r. Each
    /// Run.Value is appended to Pptx.AllRunTexts in document order. Value joins all descendant
    /// text, so a run whose a:t is "Hello " is added as "Hello " with its trailing space. Runs
    /// inside group shapes, graphic frames or fields are not reached, because only direct children
    /// with these names are followed.
    /// </summary>
    internal static void FixSpaceRuns(Pptx Pptx, DocumentFormat.OpenXml.Packaging.OpenXmlPart part)
    {
        System.Xml.Linq.XDocument PptDoc;
        // The parsed XDocument is cached as an annotation on the part, so later calls for the same
        // part reuse it instead of reading the part stream again.
        PptDoc = part.Annotation<System.Xml.Linq.XDocument>();
        if (PptDoc == null)
        {
            using (var streamReader = new System.IO.StreamReader(part.GetStream()))
            using (var xmlReader = System.Xml.XmlReader.Create(streamReader))
                PptDoc = System.Xml.Linq.XDocument.Load(xmlReader);
            part.AddAnnotation(PptDoc);
        }

        // Nothing is collected unless the root's first node is an element.
        if ((PptDoc.Root.FirstNode as System.Xml.Linq.XElement) != null)
        {
            var Csld = (System.Xml.Linq.XElement)PptDoc.Root.FirstNode;
            System.Xml.Linq.XElement Txbd;
            if (Csld != null)
            {
                for (; Csld != null; Csld = (System.Xml.Linq.XElement)Csld.NextNode)
                {
                    if (Csld.Name.LocalName == "cSld")
                    {
                        System.Xml.Linq.XElement Spte;
                        Spte = (System.Xml.Linq.XElement)Csld.FirstNode;
                        if (Spte != null)
                        {
                            for (; Spte != null; Spte = (System.Xml.Linq.XElement)Spte.NextNode)
                            {
                                if (Spte.Name.LocalName == "spTree")
                                {
                                    System.Xml.Linq.XElement Sp;
                                    Sp = (System.Xml.Linq.XElement)Spte.FirstNode;
                                    if (Sp != null)
                                    {
                                        for (; Sp != null; Sp = (System.Xml.Linq.XElement)Sp.NextNode)
                                        {
                                            if (Sp.Name.LocalName == "sp")
                                            {
                                                Txbd = (System.Xml.Linq.XElement)Sp.FirstNode;
                                                if (Txbd != null)
                                                {
                                                    for (; Txbd != null; Txbd = (System.Xml.Linq.XElement)Txbd.NextNode)
                                                    {
                                                        if (Txbd.Name.LocalName == "txBody")
                                                        {
                                                            System.Xml.Linq.XElement Paragraph;

                                                            Paragraph = (System.Xml.Linq.XElement)Txbd.FirstNode;
                                                            if (Paragraph != null)
                                                            {
                                                                for (; Paragraph != null; Paragraph = (System.Xml.Linq.XElement)Paragraph.NextNode)
                                                                {
                                                                    if (Paragraph.Name.LocalName == "p")
                                                                    {
                                                                        System.Xml.Linq.XElement Run;

                                                                        Run = (System.Xml.Linq.XElement)Paragraph.FirstNode;
                                                                        if (Run != null)
                                                                        {
                                                                            for (; Run != null; Run = (System.Xml.Linq.XElement)Run.NextNode)
                                                                            {
                                                                                if (Run.Name.LocalName == "r")
                                                                                {
                                                                                    // AllRunTexts is only appended to here, so texts
                                                                                    // from several parts or repeated calls accumulate.
                                                                                    Pptx.AllRunTexts.Add(Run.Value);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            // Only the first txBody of a shape is read. This
                                                            // break leaves the shape's child loop once it has
                                                            // been processed, and the breaks below do the same
                                                            // for spTree and cSld.
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }
        return;
    }

    internal static unsafe void MemorySetTextBox(_MYPPTXTEXTBOX *dest, int c, ulong count)
    {
        L_MemorySet(dest, c, count);
    }

    /// <summary>
    /// Typed wrapper over L_MemoryCopy, with the destination first. The pointer that L_MemoryCopy
    /// returns is discarded.
    /// </summary>
    internal static unsafe void MemoryCopyChars(char *dest, char *src, ulong count)
    {
        L_MemoryCopy(dest, src, count);
    }

}
