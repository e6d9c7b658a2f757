/*
 * Gathers the inputs for a 3D pie chart: title, X and Y rotation, start angle, depth, a native
 * brush pointer with a count, legend names and values, and a target rectangle pointer. The
 * constructor clears only the title and pointers.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Globalization;
using global::System.Runtime.InteropServices;
using global::ltdrw;

namespace ChartsWindows
{
	internal class PIE3DCHART_PARAMETERS
	{
		public string chartTitle;

		public int nXRotatAngle;

		public int nYRotatAngle;

		public int nStartAngle;

		public int nDepth;

		public unsafe global::tagLOGBRUSH* sliceBrushs;

		public int nBrCount;

		public global::System.Collections.Generic.List<string> legendNames;

		public global::System.Collections.Generic.List<double> legendValues;

		public unsafe global::L_RECTD* pChartRect;

		public unsafe PIE3DCHART_PARAMETERS()
		{
			chartTitle = null;
			sliceBrushs = null;
			pChartRect = null;
		}
	}
}
