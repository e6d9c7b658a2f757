// Stand-in for the filter host's callback tables, which the filters keep a pointer to: opaque here.
public struct _INFODISPATCH { public int unused; }
public struct _LOADDISPATCH { public int unused; }
