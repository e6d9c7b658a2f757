/*
 * Holds twelve boolean flags for the horizontal and vertical bands, the first and last rows and
 * columns, and the four corner cells.
 */
using System.Runtime.CompilerServices;

namespace DocXFilter
{
	internal class DocxConditionalFormatStyle
	{
		internal bool band1Horz;

		internal bool band1Vert;

		internal bool band2Horz;

		internal bool band2Vert;

		internal bool firstCol;

		internal bool firstRow;

		internal bool lastCol;

		internal bool lastRow;

		internal bool neCell;

		internal bool nwCell;

		internal bool seCell;

		internal bool swCell;

		/// <summary>
		/// Overwrites every flag on des with this object's value, so a flag that is false here also
		/// becomes false on des; des must not be null.
		/// </summary>
		internal void CopyTo(DocxConditionalFormatStyle des)
		{
			des.band1Horz = this.band1Horz;
			des.band1Vert = this.band1Vert;
			des.band2Horz = this.band2Horz;
			des.band2Vert = this.band2Vert;
			des.firstCol = this.firstCol;
			des.firstRow = this.firstRow;
			des.lastCol = this.lastCol;
			des.lastRow = this.lastRow;
			des.neCell = this.neCell;
			des.nwCell = this.nwCell;
			des.seCell = this.seCell;
			des.swCell = this.swCell;
		}
	}
}
