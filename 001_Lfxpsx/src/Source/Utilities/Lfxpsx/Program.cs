/*
 * Picks a remove-page or save-image utility from the first argument, fills its fields from the
 * rest, runs it and turns its result into the exit code.
 */
using System;
using System.IO;

namespace SOLTATRO.FieldWorks.Lfxpsx
{
	/// <summary>
	/// The start: sets a utility's public fields from the arguments and runs it (Windows only: WPF).
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			XpsUtility utility;
			if (args.Length == 3 && args[0] == "remove")
				utility = new RemoveXpsPage { m_FileName = args[1], m_pageToRemove = int.Parse(args[2]) };
			else if (args.Length == 8 && args[0] == "image")
				utility = new SaveXpsPngPage
				{
					m_fileName = args[1],
					m_imageFile = Path.GetFullPath(args[2]),
					m_imageWidth = int.Parse(args[3]),
					m_imageHeight = int.Parse(args[4]),
					m_xDPI = int.Parse(args[5]),
					m_yDPI = int.Parse(args[6]),
					m_bUseImageDPI = int.Parse(args[7])
				};
			else
			{
				Console.Error.WriteLine("usage: Lfxpsx remove FILE.xps PAGE");
				Console.Error.WriteLine("       Lfxpsx image OUT.xps IMAGE WIDTH HEIGHT XDPI YDPI USEIMAGEDPI(0|1)");
				// Exit code 2 marks a usage error, apart from 1 for a failed run.
				return 2;
			}
			int result = utility.Run();
			Console.WriteLine(result == 1 ? "done" : "failed");
			// A result of 1 gives exit code 0; any other, including the 0 that Run returns when
			// the work throws, gives 1.
			return result == 1 ? 0 : 1;
		}
	}
}
