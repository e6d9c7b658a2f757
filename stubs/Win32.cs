// Stand-in for the Win32 types (wingdi.h) that the parts name: the same layouts, no behaviour.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public unsafe struct tagLOGFONTA
{
    public int lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
    public byte lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
    public fixed sbyte lfFaceName[32];
}

[StructLayout(LayoutKind.Sequential)]
public struct tagPOINT
{
    public int x, y;
}

[StructLayout(LayoutKind.Sequential)]
public struct tagLOGPEN
{
    public uint lopnStyle;
    public tagPOINT lopnWidth;
    public uint lopnColor;
}

[StructLayout(LayoutKind.Sequential)]
public struct tagRGBQUAD
{
    public byte rgbBlue, rgbGreen, rgbRed, rgbReserved;
}
