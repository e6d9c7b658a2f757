// Stand-in for the GDI+ flat API types (gdiplus.h) the parts name: opaque handles, the Status codes, the start-up
// structures and Gdiplus::Graphics, whose first field is its native GpGraphics pointer.
using System.Runtime.InteropServices;

namespace Gdiplus
{
    public enum Status
    {
        Ok = 0,
        GenericError = 1,
        InvalidParameter = 2,
        OutOfMemory = 3,
        FileNotFound = 10
    }

    public struct GpImage { private int unused; }
    public struct GpGraphics { private int unused; }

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

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct Graphics
    {
        public GpGraphics* nativeGraphics;
        public Status lastResult;
    }
}
