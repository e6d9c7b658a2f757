// Stand-in for the GDI+ flat API types (gdiplusflat.h, gdiplustypes.h) that the parts declare: same layouts.
using System.Runtime.InteropServices;

namespace Gdiplus
{
    /// <summary>
    /// GDI+ also defines Win32Error, WrongState and Aborted (7 to 9) and codes above 10, which are
    /// unnamed here; FileNotFound keeps its real value.
    /// </summary>
    public enum Status { Ok, GenericError, InvalidParameter, OutOfMemory, ObjectBusy, InsufficientBuffer, NotImplemented, FileNotFound = 10 }
    public enum Unit { UnitWorld, UnitDisplay, UnitPixel, UnitPoint, UnitInch, UnitDocument, UnitMillimeter }
    /// <summary>
    /// GDI+ also names rotate and flip values 1 to 7; only 0 is named here.
    /// </summary>
    public enum RotateFlipType { RotateNoneFlipNone }
    public enum WrapMode { WrapModeTile, WrapModeTileFlipX, WrapModeTileFlipY, WrapModeTileFlipXY, WrapModeClamp }
    public enum ColorAdjustType { ColorAdjustTypeDefault, ColorAdjustTypeBitmap, ColorAdjustTypeBrush, ColorAdjustTypePen, ColorAdjustTypeText }
    public enum ColorMatrixFlags { ColorMatrixFlagsDefault, ColorMatrixFlagsSkipGrays, ColorMatrixFlagsAltGray }

    public struct GpGraphics { public int unused; }
    public struct GpImage { public int unused; }
    public struct GpPen { public int unused; }
    public struct GpBrush { public int unused; }
    public struct GpLineGradient { public int unused; }
    public struct GpImageAttributes { public int unused; }

    [StructLayout(LayoutKind.Sequential)]
    public struct Color { public int Argb; }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct ColorMatrix { public fixed float m[25]; }

    [StructLayout(LayoutKind.Sequential)]
    public struct Point { public int X, Y; }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct GdiplusStartupInput
    {
        public uint GdiplusVersion;
        public void* DebugEventCallback;
        public int SuppressBackgroundThread;
        public int SuppressExternalCodecs;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct GdiplusStartupOutput
    {
        public void* NotificationHook;
        public void* NotificationUnhook;
    }

    // The C++ wrapper classes: their first field is the flat API's object.
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Graphics { public GpGraphics* nativeGraphics; public Status lastResult; }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct ImageAttributes { public GpImageAttributes* nativeImageAttr; public Status lastResult; }
}
