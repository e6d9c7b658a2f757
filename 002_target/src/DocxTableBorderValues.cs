/*
 * One border's presence flag, Open XML border style, size, color and space; CopyTo overwrites all
 * five on des.
 */
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml.Wordprocessing;

namespace DocXFilter
{
	internal class DocxTableBorderValues
	{
		internal bool haveBorder;

		internal BorderValues value;

		internal int size;

		internal uint color;

		internal int space;

		/// <summary>
		/// Copies field by field; des must not be null.
		/// </summary>
		internal void CopyTo(DocxTableBorderValues des)
		{
			des.haveBorder = this.haveBorder;
			des.value = this.value;
			des.size = this.size;
			des.color = this.color;
			des.space = this.space;
		}
	}
}
