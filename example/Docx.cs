// The DOCX filter (002_target) joined to the host: reads the document and prints what was read, one line each.
using System;
using System.IO;
using DocXFilter;

static partial class Program
{
    static unsafe int Docx(string file, int page, string outDocx)
    {
        using (var engine = new RecordingEngine())
        {
            try
            {
                using (DocxFilter filter = DocxFilter.Open(file, 96, engine.Handle))
                {
                    foreach (string line in filter.Read)
                        Console.WriteLine(line);
                }
            }
            catch (Exception e) when (e is FileNotFoundException || e is InvalidDataException)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            foreach (string call in engine.Calls)
                Console.WriteLine(call);
        }
        return 0;
    }
}
