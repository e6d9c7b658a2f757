/*
 * Holds the first, default and even DocxHeaderFooterRef slots, each created with the object and
 * readonly, so none is ever null.
 */
using System.Runtime.CompilerServices;

namespace DocXFilter
{
	internal class DocxHeaderFooter
	{
		internal readonly DocxHeaderFooterRef first = new DocxHeaderFooterRef();

		internal readonly DocxHeaderFooterRef @default = new DocxHeaderFooterRef();

		internal readonly DocxHeaderFooterRef even = new DocxHeaderFooterRef();
	}
}
