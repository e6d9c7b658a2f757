// Stand-in for the drawing engine ltdrw's types: the engine handle (an HDC__ is the engine the parts draw on)
// and the string-path types of GetDrawStringPath.
public struct HDC__ { public int unused; }

// The alignment and the string path GetDrawStringPath takes: only named by declarations nothing calls.
public enum DRAWTEXTALIGN { }

public struct _DRAWSTRINGPATH { public int unused; }
