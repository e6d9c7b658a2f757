// Stand-in for the drawing engine ltdrw's types: the engine handle (an HDC__ is the engine the parts draw on)
// and the string-path types of GetDrawStringPath.
using System.Runtime.InteropServices;

public struct HDC__ { public int unused; }

public enum DRAWTEXTALIGN
{
    DRAWTEXTALIGN_NEAR,
    DRAWTEXTALIGN_CENTER,
    DRAWTEXTALIGN_FAR,
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _DRAWSTRINGPATH
{
    public int nPoints;
    public tagPOINT* pPoints;
    public byte* pTypes;
}
