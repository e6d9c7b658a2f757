/*
 * Stores paragraph indents; GetNextTabPosition treats hanging and firstLine as extra tab stops.
 */
using System.Runtime.CompilerServices;

namespace DocXFilter
{
	internal class DocxPrIndentation
	{
		internal int left;

		internal int right;

		internal int firstLine;

		internal int hanging;

		internal int indentType;
	}
}
