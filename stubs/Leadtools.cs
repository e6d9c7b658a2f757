// Stand-in for the LEADTOOLS raster types the parts name. The layout is this stand-in's own, shared with
// stubs/native/ltnative.h: a bitmap is its size, its bits per pixel and its rows of pixels.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _BITMAPHANDLE
{
    public int Width;
    public int Height;
    public int BitsPerPixel;
    public int BytesPerLine;
    public byte* Data;
}

[StructLayout(LayoutKind.Sequential)]
public struct _SAVEFILEOPTIONA
{
    public uint uStructSize;
    public int Quality;
}

// A file handle of LEADTOOLS' redirected I/O (L_RedirectedOpen ...): opaque.
public struct L_HFILE__ { public int unused; }

// The kinds of resource LEADTOOLS' resource tracking (L_ResourceAdd / L_ResourceRemove) keeps.
public enum RESOURCE_TYPE
{
    RESOURCE_TYPE_FILE = 0,
    RT_GRAPHICS,
}
