// The XLSX filter (004_csXlxxWindows) joined to the host: loads one page and prints what the filter computed,
// then the calls it made on the drawing engine.
using System;

static partial class Program
{
    static unsafe int Xlsx(string file, int page, string outDocx)
    {
        using var engine = new RecordingEngine();
        using var filter = new XlsxWindows.XlsxFilter();
        if (filter.LoadPage(file, page, engine.Handle) < 0)
        {
            Console.Error.WriteLine(filter.Error);
            return 1;
        }
        foreach (string line in filter.Results)
            Console.WriteLine(line);
        foreach (string call in engine.Calls)
            Console.WriteLine("engine: " + call);
        return outDocx == null ? 0 : SaveDocx(engine.Calls, filter.PagePixelWidth, filter.PagePixelHeight, (int)filter.Dpi, outDocx);
    }
}
