/*
 * Describes one font by name, alternate name, panose1 bytes, pitch, charset, family and four
 * pszEmbed strings; next chains fonts into a singly linked list.
 */
using System.Runtime.CompilerServices;

namespace DocXFilter
{
	internal class DocxFont
	{
		internal string name;

		internal string altName;

		internal byte[] panose1;

		internal byte pitch;

		internal byte charSet;

		internal byte fontFamily;

		internal string pszEmbedRegularFont;

		internal string pszEmbedBoldFont;

		internal string pszEmbedItalicFont;

		internal string pszEmbedBoldItalicFont;

		internal DocxFont next;
	}
}
