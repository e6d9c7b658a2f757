/*
 * Keeps the first and last entries of a DocxSectPr chain linked through next.
 */
using System.Runtime.CompilerServices;

namespace DocXFilter
{
	internal class DocxSectPrList
	{
		internal DocxSectPr first;

		internal DocxSectPr last;
	}
}
