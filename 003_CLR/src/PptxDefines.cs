// The PPTX filter's own native types (its C++ structs and constants), as the code uses them.
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

internal static class DrawTypes
{
    public const int FALSE = 0;
    public const int TRUE = 1;
}

internal enum _PPTX_ELEMENT_TYPE
{
    _PPTX_SHAPE,
    _PPTX_CONNECTION_SHAPE,
}

// A run's character properties: the font (lfHeight first, -32 for a subtitle) and the colour.
[StructLayout(LayoutKind.Sequential, Size=144, CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct _MYRUNPROPERTIES { public tagLOGFONTW LogFont; public uint Color; public int bHasColor; }

[StructLayout(LayoutKind.Sequential, Size=8,  CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct _MYSHAPE { long data; }
[StructLayout(LayoutKind.Sequential, Size=8,  CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct _MYPPTXTEXTBOX { long data; }
[StructLayout(LayoutKind.Sequential, Size=16, CharSet=CharSet.Unicode)][NativeCppClass]
unsafe struct tagRECTF { long data; }
