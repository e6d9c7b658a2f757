// Stand-in for the drawing engine ltdrw's types (stubs/native/engine.c records the calls): the engine and its
// pen, brush and font handles are opaque (only pointers are passed: 002/003 name them HDC__, HPEN__ ..., 004 names
// them ltdrw.Engine, ltdrw.DrawPen ...); its enums, and the font and text-path records the declarations name.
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

namespace ltdrw
{
    public struct Engine { }
    public struct DrawPen { }
    public struct Brush { }
    public struct GraphicsPath { }

    public enum EngineType { Default = 0 }

    public enum Alignment { Near = 0, Center = 1, Far = 2 }
}

// A document font: laid out as a LOGFONTW (the engine measures text from lfHeight, in pixels).
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public unsafe struct _DOC_LOGFONT
{
    public int lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
    public byte lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
    public fixed char lfFaceName[32];
}

public enum DRAWCOMBINEMODE { Replace = 0, Intersect = 1, Union = 2, Xor = 3, Exclude = 4, Complement = 5 }
