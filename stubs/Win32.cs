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

// Handles and structures named by 003_CLR's declarations (windef.h, wingdi.h, winnt.h).
public struct HRGN__ { public int unused; }
public struct HPALETTE__ { public int unused; }
public struct HINSTANCE__ { public int unused; }

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public unsafe struct tagLOGFONTW
{
    public int lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
    public byte lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
    public fixed char lfFaceName[32];
}

[StructLayout(LayoutKind.Sequential)]
public struct tagRECT
{
    public int left, top, right, bottom;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct tagTEXTMETRICW
{
    public int tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth, tmMaxCharWidth,
        tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
    public char tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar;
    public byte tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet;
}

[StructLayout(LayoutKind.Sequential)]
public struct tagSIZE
{
    public int cx, cy;
}

[StructLayout(LayoutKind.Sequential)]
public struct tagXFORM
{
    public float eM11, eM12, eM21, eM22, eDx, eDy;
}

[StructLayout(LayoutKind.Sequential)]
public struct tagLOGBRUSH
{
    public uint lbStyle;
    public uint lbColor;
    /// <summary>
    /// This is always 64-bit here, while wingdi.h declares lbHatch as ULONG_PTR, which is
    /// pointer-sized, so this layout matches the real one only in 64-bit processes.
    /// </summary>
    public ulong lbHatch;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _EXCEPTION_POINTERS
{
    public void* ExceptionRecord;
    public void* ContextRecord;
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
