/*
 * Converts between A1-style references and numbers. The constructor reads a column number and a
 * row number from the raw string, sets absCol and absRow from where '$' appears, and then sets
 * validRef. A reference is valid when its column is 1 to 16384 and its row, if present, is 1 to
 * 1048576. IsCellRef is a static check on character classes that runs without parsing.
 * GenCellReference performs the inverse of GetColIndex.
 */
using global::System;
using global::System.Globalization;

namespace ChartsWindows
{
	internal class CellRef
	{
		public string cellRef;

		public int absCol;

		public int absRow;

		public int noRow;

		public int validRef;

		public uint col;

		public uint row;

		public CellRef(string strRef)
		{
			cellRef = null;
			// A null or empty string leaves cellRef null and validRef 0.
			if (!string.IsNullOrEmpty(strRef)) {
				cellRef = strRef;
				col = GetColIndex(strRef);
				int dollarIndex;
				row = GetRowIndex(cellRef);
				// A reference with no digits, such as "C" or "$C", gets row 0 and so noRow 1; this
				// is how whole-column references are represented.
				noRow = (row == 0) ? 1 : 0;
				absRow = 0;
				absCol = 0;
				validRef = 0;
				dollarIndex = cellRef.IndexOf("$");
				// A '$' at index 0 makes the column absolute, and a second '$' makes the row
				// absolute too. A lone '$' elsewhere, as in "A$1", makes only the row absolute.
				if (dollarIndex > -1) {
					if (dollarIndex == 0) {
						absCol = 1;
						if (cellRef.IndexOf("$", 1) > -1) {
							absRow = 1;
						}
					} else {
						absRow = 1;
					}
				}
				if (col <= 16384 && col > 0) {
					// References without a row skip the row bounds, so "C" (column 3) is valid.
					if (noRow == 0) {
						if (row > 1048576 || row <= 0) {
							return;
						}
					}
					validRef = 1;
				}
			}
		}

		public static int IsCellRef(string str)
		{
			if (string.IsNullOrEmpty(str)) {
				return 0;
			}
			int index;
			string refPart;
			int hasDigit = 0;
			int hasColon, hasDollar;
			int hasLetter = 0;
			hasDollar = 0;
			hasColon = 0;
			refPart = str;
			index = str.IndexOf('!');
			if (index > -1) {
				// A trailing '!' with nothing after it is rejected.
				if (index + 1 >= str.Length) {
					return 0;
				}
				refPart = str.Substring(index + 1);
				if (string.IsNullOrEmpty(refPart)) {
					return 0;
				}
			}
			for (index = 0; index < refPart.Length; index++) {
				switch (refPart[index]) {
				case '!':
				case '"':
				case '\'':
				case '(':
				case ')':
				case '*':
				case '+':
				case '/':
				case '<':
				case '=':
				case '>':
				case '_':
					return 0;
				case '$':
					hasDollar = 1;
					break;
				case ':':
					hasColon = 1;
					break;
				}
				// Only uppercase letters set hasLetter. Digits '1' to '9' set hasDigit; '0' does
				// not.
				if (refPart[index] >= 'A' && refPart[index] <= 'Z') {
					hasLetter = 1;
				} else if (refPart[index] >= '1') {
					int digitFlag;
					if (refPart[index] > '9') {
						digitFlag = hasDigit;
					} else {
						digitFlag = 1;
					}
					hasDigit = digitFlag;
				}
			}
			// Accepted when a '$' is present, or when there is an uppercase letter together with a
			// nonzero digit or a colon: "B7" and "A:C" return 1, while "ABC" and "10" return 0.
			if (hasDollar == 0 && (hasLetter == 0 || (hasDigit == 0 && hasColon == 0))) {
				return 0;
			}
			return 1;
		}

		public static int GenCellReference(uint col, uint row, ref string cellRef)
		{
			// On an out-of-range column, cellRef is left unchanged. The row is not checked, so a
			// row of 0 produces a string such as "A0".
			if (col == 0 || col > 16384) {
				return (int)global::XlsxWindows.err.errINVALIDARG;
			}
			string letters = "";
			// Uses bijective base 26. For column 28: (27 % 26) gives 'B', then value becomes 1,
			// and (0 % 26) gives 'A', so the result is "AB".
			for (uint value = col; value > 0; value = (value - 1) / 26) {
				letters = (char)('A' + (value - 1) % 26) + letters;
			}
			cellRef = letters + row.ToString(CultureInfo.InvariantCulture);
			return (int)global::XlsxWindows.err.errOK;
		}

		private uint GetRowIndex(string CellReference)
		{
			int index = 0;
			global::System.Globalization.CultureInfo culture;
			int digit = 0;
			culture = new global::System.Globalization.CultureInfo("en-US");
			// Skips characters until the first one that parses as a digit and converts the rest,
			// so "$B$12" gives 12. With no digit the row is 0; the remainder must be entirely
			// numeric for Convert.ToUInt32.
			char current = (char)(sbyte)CellReference[0];
			if (!int.TryParse(global::System.Convert.ToString(current, culture), out digit)) {
				do {
					index++;
					if (index >= CellReference.Length) {
						break;
					}
					current = (char)(sbyte)CellReference[index];
				} while (!int.TryParse(global::System.Convert.ToString(current, culture), out digit));
			}
			uint rowNumber;
			if (index < CellReference.Length) {
				rowNumber = global::System.Convert.ToUInt32(CellReference.Substring(index), culture);
			} else {
				rowNumber = 0;
			}
			return rowNumber;
		}

		private ushort GetColIndex(string CellReference)
		{
			sbyte letter;
			int index = 0;
			int position;
			string columnPart;
			int isDigit;
			ushort column;
			ushort letterValue = 0;
			column = 0;
			sbyte current;
			// Every '$' is removed first, so "$AB$3" is read as "AB3".
			if (CellReference.Contains("$")) {
				do {
					int dollarIndex = CellReference.IndexOf("$");
					CellReference = CellReference.Remove(dollarIndex, 1);
				} while (CellReference.Contains("$"));
			}
			sbyte first = (sbyte)CellReference[0];
			isDigit = (char.IsDigit((char)first) ? 1 : 0);
			if (isDigit == 0) {
				do {
					index++;
					if (index >= CellReference.Length) {
						break;
					}
					current = (sbyte)CellReference[index];
					isDigit = (char.IsDigit((char)current) ? 1 : 0);
				} while (isDigit == 0);
			}
			// The column letters are the characters before the first digit, or the whole string
			// when there is no digit.
			if (index < CellReference.Length && isDigit != 0) {
				columnPart = CellReference.Substring(0, index);
			} else {
				columnPart = CellReference;
			}
			position = 0;
			if (0 < columnPart.Length) {
				do {
					letter = (sbyte)columnPart[columnPart.Length - position - 1];
					// Lowercase a to z and uppercase A to Z both map to 1 to 26. The byte test
					// keeps only values where letter minus 65 falls in 0 to 25.
					if (letter >= 97 && letter <= 122 || (byte)(letter + 191) <= 25) {
						int value;
						if (letter >= 97) {
							value = (ushort)letter - 96;
						} else {
							value = (ushort)letter - 64;
						}
						letterValue = (ushort)value;
					}
					// Letters are accumulated from right to left with powers of 26: in "AB", B
					// adds 2×1 and A adds 1×26, giving 28. Each term is masked to 16 bits.
					column = (ushort)(((uint)(global::System.Math.Pow(26.0, (double)position) * (double)((uint)letterValue)) & 65535) + column);
					position++;
				} while (position < columnPart.Length);
			}
			return column;
		}
	}
}
