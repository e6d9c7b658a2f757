// Stand-in for the drawing engine ltdrw's types: the handles a part passes to the engine (opaque: the
// recording engine of stubs/native/engine.c behind them), its enums, and the font and text-path records.
using System.Runtime.InteropServices;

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

// A text outline made by GetDrawStringPath (opaque).
public struct _DRAWSTRINGPATH { }

public enum DRAWTEXTALIGN { Near = 0, Center = 1, Far = 2 }

public enum DRAWCOMBINEMODE { Replace = 0, Intersect = 1, Union = 2, Xor = 3, Exclude = 4, Complement = 5 }
