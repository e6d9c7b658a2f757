/*
 * Column layout: count, separator flag and a per-column array, plus the current column and pen
 * position.
 */
using System.Runtime.CompilerServices;

namespace DocXFilter
{
	internal class DocxSectCols
	{
		internal int count;

		internal bool separator;

		internal DocxSectCol[] col;

		internal int curCol;

		internal double curPosX;

		internal double curPosY;
	}
}
