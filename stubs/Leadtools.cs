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

// A rectangle and a point of doubles, and a 2x3 affine matrix (LEADTOOLS kernel).
[StructLayout(LayoutKind.Sequential)]
public struct L_RECTD
{
    public double x, y, width, height;
}

[StructLayout(LayoutKind.Sequential)]
public struct L_POINTD
{
    public double x, y;
}

[StructLayout(LayoutKind.Sequential)]
public struct L_MATRIX
{
    public double M11, M12, M21, M22, OffsetX, OffsetY;
}

// A file opened by L_RedirectedOpen (opaque).
public struct L_HFILE__ { }

public enum L_LEADResourceDirectory { L_LEAD_OEM = 0 }

// The kinds of resources LEADTOOLS' leak tracker follows (L_ResourceAdd / L_ResourceRemove).
public enum RESOURCE_TYPE { RESOURCE_TYPE_FILE = 0, RESOURCE_CHART = 1, RESOURCE_XLSXDXF = 2, RT_GRAPHICS = 3 }

public enum L_LIBTYPE { }

public enum L_MEMORY_COMMAND { }
