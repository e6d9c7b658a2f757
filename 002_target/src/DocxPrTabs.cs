/*
 * Heads a doubly linked DocxTab list; GetNextTabPosition walks it from first and expects ascending
 * tabPos.
 */
using System.Runtime.CompilerServices;

namespace DocXFilter
{
	internal class DocxPrTabs
	{
		internal DocxTab first;

		internal DocxTab last;

		internal int count;
	}
}
