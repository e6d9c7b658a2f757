// The host's side of the PPTX filter (003_CLR): one slide at 96 dpi, each result printed on a line.
using System;

static partial class Program
{
    static int Pptx(string file, int page, string outDocx)
    {
        var filter = new PptxFilter();
        int ret = filter.LoadSlide(file, page, 96);
        foreach (string line in filter.Results)
            Console.WriteLine(line);
        if (ret != 0)
        {
            Console.Error.WriteLine(filter.Error);
            return 1;
        }
        return 0;
    }
}
