// The host's part: dotnet run --project example -- FILE [PAGE] [OUT.docx]
// Picks the filter by the file's extension, calls that part's start and prints what came back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

static partial class Program
{
    // The filters joined so far, by extension: (file, 1-based page, OUT.docx or null) -> exit code.
    static readonly Dictionary<string, Func<string, int, string, int>> Filters = new Dictionary<string, Func<string, int, string, int>>(StringComparer.OrdinalIgnoreCase)
    {
        [".pptx"] = Pptx,
        [".docx"] = Docx,
        [".xlsx"] = Xlsx,
    };

    static int Main(string[] args)
    {
        if (args.Length < 1 || args.Length > 3)
        {
            Console.Error.WriteLine("usage: example FILE [PAGE] [OUT.docx]");
            return 2;
        }
        string handled = Filters.Count == 0 ? "none yet" : string.Join(", ", Filters.Keys);
        if (!Filters.TryGetValue(Path.GetExtension(args[0]), out var filter))
        {
            Console.Error.WriteLine($"{args[0]}: unknown file type; the file types handled so far: {handled}");
            return 2;
        }
        if (!File.Exists(args[0]))
        {
            Console.Error.WriteLine($"{args[0]}: no such file");
            return 2;
        }
        int page = 1;
        if (args.Length > 1 && !int.TryParse(args[1], out page))
        {
            Console.Error.WriteLine($"{args[1]}: not a page number");
            return 2;
        }
        return filter(args[0], page, args.Length > 2 ? args[2] : null);
    }
}
