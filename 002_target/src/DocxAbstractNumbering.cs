/*
 * Groups numbering ids, an array of DocxLevel entries and numStyleLink.
 */
using System.Runtime.CompilerServices;

namespace DocXFilter
{
	internal class DocxAbstractNumbering
	{
		internal int abstractNumId;

		internal int numId;

		internal DocxLevel[] levels;

		internal string numStyleLink;
	}
}
