// Stand-in for the drawing engine ltdrw: the host's handle on the native recording engine (stubs/native/engine.c).
// It creates an engine, hands its pointer to a part's start, and reads back the calls the part drew on it.
using System;
using System.Runtime.InteropServices;

public sealed unsafe class RecordingEngine : IDisposable
{
    [DllImport("ltnative")] static extern int L_Drw_Create(int type, void** engine);
    [DllImport("ltnative")] static extern int L_Drw_Destroy(void* engine);
    [DllImport("ltnative")] static extern IntPtr L_Drw_GetRecord(void* engine);

    public void* Handle { get; private set; }

    public RecordingEngine()
    {
        void* engine;
        L_Drw_Create(0, &engine);
        Handle = engine;
    }

    /// <summary>The calls drawn so far, one line each.</summary>
    public string[] Calls => Marshal.PtrToStringUTF8(L_Drw_GetRecord(Handle)).Split('\n', StringSplitOptions.RemoveEmptyEntries);

    public void Dispose()
    {
        L_Drw_Destroy(Handle);
        Handle = null;
    }
}
