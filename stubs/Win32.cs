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

[StructLayout(LayoutKind.Sequential)]
public struct tagLOGBRUSH
{
    public uint lbStyle;
    public uint lbColor;
    public ulong lbHatch;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public unsafe struct tagLOGFONTW
{
    public int lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
    public byte lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
    public fixed char lfFaceName[32];
}

[StructLayout(LayoutKind.Sequential)]
public struct _SYSTEMTIME
{
    public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _SECURITY_ATTRIBUTES
{
    public uint nLength;
    public void* lpSecurityDescriptor;
    public int bInheritHandle;
}

// Opaque here: only passed by pointer.
[StructLayout(LayoutKind.Sequential, Size = 40)]
public struct _RTL_CRITICAL_SECTION { long data; }

// The C++ runtime's std::nothrow_t tag (operator new/delete overloads).
namespace std
{
    public struct nothrow_t { }
}
