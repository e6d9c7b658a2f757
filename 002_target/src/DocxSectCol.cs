/*
 * Width and following space of one section column, as doubles.
 */
using System.Runtime.CompilerServices;

namespace DocXFilter
{
	internal class DocxSectCol
	{
		internal double space;

		internal double width;
	}
}
