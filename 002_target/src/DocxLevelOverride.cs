/*
 * Holds three ints: a level index, startOverride and updated.
 */
using System.Runtime.CompilerServices;

namespace DocXFilter
{
	internal class DocxLevelOverride
	{
		internal int lvlIndex;

		internal int startOverride;

		internal int updated;
	}
}
