/*
 * Pairs an Open XML numbering Level with an int counter, curNum.
 */
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml.Wordprocessing;

namespace DocXFilter
{
	internal class DocxLevel
	{
		internal int curNum;

		internal Level lvl;
	}
}
