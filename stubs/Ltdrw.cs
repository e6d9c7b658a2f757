// Stand-in for the drawing engine ltdrw's types (stubs/native/engine.c records the calls): the engine and its
// pen, brush and font handles are opaque (only pointers are passed); text-path types as the declarations name them.
using System.Runtime.InteropServices;

public struct HDC__ { private int unused; }
public struct HPEN__ { private int unused; }
public struct HBRUSH__ { private int unused; }
public struct HFONT__ { private int unused; }

public enum DRAWTEXTALIGN
{
    DRAWTEXTALIGN_LEFT = 0,
    DRAWTEXTALIGN_CENTER = 1,
    DRAWTEXTALIGN_RIGHT = 2
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _DRAWSTRINGPATH
{
    public tagPOINT* points;
    public byte* types;
    public int count;
}
