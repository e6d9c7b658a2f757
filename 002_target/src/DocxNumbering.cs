/*
 * Links a numId to its abstract numbering, by abstractNumId and by object, plus level overrides.
 */
using System.Runtime.CompilerServices;

namespace DocXFilter
{
	internal class DocxNumbering
	{
		internal int abstractNumId;

		internal int numId;

		internal DocxAbstractNumbering abstractNum;

		internal DocxLevelOverride[] lvlOverride;
	}
}
