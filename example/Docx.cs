// The DOCX filter (002_target) joined to the host: reads the document and prints what was read, one line each, then
// the page count and the drawing calls of page PAGE.
using System;
using System.IO;
using DocXFilter;

static partial class Program
{
    static unsafe int Docx(string file, int page, string outDocx)
    {
        int width = 0, height = 0;
        using (var engine = new RecordingEngine())
        {
            try
            {
                using (DocxFilter filter = DocxFilter.Open(file, 96, engine.Handle))
                {
                    foreach (string line in filter.Read)
                        Console.WriteLine(line);
                    // paginated, then page PAGE drawn: the engine's calls follow
                    Console.WriteLine($"pages {filter.PageCount}");
                    filter.DrawPage(page);
                    Console.WriteLine($"page {page}");
                    (width, height) = ((int)Math.Round(filter.PageWidth), (int)Math.Round(filter.PageHeight));
                }
            }
            catch (Exception e) when (e is FileNotFoundException || e is InvalidDataException || e is ArgumentOutOfRangeException)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            foreach (string call in engine.Calls)
                Console.WriteLine(call);
            return outDocx == null ? 0 : SaveDocx(engine.Calls, width, height, 96, outDocx);
        }
    }
}
