// Stand-in for the filter host's types: the dispatch tables a filter is handed (opaque here, only passed by
// pointer), the clip rectangle of the page margins and the rasterizing size mode.
using System.Runtime.InteropServices;

public struct _INFODISPATCH { }
public struct _LOADDISPATCH { }
public struct _DISPATCHEXTRA { }

[StructLayout(LayoutKind.Sequential)]
public struct _CLIPRECTD
{
    public double x, y, width, height;
}

public enum RASTERIZEDOC_SIZEMODE { None = 0, Fit = 1, FitAlways = 2, FitWidth = 3, FitHeight = 4 }
