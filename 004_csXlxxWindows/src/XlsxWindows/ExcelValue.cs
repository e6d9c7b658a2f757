/*
 * Holds a single value as a type tag plus slots for an int flag, a double, a string and a cell
 * range; a new instance starts as VT_Invalid with empty slots.
 */
using global::System;

namespace XlsxWindows
{
	internal class ExcelValue
	{
		public global::XlsxWindows.ValueType type;

		public int bVal;

		public double dVal;

		public string strVal;

		public global::ChartsWindows.CellRange cellRef;

		public ExcelValue()
		{
			type = global::XlsxWindows.ValueType.VT_Invalid;
			bVal = 0;
			dVal = 0.0;
			strVal = null;
			cellRef = null;
		}
	}
}
