/*
 * Parses a cell or range reference into one or two CellRef objects plus 0/1 flags, taking either
 * two endpoint strings and a sheet name, or one string such as Sheet1!A1:B2. Both Set overloads
 * fill the same public fields. cellRange has one element for a single cell and two for a range.
 * The flags are derived from each CellRef's noRow, cellRef and validRef. The constructors clear
 * sheetName before calling Set, so a string without a sheet prefix leaves it null.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Text;

namespace ChartsWindows
{
	internal class CellRange
	{
		public string sheetName;

		public CellRef[] cellRange;

		public int isSingleCell;

		public int wholeColumn;

		public int validRange;

		public CellRange(string rangeFrom, string rangeTo, string sheetname)
		{
			sheetName = null;
			Set(rangeFrom, rangeTo, sheetname);
		}

		public CellRange(string refStr)
		{
			sheetName = null;
			Set(refStr);
		}

		public void Set(string rangeFrom, string rangeTo, string sheetname)
		{
			// If either endpoint is null nothing is assigned, so the fields keep their earlier
			// values, or their defaults on construction.
			if (rangeFrom != null && rangeTo != null) {
				sheetName = sheetname;
				if (rangeFrom != rangeTo) {
					isSingleCell = 0;
					cellRange = new CellRef[2];
					cellRange[0] = new CellRef(rangeFrom);
					cellRange[1] = new CellRef(rangeTo);
					// A range counts as whole columns only when neither endpoint has a row number;
					// for example "A" and "C" both give noRow 1, so wholeColumn is 1.
					wholeColumn = (cellRange[0].noRow != 0 && cellRange[1].noRow != 0) ? 1 : 0;
					isSingleCell = (global::System.String.CompareOrdinal(cellRange[0].cellRef, cellRange[1].cellRef) == 0 && wholeColumn == 0) ? 1 : 0;
					validRange = (cellRange[0].validRef != 0 && cellRange[1].validRef != 0) ? 1 : 0;
				} else {
					isSingleCell = 1;
					cellRange = new CellRef[1];
					cellRange[0] = new CellRef(rangeFrom);
					validRange = cellRange[0].validRef;
				}
			}
		}

		public void Set(string refStr)
		{
			if (refStr != null) {
				int sheetEnd;
				int colonIndex = refStr.IndexOf(':');
				sheetEnd = refStr.IndexOf('!');
				if (sheetEnd > -1) {
					// For a quoted name such as 'My Sheet'!A1, sheetName becomes My Sheet and the
					// '!' is searched again after the closing quote, so a '!' inside the quotes is
					// not taken as the separator.
					if (refStr[0] == '\'') {
						int quoteEnd = refStr.IndexOf('\'', 1);
						sheetName = refStr.Substring(1, quoteEnd - 1);
						sheetEnd = refStr.IndexOf('!', quoteEnd + 1);
					} else {
						sheetName = refStr.Substring(0, sheetEnd);
					}
				}
				if (colonIndex > -1) {
					isSingleCell = 0;
					cellRange = new CellRef[2];
					// Without a '!' sheetEnd stays -1, so the substring starts at 0; "A1:B2"
					// yields "A1" and "B2".
					cellRange[0] = new CellRef(refStr.Substring(sheetEnd + 1, colonIndex - sheetEnd - 1));
					cellRange[1] = new CellRef(refStr.Substring(colonIndex + 1));
					wholeColumn = (cellRange[0].noRow != 0 && cellRange[1].noRow != 0) ? 1 : 0;
					// Endpoints that match exactly, as in "B2:B2", still give isSingleCell 1 even
					// though two CellRefs are stored.
					isSingleCell = (global::System.String.CompareOrdinal(cellRange[0].cellRef, cellRange[1].cellRef) == 0 && wholeColumn == 0) ? 1 : 0;
					validRange = (cellRange[0].validRef != 0 && cellRange[1].validRef != 0) ? 1 : 0;
					return;
				}
				isSingleCell = 1;
				cellRange = new CellRef[1];
				cellRange[0] = new CellRef(refStr.Substring(sheetEnd + 1));
				validRange = cellRange[0].validRef;
			}
		}
	}
}
